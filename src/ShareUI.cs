/*
 * Builds a shareable score image. generate instantiates the ShareUI prefab and sizes its UI root.
 * setScore and setBoard fill a label and a grid of 32-pixel tiles coloured from the board. share
 * starts a coroutine that renders the dedicated camera, crops a centred square, saves it as a PNG
 * and, outside the editor, sends it through an Android share intent.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class ShareUI : MonoBehaviour {

	public UILabel lblScore;
	public GameObject grid;
	public Camera cam;
	public Texture cubeTexture;

	// Use this for initialization
	void Start () {
	
	}

	public void setScore(int score){
		lblScore.text = score.ToString();
	}

	/// <summary>
	/// Tiles are placed 34 pixels apart, leaving 2-pixel gaps, and empty cells are light grey.
	/// </summary>
	public void setBoard(Cube[,] board, float gridWidth, float gridHeight, List<Brick> bricks){
		for(int c = 0; c < gridWidth; c++) {
			for(int r = 0; r < gridHeight; r++) {

				Vector3 cubePos = new Vector3 (c * 34, r * -34, 0);
				UITexture cube = NGUITools.AddWidget<UITexture>(grid);
				cube.mainTexture = cubeTexture;
				cube.transform.localPosition = cubePos;
				cube.width = 32;
				cube.height = 32;
				if(board [c, r] == null) {
					cube.color = new Color(.9f,.9f,.9f);
				} else {
					cube.color = board [c, r].renderer.material.color;
				}
			}
		}
	}

	public void share(){
		StartCoroutine (captureRoutine ());
	}

	IEnumerator captureRoutine(){

		// Waits until the frame has finished rendering before capturing.
		yield return new WaitForEndOfFrame ();
		
		int resWidth = Screen.width; 
		int resHeight = Screen.height;

		// The square crop is 600 pixels on screens at least 600 wide, otherwise 300.
		int size = Screen.width >= 600 ? 600 : 300;

		RenderTexture rt = new RenderTexture (resWidth, resHeight, 24);
		cam.targetTexture = rt;
		
		Texture2D screenShot = new Texture2D (size, size, TextureFormat.RGB24, false);
		cam.Render ();
		RenderTexture.active = rt;
		
		// Reads the centred square; a 1080x1920 screen with size 600 starts at (240, 660).
		screenShot.ReadPixels (new Rect ((resWidth - size) / 2 , (resHeight - size)/ 2 , size, size), 0, 0);
		screenShot.Apply ();
		
		cam.targetTexture = null;
		RenderTexture.active = null;
		Destroy (rt);

		// Destroy takes effect at the end of the frame, and the coroutine does not yield again, so
		// saving and sharing still run.
		Destroy (gameObject);

		byte[] dataToSave = screenShot.EncodeToPNG ();
		Destroy (screenShot);
		
		// The file is named from the local time to the second.
		string destination = Path.Combine (Application.persistentDataPath, System.DateTime.Now.ToString ("yyyyMMddHHmmss") + ".png");
		File.WriteAllBytes (destination, dataToSave);
		
		// Builds an ACTION_SEND intent carrying the file URI with read permission and an image
		// type, then starts it from the current activity.
		if (!Application.isEditor) {
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
			
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject fileObject = new AndroidJavaObject ("java.io.File", destination);
			fileObject.Call<bool> ("setReadable", true, false);
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("fromFile", fileObject);
			intentObject.Call<AndroidJavaObject> ("addFlags", intentClass.GetStatic<int> ("FLAG_GRANT_READ_URI_PERMISSION"));
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "");
			intentObject.Call<AndroidJavaObject> ("setType", "image/*");
			
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
			currentActivity.Call ("startActivity", intentObject);
		}
	}

	private void OnFinishedPostToService() {
	}

	public static ShareUI generate() {
		ShareUI share = ((GameObject)Instantiate(Resources.Load("ShareUI", typeof(GameObject)))).GetComponent<ShareUI>();
		UIRoot root = share.GetComponent<UIRoot>();
		// Narrow screens get a UI root height of twice the screen height, which halves the
		// on-screen size of the fixed pixel layout.
		root.manualHeight = Screen.height * (Screen.width >= 600 ? 1 : 2);
		return share;
	}

}
