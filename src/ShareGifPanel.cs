/*
 * Popup that loops a preview of cached frames and offers share buttons. Show either replays the
 * cache or resets state for a fresh generation. Closing stops playback and then returns to the
 * game-over panel. Generated gates the native share handler, Cache holds the frames, and GIFPlayer
 * tracks the pending frame tween so it can be cancelled.
 */
using BrataRen.Framework.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareGifPanel : PopupRoot
{
    public static ShareGifPanel Instance;
    public Image Background, ContainerBox;
    public RawImage Preview;
    public Text PercentageText;
    public GameObject Buttons;
    public Button FacebookButton, TwitterButton, NativeShareButton;
    public Image NativeShareImage;
    public Sprite IOSShareImage, AndroidShareImage;
    public Button CloseButton;

    string Path = string.Empty;
    bool Generated = false;
    bool Generating = false;
    bool Playing = false;
    int CurrentFrame;
    List<Texture2D> Cache = null;
    LTDescr GIFPlayer = null;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        FacebookButton.onClick.AddListener(OnFacebookClick);
        TwitterButton.onClick.AddListener(OnTwitterClick);
        NativeShareButton.onClick.AddListener(OnNativeShareClick);
        CloseButton.onClick.AddListener(OnCloseClick);

        NativeShareImage.SetNativeSize();
    }

    void OnFacebookClick()
    {
        if (!Generated)
            return;

        print("ShareGifPanel.OnFacebookClick");
    }
    void OnTwitterClick()
    {
        if (!Generated)
            return;

        print("ShareGifPanel.OnTwitterClick");
    }
    void OnNativeShareClick()
    {
        if (!Generated)
            return;

        NativeShare.GIF(Path);
    }
    void OnCloseClick()
    {
        Playing = false;

        // Cancelling the scheduled tween keeps NextFrame from firing once more after close, along
        // with clearing Playing.
        if (GIFPlayer != null)
            LeanTween.cancel(GIFPlayer.id);

        // A generation still in progress is discarded so the next Show starts over.
        if (Generating)
            ClearCache();

        Hide(Buttons);

        Util.DelayedCall(0.3f, delegate
        {
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER);

            UIManager.Instance.GameOverBottomPanel.SetActive(true);
        });
    }

    public void ClearCache()
    {
        Generated = false;
        Path = string.Empty;
        Cache = null;
    }

    void SetButtonsEnabled(bool status)
    {
        FacebookButton.interactable = TwitterButton.interactable = NativeShareButton.interactable = status;
    }

    void PlayPreview()
    {
        Playing = true;
        // Starting at -1 makes the first NextFrame call display frame 0.
        CurrentFrame = -1;

        NextFrame();
    }
    void NextFrame()
    {
        if (!Playing)
            return;

        CurrentFrame++;
        // Wraps back to the first frame after the last: with 3 frames the index runs 0, 1, 2, 0,
        // and so on, every 0.2 seconds. With a null cache the index stays 0 and no texture is
        // assigned.
        if (Cache == null || CurrentFrame >= Cache.Count)
            CurrentFrame = 0;

        if (Cache != null)
            Preview.texture = Cache[CurrentFrame];

        // Any earlier tween is cancelled so only one NextFrame chain runs at a time.
        if (GIFPlayer != null)
            LeanTween.cancel(GIFPlayer.id);

        GIFPlayer = LeanTween.delayedCall(0.2f, NextFrame);
    }

    void GenerateGIF()
    {
        Path = string.Empty;
        Generated = false;
        Generating = true;
        Cache = new List<Texture2D>();
        Preview.texture = null;
    }

    public void Show()
    {
        SetButtonsEnabled(false);

        // Buttons are enabled only when cached frames exist; otherwise they stay disabled while a
        // fresh generation is set up.
        if (Cache != null && Cache.Count > 0)
        {
            SetButtonsEnabled(true);
            PlayPreview();
        }
        else
        {
            Preview.texture = null;
            GenerateGIF();
        }

        Show(Buttons);
    }
}
