/*
 * Popup that renders the last board as a still image through TenTenScreenshot and offers share
 * buttons for it. GenerateScreenshot writes the texture into Cache, which the share handlers
 * require to be non-null. Show reuses Cache when present and otherwise regenerates it. ClearCache
 * resets it so the next Show renders again, and closing hides the buttons and returns to the
 * game-over panel.
 */
using System;
using BrataRen.Framework.Util;
using UnityEngine;
using UnityEngine.UI;

public class SharePicturePanel : PopupRoot
{
    public static SharePicturePanel Instance;

    public Image Background;
    public Image ContainerBox;
    public RawImage Preview;
    public GameObject Buttons;
    public Button FacebookButton, TwitterButton, NativeShareButton;
    public Image NativeShareImage;
    public Sprite IOSShareImage, AndroidShareImage;
    public Button CloseButton;

    private string GeneratedPath = null;
    /// <summary>
    /// Other classes can read it, but only GenerateScreenshot and ClearCache assign it.
    /// </summary>
    public Texture2D Cache { get; private set; }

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
        if (Cache == null)
            return;

        print("SharePicturePanel.OnFacebookClick");
    }
    void OnTwitterClick()
    {
        if (Cache == null)
            return;

        print("SharePicturePanel.OnTwitterClick");
    }
    void OnNativeShareClick()
    {
        if (Cache == null)
            return;

        NativeShare.ShareImage(Cache);
    }
    void OnCloseClick()
    {
        Hide(Buttons);

        Util.DelayedCall(0.3f, delegate
        {
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER);

            UIManager.Instance.GameOverBottomPanel.SetActive(true);
        });
    }

    public void ClearCache()
    {
        GeneratedPath = null;
        Cache = null;
    }

    public void GenerateScreenshot(int width = 600, int height = 600, Color32? cameraBackgroundColor = null, bool onlyGenerate = false)
    {
        var boardModel = Assets.Scripts.Game.Game.GetInstance().GetLastBoardGameDataForScreenshot();

        // Order matters here. Init sizes the render, then the starting score and blocks from the
        // saved board data are added, the image is captured, and Destroy runs last once Cache
        // holds the result.
        TenTenScreenshot.Init(width, height);

        TenTenScreenshot.Score(boardModel.StartingScore);

        for (var i = 0; i < boardModel.InitialBlocks.Length; i++)
        {
            var block = boardModel.InitialBlocks[i];
            // Each block's X and Y are passed as a two-element position array alongside its type.
            TenTenScreenshot.AddBlock(block.Type, new[] { block.X, block.Y });
        }

        if (cameraBackgroundColor != null)
        {
            Cache = TenTenScreenshot.GetScreenshot(cameraBackgroundColor.Value);
        }
        else
        {
            Cache = TenTenScreenshot.GetScreenshot();
        }

        // With onlyGenerate true, the texture is kept in Cache but not displayed, and the buttons
        // stay as they are. A later Show then finds it and skips regeneration.
        if (!onlyGenerate)
        {
            ShowScreenshot();
            SetButtonsEnabled(true);
        }

        TenTenScreenshot.Destroy();
    }

    private void ShowScreenshot()
    {
        Preview.texture = Cache;
    }

    void SetButtonsEnabled(bool status)
    {
        FacebookButton.interactable = TwitterButton.interactable = NativeShareButton.interactable = status;
    }

    public void Show()
    {
        SetButtonsEnabled(false);

        if (Cache != null)
        {
            SetButtonsEnabled(true);
            Preview.texture = Cache;
        }
        else
        {
            Preview.texture = null;

            GenerateScreenshot();
        }

        Show(Buttons);
    }
}
