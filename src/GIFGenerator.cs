/*
 * Records frames into an animated GIF written to a file path. The constructor opens the output
 * file and starts the encoder right away. Frames are buffered as textures, each with its own
 * delay, through AddFrame or the screenshot coroutines. The Finish coroutine then encodes one
 * buffered frame per step, reporting progress, and closes the file. Cancel closes the stream and
 * sets a flag that Finish checks before each frame and before finalizing.
 */
using System.Collections;
using System.Collections.Generic;
using Gif.Components;
using UnityEngine;

public class GIFGenerator
{
    /// <summary>
    /// Pairs a buffered texture with the delay that Finish applies to it just before encoding it.
    /// </summary>
    private class GIFFrame
    {
        public Texture2D Texture;
        public int Delay;

        public GIFFrame(Texture2D texture, int delay)
        {
            Texture = texture;
            Delay = delay;
        }
    }
    
    /// <summary>
    /// Cast to int and passed unchanged to the encoder's SetRepeat.
    /// </summary>
    public enum GIFRepeat
    {
        NO_REPEAT = -1,
        REPEAT    = 0,
    }

    private bool _cancel;
    /// <summary>
    /// Set by Finish; once true, AddFrame rejects new frames so the list is not changed while it is
    /// being encoded.
    /// </summary>
    private bool Finished;
    private string _OutputPath;
    private AnimatedGifEncoder Encoder;
    private List<GIFFrame> Frames;
    private System.IO.FileStream FS;
    
    /// <summary>
    /// FileMode.Create creates or truncates the file at construction, before any frame exists. The
    /// delay given here is only a default, because Finish calls SetDelay again for every frame.
    /// </summary>
    public GIFGenerator(string outputPath, int delay, GIFRepeat repeatType)
    {
        OutputPath = outputPath;
        
        Frames = new List<GIFFrame>();
        Encoder = new AnimatedGifEncoder();
        FS = new System.IO.FileStream(OutputPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
        Encoder.Start(FS);
        Encoder.SetQuality(20);
        Encoder.SetDelay(delay);
        Encoder.SetRepeat((int)repeatType);

        Finished = false;
    }
    
    public string OutputPath
    {
        get
        {
            return _OutputPath;
        }
        private set
        {
            _OutputPath = value;
        }
    }
    
    private bool CanAddFrame()
    {
        if (Finished)
        {
            Debug.LogError("Can't add frame. Encoder closed file.");
            return false;
        }

        return true;
    }

    public void AddFrame(byte[] bytes, int delay)
    {
        if (!CanAddFrame()) return;
        
        // The 2x2 size is a placeholder; LoadImage replaces the size and pixels with those of the
        // decoded bytes.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);

        AddFrame(texture, delay);
    }

    public void AddFrame(Texture2D texture, int delay)
    {
        if (!CanAddFrame()) return;
        
        Frames.Add(new GIFFrame(texture, delay));
    }
    
    public IEnumerator AddScreenShot(int delay)
    {
        return AddScreenShot(new Rect(0, 0, Screen.width, Screen.height), delay);
    }

    public IEnumerator AddScreenShot(Rect rect, int delay)
    {
        return AddScreenShot(rect, delay, Camera.main);
    }

    public IEnumerator AddScreenShot(Rect rect, int delay, Camera camera)
    {
        // Waiting for end of frame lets rendering complete before ReadPixels copies the rect from
        // the active render target into the texture at (0,0).
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(rect, 0, 0);
        // Apply uploads the read pixels so the texture can be displayed as well as encoded.
        texture.Apply();
        AddFrame(texture, delay);
    }

    /// <summary>
    /// Returns the same Texture2D references held in the buffer, so textures released by Destroy
    /// become unusable through this array too.
    /// </summary>
    public Texture2D[] GetFrames()
    {
        List<Texture2D> list = new List<Texture2D>();
        if (Frames == null)
        {
            return list.ToArray();
        }
        foreach (GIFFrame frame in Frames)
        {
            list.Add(frame.Texture);
        }
        return list.ToArray();
    }

    public void Destroy()
    {
        if (Frames == null)
        {
            return;
        }
        foreach (GIFFrame frame in Frames)
        {
            // Textures are Unity objects, so they are released explicitly rather than left to
            // garbage collection.
            Object.Destroy(frame.Texture);
        }
        Frames = new List<GIFFrame>();
    }

    /// <summary>
    /// Closes the stream immediately; the flag makes a running Finish stop at its next step without
    /// calling Encoder.Finish.
    /// </summary>
    public IEnumerator Cancel()
    {
        _cancel = true;
        FS.Close();
        yield return null;
    }

    public IEnumerator Finish(System.Action<float> OnProgress, System.Action<bool, string> OnComplete)
    {
        Finished = true;
        
        for (int i = 0; i < Frames.Count; i++)
        {
            if (_cancel)
            {
                yield break;
            }
            Encoder.SetDelay(Frames[i].Delay);
            Encoder.AddFrame(Frames[i].Texture);
            // Integer progress before each frame is encoded; with 4 frames it reports 0, 25, 50,
            // 75, and the 100 comes only after the file is closed.
            OnProgress((100 * i / Frames.Count));
            yield return null;
        }
        
        if (_cancel)
        {
            yield break;
        }
        
        // Encoder.Finish completes the GIF data before the stream is closed; closing first would
        // leave the file incomplete.
        Encoder.Finish();
        FS.Close();
        OnProgress(100);
        yield return null;
        OnComplete(_cancel, OutputPath);
        yield return null;
    }
}
