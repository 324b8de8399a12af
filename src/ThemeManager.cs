/*
 * Applies the current theme, read from the game services' theme service, to the scene. It sets the
 * main camera's background colour, recolours buttons, icons and texts on the menu, settings,
 * game-over, purchase, share and popup panels through their static Instance singletons, and swaps
 * the background and logo sprites. UpdateColorTheme is the entry point and runs these steps in a
 * fixed order. Each step fetches the current theme dictionary again, so calling UpdateColorTheme
 * after the theme service switches themes repaints everything. Awake must have run, and every
 * panel singleton touched here must already be set, before UpdateColorTheme is called; otherwise
 * the call throws a null reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake; if several ThemeManager objects exist, the last one to wake is the one stored
    /// here.
    /// </summary>
    public static ThemeManager Instance;

    GameObject currentBackgroundCanvas = null;
    public Material gridCube;
    public Sprite ShareIOSIcon;
    public Sprite ShareAndroidIcon;

    /// <summary>
    /// Private copies of theme colours, refreshed by SetDefaultColors on each UpdateColorTheme;
    /// getPopupBgColor reads the dictionary directly rather than this copy.
    /// </summary>
    Color32 popupPanelBgColor;
    Color32 mainBgColor;
    Color32 gridCubeColor;

    /// <summary>
    /// Static copies of theme colours written by SetDefaultColors, so they hold the last applied
    /// theme's values and stay at their default of transparent black until UpdateColorTheme first
    /// runs.
    /// </summary>
    public static Color32 MainMenuThemeButtonUp, pauseButtonIconColor, pauseMenuThemeButtonUpColor, pauseMenuThemeButtonDownColor;

    private void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start () {

    }

    /// <summary>
    /// Colours are cached first, so the static fields already hold the new theme while the
    /// remaining steps paint the widgets, the camera background, the background sprites and the
    /// logos.
    /// </summary>
    public void UpdateColorTheme() {
        SetDefaultColors();
        SetMainThemeColors();

        setColors();

        SetBackground();
        SetLogos();
    }

    void setColors() {
        // Camera.main finds the camera tagged MainCamera; if the scene has none, this line throws.
        Camera.main.backgroundColor = BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary().mainBgColor;
    }

    /// <summary>
    /// Reads the popup background from the current dictionary on every call, so it reflects a theme
    /// switch even before SetDefaultColors runs again.
    /// </summary>
    public Color32 getPopupBgColor() {
        return BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary().popupPanelBgColor;
    }

    void SetBackground() {
        var themeDict = BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary();

        // A theme without a background image disables the Image rather than leaving it on with no
        // sprite, which Unity would draw as a plain coloured rectangle.
        if (themeDict.BackgroundImageSprite == null) {
            BackgroundManager.Instance.background.enabled = false;
        } else {
            BackgroundManager.Instance.background.enabled = true;
            BackgroundManager.Instance.background.sprite = themeDict.BackgroundImageSprite;
        }

        // The tile layer is handled the same way but on its own, so a theme can supply either
        // sprite, both or neither.
        if (themeDict.BackgroundTileSprite == null) {
            BackgroundManager.Instance.tile.enabled = false;
        } else {
            BackgroundManager.Instance.tile.enabled = true;
            BackgroundManager.Instance.tile.sprite = themeDict.BackgroundTileSprite;
        }       
    }

    void SetLogos() {
        ThemeDictionary dictionary = BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary();

        // A theme with no logo leaves both logo images showing the sprite they already had, which
        // may be the previous theme's logo.
        if (dictionary.Logo != null) {
            MainMenuPanel.Instance.Logo.sprite = dictionary.Logo;
            UIManager.Instance.Logo.sprite = dictionary.Logo;
        }
    }
    /// <summary>
    /// Only copies values into fields and touches no UI.
    /// </summary>
    void SetDefaultColors() {
        var themeDict = BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary();
        pauseMenuThemeButtonUpColor = themeDict.pauseMenuThemeButtonUpColor;
        pauseMenuThemeButtonDownColor = themeDict.pauseMenuThemeButtonDownColor;
        mainBgColor = themeDict.mainBgColor;
        gridCubeColor = themeDict.gridCubeColor;
        MainMenuThemeButtonUp = themeDict.MainMenuThemeButtonUp;
        pauseButtonIconColor = themeDict.pauseButtonIconColor;
        popupPanelBgColor = themeDict.popupPanelBgColor;
    }

    void SetMainThemeColors() {
        var themeDict = BrataRen.Framework.Services.GameServices.GetThemeService().GetCurrentDictionary();

        // The pause icon is tinted separately because setButtonColor only changes the button's own
        // image and colour states, not child graphics.
        setButtonColor(MainMenuPanel.Instance.IngamePauseButton, themeDict.pauseButtonUpColor, themeDict.pauseButtonDownColor);

        MainMenuPanel.Instance.IngamePauseIcon.color = themeDict.pauseButtonIconColor;

        setButtonColor(MainMenuPanel.Instance.PlayButton, themeDict.MainMenuPlayButtonUp, themeDict.MainMenuPlayButtonDown);
        setButtonColor(MainMenuPanel.Instance.FacebookButton, themeDict.MainMenuFacebookButtonUp, themeDict.MainMenuFacebookButtonDown);
        setButtonColor(MainMenuPanel.Instance.RateButton, themeDict.MainMenuRateButtonUp, themeDict.MainMenuRateButtonDown);
        setButtonColor(MainMenuPanel.Instance.RemoveAdsButton, themeDict.MainMenuRemoveAdButtonUp, themeDict.MainMenuRemoveAdButtonDown);
        setButtonColor(MainMenuPanel.Instance.SettingsButton, themeDict.MainMenuSettingsButtonUp, themeDict.MainMenuSettingsButtonDown);
        setButtonColor(MainMenuPanel.Instance.CloseMenuButton, themeDict.MainMenuSettingsCloseButtonUp, themeDict.MainMenuSettingsCloseButtonDown);
        setButtonColor(MainMenuPanel.Instance.ThemeButton, themeDict.MainMenuThemeButtonUp, themeDict.MainMenuThemeButtonDown);

        MainMenuPanel.Instance.RemoveAdsIcon.color = themeDict.MainMenuRemoveAdButtonIconColor;
        MainMenuPanel.Instance.SettingsIcon.color = themeDict.MainMenuSettingsIcon;

        // Every image in the settings panel's Images list gets the same icon colour; an empty list
        // changes nothing.
        foreach (Image image in SettingsPanel.Instance.Images) {
            image.color = themeDict.SettingsMenuIcon;
        }

        // The disabled-settings icon takes the same colour as the icons in the list above.
        SettingsPanel.Instance.SettingsDisabledIcon.color = themeDict.SettingsMenuIcon;

        SettingsPanel.Instance.Background.color = themeDict.SettingsMenuBackground;
        // All eight settings buttons share one up/down pair, so a theme colours them as a group.
        setButtonColor(SettingsPanel.Instance.btn_SFX, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_Feedback, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_Credits, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_Facebook, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_Twitter, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_Leaderboard, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_RestorePurchases, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);
        setButtonColor(SettingsPanel.Instance.btn_PrivacySettings, themeDict.SettingsMenuButtonUp, themeDict.SettingsMenuButtonDown);


        FriendsPanel.Instance.Background.color = themeDict.FriendsListBackground;

        MainMenuPanel.Instance.PlayIcon.color = themeDict.MainMenuPlayIconColor;


        MainMenuPanel.Instance.ScoreCupIcon.color = themeDict.MainMenuScoreCupIcon;
        MainMenuPanel.Instance.ScoreText.color = themeDict.MainMenuScoreTextColor;

        GameOverPanel.Instance.Score.color = themeDict.PauseMenuScoreBackground;

        setButtonColor(GameOverPanel.Instance.ThemeButton, themeDict.pauseMenuThemeButtonUpColor, themeDict.pauseMenuThemeButtonDownColor);

        setButtonColor(GameOverPanel.Instance.BackButton, themeDict.PauseMenuHomeButtonUp, themeDict.PauseMenuHomeButtonDown);
        setButtonColor(GameOverPanel.Instance.ResumeButton, themeDict.PauseMenuPlayButtonUp, themeDict.PauseMenuPlayButtonDown);
        setButtonColor(GameOverPanel.Instance.SFXButton, themeDict.PauseMenuSFXButtonUp, themeDict.PauseMenuSFXButtonDown);
        setButtonColor(GameOverPanel.Instance.RemoveAdsButton, themeDict.PauseMenuRemoveAdsButtonUp, themeDict.PauseMenuRemoveAdsButtonDown);
        setButtonColor(GameOverPanel.Instance.RestartButton, themeDict.PauseMenuRestartButtonUp, themeDict.PauseMenuRestartButtonDown);
        setButtonColor(GameOverPanel.Instance.RatingButton, themeDict.PauseMenuRateButtonBgUpColor, themeDict.PauseMenuRateButtonBgDownColor);

        // The on and off SFX icons use the same colour, so switching between them keeps the colour
        // unchanged.
        GameOverPanel.Instance.SFX_Icon.color = themeDict.PauseMenuSFXButtonIconColor;
        GameOverPanel.Instance.SFX_disabledIcon.color = themeDict.PauseMenuSFXButtonIconColor;

        setButtonColor(GameOverPanel.Instance.SharePictureButton, themeDict.PauseMenuSharePictureButtonBgUpColor, themeDict.PauseMenuSharePictureButtonBgDownColor);
        setButtonColor(GameOverPanel.Instance.ShareGifButton, themeDict.PauseMenuShareGifButtonBgUpColor, themeDict.PauseMenuShareGifButtonBgDownColor);
        // The game-over theme button reuses the share-GIF colours, so a theme cannot colour the
        // two differently.
        setButtonColor(GameOverPanel.Instance.GameOverThemeButton, themeDict.PauseMenuShareGifButtonBgUpColor, themeDict.PauseMenuShareGifButtonBgDownColor);

        GameOverPanel.Instance.BackButtonIcon.color = themeDict.PauseMenuHomeButtonIconColor;
        GameOverPanel.Instance.RestartButtonIcon.color = themeDict.PauseMenuRestartButtonIconColor;

        setButtonColor(GameOverPanel.Instance.HideGameOverButton, themeDict.PauseMenuHideGameOverButtonUp, themeDict.PauseMenuHideGameOverButtonDown);

        GameOverPanel.Instance.ShareIcon.color = themeDict.PauseMenuShareIconColor;

        // Every small share icon takes the large share icon's colour; an empty array leaves
        // nothing to do.
        for (int i = 0; i < GameOverPanel.Instance.ShareIconsSmall.Length; i++) {
            GameOverPanel.Instance.ShareIconsSmall[i].color = themeDict.PauseMenuShareIconColor;
        }


       // The game-over background uses the popup colour, the same one given to the other
       // popup-style panels below.
       GameOverPanel.Instance.BackGround.color = getPopupBgColor();

        // The confirm button also gets a disabled colour, so its look when not interactable
        // follows the theme as well.
        setButtonColor(BuyLivesPanel.Instance.ConfirmButton, themeDict.RemoveAdsAcceptButtonUp, themeDict.RemoveAdsAcceptButtonDown, themeDict.RemoveAdsAcceptButtonDisabled);

        BuyLivesPanel.Instance.ConfirmIcon.color = themeDict.RemoveAdsAcceptButtonIconColor;

        setButtonColor(BuyLivesPanel.Instance.BackButton, themeDict.RemoveAdsHomeButtonUp, themeDict.RemoveAdsHomeButtonDown);

        BuyLivesPanel.Instance.BackIcon.color = themeDict.RemoveAdsHomeButtonIconColor;

        MainMenuPanel.Instance.IngameScoreCupIcon.color = themeDict.MainMenuScoreCupIcon;
        MainMenuPanel.Instance.IngameCurrentScore.color = themeDict.InGameCurrentScoreTextColor;
        MainMenuPanel.Instance.IngameMaxScore.color = themeDict.InGameTopScoreTextColor;

        // The popup background is a Button, so it is themed through setButtonColor with the same
        // colour for up and down, and a press shows no change; it is set again further down with
        // the same dictionary value.
        setButtonColor(PopupPanel.Instance.BackGround, getPopupBgColor(), getPopupBgColor());
        BuyLivesPanel.Instance.BackGround.color = getPopupBgColor();
        ShareGifPanel.Instance.Background.color = getPopupBgColor();
        ShareGifPanel.Instance.ContainerBox.color = themeDict.ShareGIFContainerBackgroundColor;
        ShareGifPanel.Instance.PercentageText.color = themeDict.ShareGIFPercentageTextColor;

        // COLOR THEME THE SHARE GIF BUTTONS
        setButtonColor(ShareGifPanel.Instance.FacebookButton, themeDict.ShareGIFFacebookButtonUpColor, themeDict.ShareGIFFacebookButtonDownColor, themeDict.ShareGIFFacebookButtonDisabledColor);
        setButtonColor(ShareGifPanel.Instance.TwitterButton, themeDict.ShareGIFTwitterButtonUpColor, themeDict.ShareGIFTwitterButtonDownColor, themeDict.ShareGIFTwitterButtonDisabledColor);
        setButtonColor(ShareGifPanel.Instance.CloseButton, themeDict.ShareGIFCloseButtonUpColor, themeDict.ShareGIFCloseButtonDownColor);
        setButtonColor(ShareGifPanel.Instance.NativeShareButton, themeDict.ShareGIFNativeShareButtonUpColor, themeDict.ShareGIFNativeShareButtonDownColor, themeDict.ShareGIFNativeShareButtonDisabledColor);

        // COLOR THEME THE SHARE PICTURE BUTTONS
        SharePicturePanel.Instance.Background.color = getPopupBgColor();
        // The share-picture panel mirrors the share-GIF panel, with its own dictionary entry for
        // each colour.
        SharePicturePanel.Instance.ContainerBox.color = themeDict.SharePictureContainerBackgroundColor;

        setButtonColor(SharePicturePanel.Instance.FacebookButton, themeDict.SharePictureFacebookButtonUpColor, themeDict.SharePictureFacebookButtonDownColor, themeDict.SharePictureFacebookButtonDisabledColor);
        setButtonColor(SharePicturePanel.Instance.TwitterButton, themeDict.SharePictureTwitterButtonUpColor, themeDict.SharePictureTwitterButtonDownColor, themeDict.SharePictureTwitterButtonDisabledColor);
        setButtonColor(SharePicturePanel.Instance.CloseButton, themeDict.SharePictureCloseButtonUpColor, themeDict.SharePictureCloseButtonDownColor);
        setButtonColor(SharePicturePanel.Instance.NativeShareButton, themeDict.SharePictureNativeShareButtonUpColor, themeDict.SharePictureNativeShareButtonDownColor, themeDict.SharePictureNativeShareButtonDisabledColor);


        setButtonColor(PopupPanel.Instance.BackGround, themeDict.popupPanelBgColor, themeDict.popupPanelBgColor);
        setButtonColor(PopupPanel.Instance.Button, themeDict.GenericPopupLinkButtonUpColor, themeDict.GenericPopupLinkButtonDownColor);
        setButtonColor(PopupPanel.Instance.CloseButton, themeDict.GenericPopupCloseButtonUpColor, themeDict.GenericPopupCloseButtonDownColor);


        // Star and rewarded-video widgets are themed only when the config value StarSystemEnabled
        // is exactly 1; otherwise they keep whatever colours they already had.
        if (BrataRen.Framework.Services.GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
            setButtonColor(MainMenuPanel.Instance.RewardedVideoButton, themeDict.RewardedVideoButtonUpColor, themeDict.RewardedVideoButtonDownColor);
            MainMenuPanel.Instance.RewardedVideoIcon.color = themeDict.RewardedVideoButtonIconColor;
            MainMenuPanel.Instance.RewardedVideoText.color = themeDict.RewardedVideoButtonTextColor;
            MainMenuPanel.Instance.RewardedVideoStarIcon.color = themeDict.RewardedVideoButtonStarIconColor;

            setButtonColor(GameOverPanel.Instance.RewardedVideoButton, themeDict.RewardedVideoButtonUpColor, themeDict.RewardedVideoButtonDownColor);
            GameOverPanel.Instance.RewardedVideoIcon.color = themeDict.RewardedVideoButtonIconColor;
            GameOverPanel.Instance.RewardedVideoText.color = themeDict.RewardedVideoButtonTextColor;
            GameOverPanel.Instance.RewardedVideoStarIcon.color = themeDict.RewardedVideoButtonStarIconColor;

            UIManager.Instance.lblStar.color = themeDict.StarColor;
            UIManager.Instance.lblStarIcon.color = themeDict.StarColor;

            TopPanel.Instance.StarIcon.color = themeDict.StarColor;
            TopPanel.Instance.StarLabel.color = themeDict.StarColor;

            // The game-over star counter reuses the pause-menu score background colour given to
            // the score display earlier.
            GameOverPanel.Instance.GameoverStar.color = themeDict.PauseMenuScoreBackground;
            GameOverPanel.Instance.GameoverStarIcon.color = themeDict.PauseMenuScoreBackground;
        }
    }

    /// <summary>
    /// Colours a button through its ColorBlock tint rather than through its image. The image is
    /// reset to white because Unity multiplies the tint by the graphic's colour, so any other image
    /// colour would shift every state. Highlighted matches normal, so hovering shows no change,
    /// while pressed uses the down colour. Example: up (200,50,50,255) and down (150,30,30,255)
    /// give a red button that darkens on press. The struct is copied, edited and assigned back,
    /// since ColorBlock is a value type and its fields cannot be set through btn.colors directly.
    /// </summary>
    void setButtonColor(Button btn, Color32 up, Color32 down, System.Nullable<Color32> disabled = null) {
        (btn.image).color = Color.white;
        ColorBlock c = btn.colors;
        c.normalColor = up;
        c.highlightedColor = up;
        c.pressedColor = down;

        // A disabled colour is written only when one is passed; without it the button keeps its
        // current disabled colour.
        if (disabled.HasValue && disabled != null) {
            c.disabledColor = disabled.Value;
        }

        btn.colors = c;
    }
}
