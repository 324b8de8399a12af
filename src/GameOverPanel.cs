/*
 * Runs one popup in two modes, pause and game over, chosen by the type passed to Show and kept in
 * currentType. Show picks which buttons appear for that mode, fades the backdrop in, slides
 * content in through the PopupRoot helpers and pushes a screen name. Hide slides the content out,
 * fades the backdrop and pops the same name, so currentType must stay unchanged between the two
 * calls. Button handlers forward to UIManager, UIBridge events and analytics. SetAboutToClose
 * switches the main buttons on or off together.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services;
using BrataRen.Framework.Util;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : PopupRoot {
    public static GameOverPanel Instance;
    public Image BackButtonIcon;
    public Button BackButton;
    public Image BackGround;
    public GameObject ButtonsContainer;
    public GameObject RabbitObject;
    public GameObject CupObject;
    public GameOverPanelType currentType = GameOverPanelType.PAUSE;
    public bool isShown;
    public Text ReasonLabel;

    public Button RemoveAdsButton;
    public Image RestartButtonIcon;
    public Button RestartButton;
    public Button ResumeButton;
    public Image Score;
    public Text ScoreLabel;
    public Image SFX_Icon;
    public Image SFX_disabledIcon;
    public Button SFXButton;
    public Button ThemeButton;
    public Button GameOverThemeButton;

    public Image ThemeIcon;
    public Image GameOverThemeIcon;

    public Button ShareGifButton;
    public Image ShareIcon;

    public Image[] ShareIconsSmall;
    public Sprite ShareIconAndroid;
    public Sprite ShareIconIOS;
    public Image GameLogo;
    public Button HideGameOverButton;

    public Button RatingButton;

    public Image SharePictureContainerBackground;

    public Button RewardedVideoButton;
    public Image RewardedVideoIcon;
    public Text RewardedVideoText;
    public Image RewardedVideoStarIcon;

    public Text GameoverStar;
    public Image GameoverStarIcon;

    public Button OldSharePictureButton;
    public Button SharePictureButton;
    public GameObject ScoreContainer;
    public Image ShareImage;

    /// <summary>
    /// Score shown on ScoreLabel. It is kept across Show calls, so a Show with the default score of
    /// -1 displays the previous value again.
    /// </summary>
    private int LastScore;
    private int _gameLogoPos = 799;
    /// <summary>
    /// True while GotoMainMenu's exit animation runs and cleared by its completion callback.
    /// onRestartClick ignores clicks while it is set.
    /// </summary>
    private bool _isGoingBackToMenu;
    /// <summary>
    /// Resting positions passed to the slide helpers by Show and offset by Hide for the exit.
    /// </summary>
    private int _scoreContainerPos = 480;
    /// <summary>
    /// Null until a game-over capture succeeds. onShareClicked does nothing while it is null.
    /// </summary>
    private Texture2D _shareImage;
    public bool IsAboutToClose { get; internal set; }

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        RestartButton.onClick.AddListener(onRestartClick);
        ThemeButton.onClick.AddListener(onThemeClick);
        GameOverThemeButton.onClick.AddListener(onThemeClick);
        BackButton.onClick.AddListener(onBackClick);
        ResumeButton.onClick.AddListener(onResumeClick);
        SFXButton.onClick.AddListener(onSFXClick);
        RemoveAdsButton.onClick.AddListener(onRemoveAdsClick);
        ShareGifButton.onClick.AddListener(onShareGifClick);
        RatingButton.onClick.AddListener(onRateClick);
        SharePictureButton.onClick.AddListener(onShareClicked);
        // RewardedVideoButton is the only button checked for null, and Show checks it the same way
        // before using it.
        if (RewardedVideoButton != null) RewardedVideoButton.onClick.AddListener(onRewardedVideoClick);
        OldSharePictureButton.onClick.AddListener(OpenSharePanel);

        ButtonsContainer.transform.localPosition = new Vector2(0, 0);
        Container.gameObject.SetActive(false);
        ReasonLabel.gameObject.SetActive(false);

        ABTestThemeManager.Instance.ThemeABTestSetup();
    }

    private void onShareClicked() {
        // There is nothing to share until GrabScreenshot has produced an image during a game-over
        // Show.
        if (_shareImage == null) return;

        NativeShare.ShareImage(_shareImage);
        GameServices.GetAnalytics().TrackEvent("share",
            new Dictionary<string, string> { { "type", "score_share" } });
    }

    private void OpenSharePanel() {
        Hide();
        // The 0.3 s delay lets Hide's slide-out start before the menu action opens its panel. The
        // GIF share and remove-ads handlers use the same delay.
        Util.DelayedCall(0.3f, () => { UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SHAREPICTURE); });
    }

    private void onShareGifClick() {
        Hide();
        Util.DelayedCall(0.3f, () => { UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SHAREGIF); });
    }

    private void onRewardedVideoClick() {
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.REWARDEDVIDEO);

        UIManager.Instance.SendUIAnalytics("end_rewarded");

        UIManager.Instance.RewardedScreenState = UIManager.ScreenState.GAME;
    }

    private void onRateClick() {
        Debug.LogWarning("RATE");
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.RATE);
    }

    private void onRemoveAdsClick() {
        UIManager.Instance.OnButtonClick();
        Hide();
        Util.DelayedCall(0.3f, () => { BuyLivesPanel.Instance.Show(true); });
    }

    /// <summary>
    /// Each call starts its own coroutine, so overlapping fades run side by side and the last to
    /// finish sets the final alpha. A null startAlpha fades from the current alpha. RGB stays at
    /// BackGround's colour when the call starts.
    /// </summary>
    public void FadeBackground(float targetAlpha, float? startAlpha = null, float duration = 1f) {
        StartCoroutine(FadeBackgroundCoroutine(targetAlpha, startAlpha, duration));
    }

    private IEnumerator FadeBackgroundCoroutine(float targetAlpha, float? startAlpha = null, float duration = 1f) {
        Color baseColor = BackGround.color;
        float initialAlpha = startAlpha.HasValue ? startAlpha.Value : baseColor.a;
        Color startColor = new Color(baseColor.r, baseColor.g, baseColor.b, initialAlpha);
        Color endColor = new Color(baseColor.r, baseColor.g, baseColor.b, targetAlpha);

        BackGround.color = startColor;
        yield return null; // Ensure any initial colors are correctly set before we start the lerp

        float secondsElapsed = 0f;
        float lerpT = 0f;
        // With duration 0 the loop never runs, and the colour jumps to endColor after one frame.
        // With 0.4 s at 60 fps it takes about 24 steps. Each step uses the lerpT from the previous
        // frame, so the first step applies t = 0.
        while (secondsElapsed < duration) {
            BackGround.color = Color.Lerp(startColor, endColor, lerpT);
            secondsElapsed += Time.deltaTime;
            lerpT = (1f * secondsElapsed) / duration;
            yield return null;
        }

        // Make sure we set the correct final color given we might not have completed the lerp
        BackGround.color = endColor;
    }

    private void onThemeClick() {
        // A result of 0 sends the click to the A/B-test theme handler. Any other value opens the
        // theme menu, recolours the backdrop from the theme service and restyles the theme button.
        if (ABTestThemeManager.Instance.ThemesEnabled() == 0) {
            UIManager.Instance.OnButtonClick();

            ABTestThemeManager.Instance.OnABTestThemeClick();
            if (currentType == GameOverPanelType.PAUSE) {
                // A duration of 0 snaps the pause backdrop from 0 to half alpha after one frame.
                FadeBackground(0.5f, 0f, 0.0f);
            }

            UIManager.Instance.SendUIAnalytics("skin");
        } else {
            UIManager.Instance.OnButtonClick();
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.THEME);
            BackGround.color =
                GameServices.GetThemeService()
                    .GetPopUpBackgroundColor();
            UpdateThemeButton();
            UIManager.Instance.SendUIAnalytics("skin");
        }
    }

    private void onRestartClick() {
        if (_isGoingBackToMenu) {
            return;
        }

        PromoManager.Instance.ShowMainMenuPromoButton(false);
        GameServices.GetAudio().PlayEffect("play_btn", 1, 1, false);
        // Tells listeners to start a new game, with flags for a daily challenge and for whether
        // the restart comes from game over or from pause.
        UIBridge.PublishEvent(UIEvent.PlayClicked, new Dictionary<string, object> {
            { "isDaily", GameServices.GetChallenge().IsInChallenge() },
            { "restart", true },
            { "gameOver", currentType == GameOverPanelType.OVER }
        });

        TrashUI.Instance.SetState(TrashUI.TrashUIState.GameStarted);

        // From pause the popup stays up with its buttons disabled. From game over it slides away.
        if (currentType == GameOverPanelType.PAUSE) {
            SetAboutToClose(false);
        } else {
            Hide();
        }
    }

    public void onBackClick() {
        TrashUI.Instance.SetState(TrashUI.TrashUIState.GameOver);
        UIManager.Instance.GameOverBottomPanel.SetActive(false);

        PromoManager.Instance.ShowMainMenuPromoButton(true);
        // From pause only the buttons are disabled. From game over the whole popup animates out
        // through GotoMainMenu. EndGame is published in both cases.
        if (currentType == GameOverPanelType.PAUSE) {
            SetAboutToClose(false);
        } else {
            GotoMainMenu();
        }

        UIManager.Instance.OnButtonClick();
        UIBridge.PublishEvent(UIEvent.EndGame, new Dictionary<string, object> {
            { "back", true },
            { "gameOver", currentType == GameOverPanelType.OVER }
        });
    }

    private void onSFXClick() {
        // The disabled-icon overlay holds the toggle's state. When it is visible, sound is off, so
        // the click turns sound on, and the reverse.
        if (SFX_disabledIcon.gameObject.activeSelf) {
            setSFXIcon(false);
            SettingsPanel.SND_ENABLED = true;
            GameServices.GetSettings().SetSetting(SettingsType.SFX, true);
        } else {
            setSFXIcon(true);
            SettingsPanel.SND_ENABLED = false;
            GameServices.GetSettings().SetSetting(SettingsType.SFX, false);
        }

        // Runs after the flag has changed, so the event reports the new state.
        UIManager.Instance.SendUIAnalytics(SettingsPanel.SND_ENABLED ? "sound_on" : "sound_off");

        UIManager.Instance.OnButtonClick();
    }

    /// <summary>
    /// true shows the disabled overlay, meaning sound is off.
    /// </summary>
    public void setSFXIcon(bool value) {
        SFX_disabledIcon.gameObject.SetActive(value);
    }

    private void onResumeClick() {
        PromoManager.Instance.ShowMainMenuPromoButton(false);
        UIManager.Instance.OnButtonClick();
        Hide();
        UIManager.Instance.SendUIAnalytics("resume");
        // PauseMenuDismissed is published only in pause mode. Resuming from game over just hides
        // the popup.
        if (currentType == GameOverPanelType.PAUSE) {
            UIBridge.PublishEvent(UIEvent.PauseMenuDismissed);
        }
    }

    private void GrabScreenshot() {
        // Requests a 575 by 300 capture on the theme's pause score background and reads the result
        // from Cache straight after the call. If Cache is null, an error is logged and _shareImage
        // and ShareImage keep their earlier values.
        SharePicturePanel.Instance.GenerateScreenshot(575, 300,
            GameServices.GetThemeService().GetCurrentDictionary().PauseMenuScoreBackground, true);
        if (SharePicturePanel.Instance.Cache != null) {
            _shareImage = SharePicturePanel.Instance.Cache;
        } else {
            Debug.LogError("[GameOverPanel] Could not generate screenshot!");
            return;
        }

        // The rect covers the whole texture, and the pivot sits at its centre.
        ShareImage.sprite = Sprite.Create(_shareImage,
            new Rect(0, 0, _shareImage.width, _shareImage.height), Vector2.one * 0.5f);
    }

    public void Show(GameOverPanelType type = GameOverPanelType.OVER, int score = -1) {
        Debug.Log("[GameOverPanel] Show... " + type);
        // Re-enables the buttons that a pause-mode Restart or Back may have disabled.
        SetAboutToClose(true);
        PromoManager.Instance.ShowMainMenuPromoButton(true);
        // The theme colour is set before the fade, so the fade keeps these RGB values and animates
        // only alpha.
        BackGround.color = ThemeManager.Instance.getPopupBgColor();

        currentType = type;

        // A score of -1 or lower leaves LastScore as it was.
        if (score > -1) LastScore = score;

        ScoreLabel.text = LastScore + string.Empty;

        ReasonLabel.gameObject.SetActive(false);

        if (type == GameOverPanelType.OVER) {
            // Game over fades to full alpha from 0. Pause, below, fades only to half.
            FadeBackground(1.0f, 0f, 0.4f);
            TrashUI.Instance.SetState(TrashUI.TrashUIState.GameOver);

            // Both caches are cleared before capturing, so an earlier game's image cannot be
            // picked up as the new screenshot.
            ShareGifPanel.Instance.ClearCache();
            SharePicturePanel.Instance.ClearCache();
            GrabScreenshot();

            ResumeButton.gameObject.SetActive(false);
            SFXButton.gameObject.SetActive(false);

            OldSharePictureButton.gameObject.SetActive(false);
            RatingButton.gameObject.SetActive(true);

            if (RewardedVideoButton != null) {
                // If no rewarded video is ready, the button is hidden and one is requested, so a
                // later Show can offer it.
                if (GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID")) {
                    RewardedVideoButton.gameObject.SetActive(true);
                } else {
                    RewardedVideoButton.gameObject.SetActive(false);
                    GameServices.GetAdvertising().PrepareRewardedVideo("REWARDED_VID");
                }
            }

            Score.gameObject.SetActive(true);

            SharePictureButton.gameObject.SetActive(true);

            ShareGifButton.gameObject.SetActive(false);

            GameOverThemeButton.gameObject.SetActive(true);


            // The star labels are toggled only when the config value is 1. Otherwise they keep
            // whatever state they already had.
            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
                GameoverStar.gameObject.SetActive(true);
                GameoverStarIcon.gameObject.SetActive(true);
            }

            RemoveAdsButton.gameObject.SetActive(!UIManager.Instance.IsBannersRemoved());

            // Slides the buttons, score and logo in to their resting positions. Pause mode slides
            // in only the buttons.
            Show(ButtonsContainer.gameObject, false, 0);
            Show(ScoreContainer.gameObject, false, _scoreContainerPos);
            Show(GameLogo.gameObject, false, _gameLogoPos);
        } else if (type == GameOverPanelType.PAUSE) {
            FadeBackground(0.5f, 0f, 0.4f);
            // Re-reads the stored SFX setting on every pause, so the icon and
            // SettingsPanel.SND_ENABLED match it.
            var isSFXEnabled = GameServices.GetSettings().GetSettingBool(SettingsType.SFX);
            setSFXIcon(!isSFXEnabled);
            SettingsPanel.SND_ENABLED = isSFXEnabled;

            ResumeButton.gameObject.SetActive(true);
            SFXButton.gameObject.SetActive(true);

            if (RewardedVideoButton != null) {
                RewardedVideoButton.gameObject.SetActive(false);
            }

            Score.gameObject.SetActive(false);

            RemoveAdsButton.gameObject.SetActive(false);
            RatingButton.gameObject.SetActive(false);
            OldSharePictureButton.gameObject.SetActive(false);
            SharePictureButton.gameObject.SetActive(false);

            ShareGifButton.gameObject.SetActive(false);

            GameOverThemeButton.gameObject.SetActive(false);

            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
                GameoverStar.gameObject.SetActive(false);
                GameoverStarIcon.gameObject.SetActive(false);
            }

            Show(ButtonsContainer.gameObject, true, 0);
            UIManager.Instance.SendUIAnalytics("pause");
            UIBridge.PublishEvent(UIEvent.PauseClicked);
        }

        UpdateThemeButton();

        isShown = true;

        // The name pushed here must match the one Hide pops, which again depends on currentType.
        if (currentType == GameOverPanelType.PAUSE) {
            GameServices.GetGameScreenDataProvider().Push("game_pause_popup");
        } else {
            GameServices.GetGameScreenDataProvider().Push("game_over_popup");
        }

        // Stars earned this session are reported once and the counter is then reset, so the next
        // Show does not report them again.
        if (GameServices.GetStarService().GetStarEarnPerSession() != 0) {
            UIManager.Instance.SendEconomyAnalytics("economy_earn", "en",
                GameServices.GetStarService().GetStarEarnPerSession());
            GameServices.GetStarService().ResetStarEarnPerSession();
        }
    }

    private void UpdateThemeButton() {
        // This theme button is shown only in pause mode. Game over uses GameOverThemeButton, which
        // Show enables.
        if (currentType == GameOverPanelType.PAUSE) {
            ThemeButton.gameObject.SetActive(true);
            ThemeButton.image.color = Color.white;
            var col = ThemeButton.colors;
            col.normalColor = ThemeManager.pauseMenuThemeButtonUpColor;
            col.highlightedColor = ThemeManager.pauseMenuThemeButtonUpColor;
            col.pressedColor = ThemeManager.pauseMenuThemeButtonDownColor;
            ThemeButton.colors = col;
        } else {
            ThemeButton.gameObject.SetActive(false);
        }
    }

    public void Hide() {
        UIManager.Instance.GameOverBottomPanel.SetActive(false);
        Hide(ButtonsContainer.gameObject, false, 0, -1);
        // The exit targets are the resting positions plus half of UIManager.screenHeight. On a
        // 1920-pixel screen that gives 480 + 960 = 1440 for the score and 799 + 960 = 1759 for the
        // logo.
        Hide(ScoreContainer.gameObject, false, _scoreContainerPos + UIManager.screenHeight / 2, 1);
        Hide(GameLogo.gameObject, false, _gameLogoPos + UIManager.screenHeight / 2, 1);
        FadeBackground(0, null, 0.4f);
        isShown = false;


        // PopIf takes the same name that Show pushed for the current mode.
        if (currentType == GameOverPanelType.PAUSE) {
            GameServices.GetGameScreenDataProvider().PopIf("game_pause_popup");
        } else {
            GameServices.GetGameScreenDataProvider().PopIf("game_over_popup");
        }
    }

    public void GotoMainMenu() {
        // isShown goes false at once. _isGoingBackToMenu keeps restart blocked until the animation
        // callback clears it.
        isShown = false;
        _isGoingBackToMenu = true;
        FadeBackground(0, null, 0.4f);
        GotoMainMenu(new GameObject[] { ButtonsContainer.gameObject, GameLogo.gameObject, ScoreContainer.gameObject },
            () => {
                _isGoingBackToMenu = false;
            });
    }

    /// <summary>
    /// After the base handling finishes, the main buttons become usable again.
    /// </summary>
    protected override void OnButtonsAnimFinished() {
        base.OnButtonsAnimFinished();
        SetAboutToClose(true);
    }

    public void SetStar(int value) {
        GameoverStar.text = value.ToString();
    }

    /// <summary>
    /// Sets IsAboutToClose and the interactable state of six buttons together. The game-over theme,
    /// share, rating and rewarded video buttons are left as they are.
    /// </summary>
    private void SetAboutToClose(bool value) {
        IsAboutToClose = value;
        RemoveAdsButton.interactable = value;
        RestartButton.interactable = value;
        ResumeButton.interactable = value;
        SFXButton.interactable = value;
        BackButton.interactable = value;
        ThemeButton.interactable = value;
    }

    /// <summary>
    /// OVER is Show's default mode, and PAUSE is currentType's initial value.
    /// </summary>
    public enum GameOverPanelType {
        OVER,
        PAUSE
    }
}
