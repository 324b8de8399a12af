using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using Assets.Scripts.Game.Component;
using Assets.Scripts.Game.Component.Blocks;

public class TenTenScreenshot
{
	private static RenderTexture Render = null;
	private static GameObject Root = null;
	private static Camera Cam = null;
	private static GameObject Canvas = null;
	private static Text ScoreLabel = null;
	private static GameObject GridBackground = null;
	private static GameObject Grid = null;
	private static Dictionary<string, GameObject> GridDictionary = null;

	// Destroys all objects in this scene and the scene itself
	public static void Destroy()
	{
		if (GridDictionary != null)
		{
			foreach (KeyValuePair<string, GameObject> item in GridDictionary)
				if (item.Value != null)
					GameObject.DestroyImmediate(item.Value);
		}
		GridDictionary = null;
		if (Grid != null) GameObject.DestroyImmediate(Grid);
		Grid = null;
		if (GridBackground != null) GameObject.DestroyImmediate(GridBackground);
		GridBackground = null;
		ScoreLabel = null;
		if (Canvas != null) GameObject.DestroyImmediate(Canvas);
		Canvas = null;
		if (Cam != null) GameObject.DestroyImmediate(Cam.gameObject);
		Cam = null;
		if (Root != null) GameObject.DestroyImmediate(Root);
		Root = null;
		if (Render != null)
		{
			Render.Release();
			GameObject.Destroy(Render);
		}
		Render = null;
	}

	// Initializes everything and creates the scene
	public static void Init(int width, int height)
	{
		Destroy();

		// Creating render texture
		Render = new RenderTexture(width, height, 24);

		// Creating object to pretend as root for this scene
		Root = new GameObject("Screenshot Root");
		Root.transform.position = new Vector3(-200f, 0, 0);

		// Creating new camera just for this scene
		GameObject CamObj = new GameObject("Screenshot Camera");
		CamObj.tag = "Untagged";
		Cam = CamObj.AddComponent<Camera>();
		Cam.CopyFrom(Camera.main);
		Cam.depth = 100f;
		Cam.orthographic = true;
		Cam.backgroundColor = GameServices.GetThemeService().GetBackgroundColor();

		Cam.orthographicSize = 8.5f;
		Cam.targetTexture = Render;
		CamObj.transform.SetParent(Root.transform);
		CamObj.transform.localPosition = new Vector3(8.3f, -6.4f, -10);

		Canvas = GameObject.Instantiate(GameServices.GetThemeService().GetCurrentDictionary().ScreenshotCanvasPrefab);
		Canvas.transform.SetParent(Root.transform);
		Canvas.transform.localPosition = Vector3.zero;

		if (Canvas.GetComponent<ScreenshotCanvasColorUpdater>() != null)
		{
			Canvas.GetComponent<ScreenshotCanvasColorUpdater>().SetBackgroundColor(GameServices.GetThemeService().GetCurrentDictionary().mainBgColor);
		}

		// Canvas its now part of the world, meaning it will have perspective, and be in 3D. Changing this at this point will fix the error and enable non perspective 2D rendering.
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

		Text[] Texts = Canvas.GetComponentsInChildren<Text>();
		foreach (Text _Text in Texts)
		{
			switch (_Text.name)
			{
				case "ScoreLabel": ScoreLabel = _Text; break;
			}
		}
		ScoreLabel.text = "0";

		// Create grid background
		GridBackground = new GameObject("Screenshot_GridBackground");
		GridBackground.transform.SetParent(Root.transform);
		GridBackground.transform.localPosition = new Vector3(-4.5f, -1.6f, 0);
		GridBackground.transform.localScale = Vector3.one * 1.1f;

		// Grid for blocks
		Grid = new GameObject("Screenshot_Grid");
		Grid.transform.SetParent(Root.transform);
		Grid.transform.localPosition = new Vector3(-4.5f, -1.6f, -1);
		Grid.transform.localScale = Vector3.one * 1.1f;

		// Dictionary to store actual blocks
		GridDictionary = new Dictionary<string, GameObject>();

		// Create 10x10 grid, Y first, as we write rows instead of columns
		for (int _Y = 0; _Y < 10; _Y++)
		{
			for (int _X = 0; _X < 10; _X++)
			{
				GameObject gridBg = new GameObject("Screenshot_GridBackground_" + _X + "x" + _Y);
				gridBg.AddComponent<SpriteRenderer>().sprite = GameServices.GetThemeService().GetBaseSprite();
				gridBg.transform.SetParent(GridBackground.transform);
				gridBg.transform.localPosition = new Vector2(_X, _Y * -1);
				gridBg.transform.localScale = new Vector3(0.9f, 0.9f, -1f);
			}
		}
		Cam.Render();
	}

	// Updates the score label on screen
	// No animation, just text update
	public static void Score(int score)
	{
		if (ScoreLabel != null) ScoreLabel.text = score.ToString();
	}

	// This function adds a block that was placed by user on the board
	public static void AddBlock(Assets.Scripts.Game.Component.Blocks.Type type, int[] position)
	{
		List<GameObject> blocks = new List<GameObject>();

		// Getting sprite by type
		Sprite _sprite = GameServices.GetThemeService().GetBlockSprite(type);

		if (GridDictionary.ContainsKey(position[0] + "x" + position[1]))
		{
			// Destroying object
			GameObject.DestroyImmediate(GridDictionary[position[0] + "x" + position[1]]);
		}

		// Create single block
		GameObject _GameObject = new GameObject("Screenshot_Grid_" + position[0] + "x" + position[1]);
		_GameObject.AddComponent<SpriteRenderer>().sprite = _sprite;
		_GameObject.transform.SetParent(Grid.transform);
		_GameObject.transform.localPosition = new Vector2(position[0], position[1] * -1);
		_GameObject.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

		// Update grid dictionary
		GridDictionary[position[0] + "x" + position[1]] = _GameObject;

		// Adding to list
		blocks.Add(_GameObject);
	}

	public static Texture2D GetScreenshot(Color32? cameraBackgroundColor = null)
	{
		if (cameraBackgroundColor != null) Cam.backgroundColor = cameraBackgroundColor.Value;

		// Canvas its now part of the world, meaning it will have perspective, and be in 3D. Changing this at this point will fix the error and enable non perspective 2D rendering.
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

		// Render camera
		Cam.Render();

		// Creating new texture
		RenderTexture currentRT = RenderTexture.active;
		RenderTexture.active = Render;

		// Create new texture and copy content from render texture
		Texture2D texture = new Texture2D(Render.width, Render.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Render.width, Render.height), 0, 0);
		texture.Apply();

		// Back to original
		RenderTexture.active = currentRT;

		return texture;
	}
}
