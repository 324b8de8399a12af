/*
 * Shares an image file through the Android share sheet. ShareImage encodes a texture to a
 * timestamped PNG in persistent storage and passes on its path, while GIF passes an existing path
 * straight through. Both end in ShareImageAndroid, which builds an ACTION_SEND intent and starts
 * it from Unity's current activity.
 */
using System;
using System.IO;
using BrataRen.Framework.Services;
using UnityEngine;

public class NativeShare
{
    public static void GIF(string path)
    {
        ShareImageAndroid(path);
    }

    public static void ShareImage(Texture2D texture)
    {
        // The timestamp has one-second resolution, so two shares within the same second use the
        // same file name; the Delete removes any earlier file first.
        string filePath = Path.Combine(Application.persistentDataPath, "screenshot-"+ DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");

        File.Delete(filePath);
		File.WriteAllBytes(filePath, texture.EncodeToPNG());
		
        ShareImageAndroid(filePath);
    }
    

    static void ShareImageAndroid(string path)
    {
        //call UI android
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        fileObject.Call<bool>("setReadable", true, false);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        intentObject.Call<AndroidJavaObject>("addFlags", intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Beat my score!");
        intentObject.Call<AndroidJavaObject>("setType", "image/*");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
