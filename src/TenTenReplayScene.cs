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

public class TenTenReplayScene
{
	private static RenderTexture Render = null;
	private static GameObject Root = null;
	private static Camera Cam = null;
	private static GameObject Canvas = null;
	private static Text ScoreLabel = null;
	private static Text MaxScoreLabel = null;
	private static Image CupIcon = null;
	private static GameObject GridBackground = null;
	private static GameObject Grid = null;
	private static Dictionary<string, GameObject> GridDictionary = null;
	private static GameObject[] LastBlocks = null;
	private static GameObject[] PieceTray = null;
	private static Vector3[] PieceTrayPositions = new Vector3[]{
		new Vector3(-0.15f, -10.4f, 1f),
		new Vector3(3.33f, -10.4f, 1f),
		new Vector3(6.8f, -10.4f, 1f),
	};

	// Destroys all objects in this scene and the scene itself
	public static System.Collections.IEnumerator Destroy()
	{
		LastBlocks = null;

		if (PieceTray != null)
		{
			foreach (GameObject _GameObject in PieceTray)
				if (_GameObject != null)
					GameObject.DestroyImmediate(_GameObject);
		}
		PieceTray = null;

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
		MaxScoreLabel = null;
		CupIcon = null;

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

		yield return null;
	}

	// Initializes everything and creates the scene
	public static System.Collections.IEnumerator Init(int width, int height)
	{
		yield return Destroy();
		
		// Creating render texture
		Render = new RenderTexture(width, height, 24);

		// Creating object to pretend as root for this scene
		Root = new GameObject("Replay Root");
		Root.transform.position = new Vector3(-100f, 0, 0);

		// Creating new camera just for this scene
		GameObject CamObj = new GameObject("Replay Camera");
		CamObj.tag = "Untagged";
		Cam = CamObj.AddComponent<Camera>();
		Cam.CopyFrom(Camera.main);
		Cam.depth = 100f;
		Cam.enabled = false;
		Cam.orthographic = true;
		Cam.backgroundColor = GameServices.GetThemeService().GetBackgroundColor();
		Cam.orthographicSize = 7.5f;
		Cam.targetTexture = Render;
		CamObj.transform.SetParent(Root.transform);
		CamObj.transform.localPosition = new Vector3(8.3f, -6.4f, -10);

		Canvas = GameObject.Instantiate(GameServices.GetThemeService().GetCurrentDictionary().GIFCanvasPrefab);
		Canvas.transform.SetParent(Root.transform);
		Canvas.transform.localPosition = Vector3.zero;
		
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
				case "MaxScoreLabel": MaxScoreLabel = _Text; break;
			}
		}

		ScoreLabel.text = "0";
		MaxScoreLabel.text = "0";

		Image[] Images = Canvas.GetComponentsInChildren<Image>();
		foreach (Image _Image in Images)
		{
			switch (_Image.name)
			{
				case "CupIcon": CupIcon = _Image; break;
			}
		}
		CupIcon.color = GameServices.GetThemeService().GetCurrentDictionary().MainMenuScoreCupIcon;
		ScoreLabel.color = GameServices.GetThemeService().GetCurrentDictionary().InGameCurrentScoreTextColor;
		MaxScoreLabel.color = GameServices.GetThemeService().GetCurrentDictionary().InGameTopScoreTextColor;
		
		// Create grid background
		GridBackground = new GameObject("Replay_GridBackground");
		GridBackground.transform.SetParent(Root.transform);
		GridBackground.transform.localPosition = new Vector3(0.35f, -1.2f, 0);
		GridBackground.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
		
		// Grid for blocks
		Grid = new GameObject("Replay_Grid");
		Grid.transform.SetParent(Root.transform);
		Grid.transform.localPosition = new Vector3(0.35f, -1.2f, -1);
		Grid.transform.localScale = new Vector3(0.95f, 0.95f, 1f);

		// Dictionary to store actual blocks
		GridDictionary = new Dictionary<string, GameObject>();

		// Create 10x10 grid, Y first, as we write rows instead of columns
		for (int _Y = 0; _Y < 10; _Y++)
		{
			for (int _X = 0; _X < 10; _X++)
			{
				GameObject gridBg = new GameObject("Replay_GridBackground_" + _X + "x" + _Y);
				gridBg.AddComponent<SpriteRenderer>().sprite = GameServices.GetThemeService().GetBaseSprite();
				gridBg.transform.SetParent(GridBackground.transform);
				gridBg.transform.localPosition = new Vector2(_X, _Y * -1);
				gridBg.transform.localScale = new Vector3(0.9f, 0.9f, -1f);
			}
		}

		PieceTray = new GameObject[3];

		yield return null;
	}

	// Updates the score label on screen
	// No animation, just text update
	public static System.Collections.IEnumerator Score(int score)
	{
		if (ScoreLabel != null) ScoreLabel.text = score.ToString();
		yield return null;
	}

	// Updates the max score label on screen
	// No animation, just text update
	public static System.Collections.IEnumerator MaxScore(int score)
	{
		if (MaxScoreLabel != null) MaxScoreLabel.text = score.ToString();
		yield return null;
	}

	// This function adds last block that was placed by user on the board
	// Note, that this function remembers this block. This is done to support
	// "double line kill" scenario, when user filled two lines with one piece
	public static System.Collections.IEnumerator AddBlocks(Assets.Scripts.Game.Component.Blocks.Type type, int[][] positions)
	{
		// This is needed to remember them
		List<GameObject> blocks = new List<GameObject>();

		// Getting sprite by type
		Sprite _sprite = GameServices.GetThemeService().GetBlockSprite(type);

		// For each received block
		foreach (int[] p in positions)
		{
			if (GridDictionary.ContainsKey(p[0] + "x" + p[1]))
			{
				// Destroying object
				GameObject.DestroyImmediate(GridDictionary[p[0] + "x" + p[1]]);
			}

			// Create single block
			GameObject _GameObject = new GameObject("Replay_Grid_" + p[0] + "x" + p[1] );
			_GameObject.AddComponent<SpriteRenderer>().sprite = _sprite;
			_GameObject.transform.SetParent(Grid.transform);
			_GameObject.transform.localPosition = new Vector2(p[0], p[1] * -1);
			_GameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

			// Update grid dictionary
			GridDictionary[p[0] + "x" + p[1]] = _GameObject;

			// Adding to list
			blocks.Add(_GameObject);
		}

		// Now everything is added to our dictionary, but we don't want direct link, so need to use a new array
		// It seem to be safer on replay end, but if someone wants to save memory, they can remove this
		LastBlocks = blocks.ToArray();

		yield return null;
	}

	// This will resize last blocks to correct size.
	// This is usually done when all removed lines were still present in 
	// LastBlocks array, so we reduced their size, and now we need to make them regular
	public static System.Collections.IEnumerator FixSizeLastBlocks()
	{
		if (LastBlocks == null)
			yield break;

		foreach (GameObject g in LastBlocks)
			if (g != null)
				g.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

		yield return null;
	}

	// Removes single line
	public static System.Collections.IEnumerator RemoveLine(Vector2 direction, int position)
	{
		for (int i = 0; i < 10; i ++)
		{
			string key = string.Empty;

			if (direction == Vector2.right) key = i + "x" + position;
			else if (direction == Vector2.up) key = position + "x" + i;

			if (GridDictionary.ContainsKey(key))
			{
				GameObject.DestroyImmediate(GridDictionary[key]);
				GridDictionary.Remove(key);
			}
		}
		
		yield return null;
	}

	// Updates the next blocks tray
	public static System.Collections.IEnumerator PieceTrayNew(JArray piecesData)
	{
		// Index we use to resolve positions in our tray
		int index = 0;

		// For each piece received from replay session bject
		foreach (JArray _PieceData in piecesData)
		{
			// Deserialize data we received
			Assets.Scripts.Game.Component.Blocks.Type type = (Assets.Scripts.Game.Component.Blocks.Type)_PieceData[0].ToObject<int>();
			int[][] positions = _PieceData[1].ToObject<int[][]>();

			// Create new piece
			GameObject pieceObj = new GameObject("Replay_PieceTray_" + index);
			pieceObj.transform.SetParent(Root.transform);
			
			// This will show how many blocks are horizontally and vertically in this piece
			Vector2 size = Vector2.zero;

			// Getting sprite by type
			Sprite sprite = GameServices.GetThemeService().GetBlockSprite(type);

			// For each piece, create block
			foreach (int[] p in positions)
			{
				// Create single block
				GameObject _GameObject = new GameObject("Replay_PieceTray_" + p[0] + "x" + p[1] );
				_GameObject.AddComponent<SpriteRenderer>().sprite = sprite;
				_GameObject.transform.SetParent(pieceObj.transform);
				_GameObject.transform.localPosition = new Vector2(p[0], p[1] * -1);
				_GameObject.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

				// Update our table of how many blocks are in this piece
				size.x = Mathf.Max(size.x, p[0]);
				size.y = Mathf.Max(size.y, p[1]);
			}

			// Check if previously we have a piece in this position
			if (PieceTray[index] != null)
			{
				// Destroying previous object
				GameObject.DestroyImmediate(PieceTray[index]);
			}

			// New piece
			PieceTray[index] = pieceObj;
			pieceObj.transform.localScale = new Vector3(0.6f, 0.6f, 1f);

			// Recalculate position of a piece
			Vector3 _position = PieceTrayPositions[index];
			_position.x += ((2.5f - size.x / 2f) * 0.6f);

			_position.y -= ((2.5f - size.y / 2f) * 0.6f);

			pieceObj.transform.localPosition = _position;

			// next piece
			++index;
		}

		yield return null;
	}

	public static System.Collections.IEnumerator PieceTrayRemove(int index)
	{
		// Removing Icon element
		if (PieceTray[index] != null)
		{
			// Destroying 
			GameObject.DestroyImmediate(PieceTray[index]);
		}

		// Clear object reference
		PieceTray[index] = null;

		yield return null;
	}

	public static System.Collections.IEnumerator GetScreenshot(Action<Texture2D> callback)
	{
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

		// Send resulting texture to callback
		callback(texture);

		yield return null;
	}
}
