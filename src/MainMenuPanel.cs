/*
 * Drives the main menu buttons. Each tap is forwarded to UIManager as a ButtonType. A single 0.2
 * second lock, shared by all guarded handlers, drops taps that arrive too soon after the previous
 * one. Start first hides the remove-ads buttons when banners are removed, then wires the listeners
 * and runs the theme A/B setup. A static Instance set in Awake lets other scripts update the
 * in-game daily challenge label and the max score text.
 */
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services;

public class MainMenuPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if several panels exist the last one to wake wins.
    /// </summary>
    public static MainMenuPanel Instance;

    public GameObject ButtonContainer;
    public Image ChallengeScoreCupIcon;
    public Text ChallengeScoreText;
    public Button CloseMenuButton;
    public Text DailyChallangeInGameLabel;
    public Button DailyChallengeButton;
    public Button FacebookButton;
    public Text IngameCurrentScore;
    public Text IngameMaxScore;
    public Button IngamePauseButton;
    public Image IngamePauseIcon;
    public Image IngameScoreCupIcon;
    public Button PlayButton;
    public Image PlayIcon;
    public Button RateButton;
    public Button RemoveAdsButton;
    public Image ScoreCupIcon;
    public Text ScoreText;
    public Button SettingsButton;
    public Image RemoveAdsIcon;
    public Image SettingsIcon;
    public Button ThemeButton;
    public Image ThemeIcon;
    public Button RewardedVideoButton;
    public Image RewardedVideoIcon;
    public Text RewardedVideoText;
    public Image RewardedVideoStarIcon;

    public Image Logo;
    public GameObject RabbitObject;
    public Button EasterActivationButton;
    public GameObject IngameRabbitObject;

    public Sprite DayIcon;
    public Sprite NightIcon;

    /// <summary>
    /// One flag for every guarded handler, so a tap on Play also blocks a tap on Settings for the
    /// next 0.2 seconds.
    /// </summary>
    bool buttonAccidentalClickLock = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Runs before the listeners are wired, and it only hides buttons.
        SetButtons(UIManager.Instance.IsBannersRemoved());
        InitMainMenu();
    }

    void InitMainMenu()
    {
        CloseMenuButton.gameObject.SetActive(false);
        PlayButton.onClick.AddListener(delegate {
            onPlayClick();
        });
        SettingsButton.onClick.AddListener(delegate {
            onSettingsClick();
        });
        RateButton.onClick.AddListener(delegate {
            onRateClick();
        });
        FacebookButton.onClick.AddListener(delegate {
            onFriendsClick();
        });
        RemoveAdsButton.onClick.AddListener(delegate {
            onRemoveADClick();
        });
        CloseMenuButton.onClick.AddListener(delegate {
            onBottomMenuClose();
        });
        ThemeButton.onClick.AddListener(delegate {
            onThemeClick();
        });
        DailyChallengeButton.onClick.AddListener(delegate {
            onDailyChallengeClick();
        });

        // The rewarded video button is optional in the scene, so its listener is added only when
        // the reference is set.
        if(RewardedVideoButton != null)
        {
            RewardedVideoButton.onClick.AddListener(delegate {
                onRewardedVideoClick();
            });
        }
        
        // Theme A/B setup runs once, after all listeners are in place.
        ABTestThemeManager.Instance.ThemeABTestSetup();
    }

    void onThemeClick()
    {
        // Example: taps at 0.0 s and 0.1 s run the handler once, and a tap at 0.25 s runs it again
        // because the lock cleared at 0.2 s.
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();

        // A ThemesEnabled result of 0 sends the tap to the A/B theme handler. Any other value
        // opens the regular theme menu and logs "skin".
        if(ABTestThemeManager.Instance.ThemesEnabled() == 0) {
            UIManager.Instance.OnButtonClick();
            ABTestThemeManager.Instance.OnABTestThemeClick();
        }
        else {
            UIManager.Instance.OnButtonClick();
            UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.THEME);
            UIManager.Instance.SendUIAnalytics("skin");
        }
    }

    void onBottomMenuClose()
    {
        UIManager.Instance.OnButtonClick();
        UIManager.Instance.HideMenu();
    }

    void onRewardedVideoClick()
    {
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();

        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.REWARDEDVIDEO);
        UIManager.Instance.SendUIAnalytics("rewarded");
        // Records the main menu as the screen the rewarded flow was opened from.
        UIManager.Instance.RewardedScreenState = UIManager.ScreenState.MAINMENU;
    }

    void onRemoveADClick()
    {
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.REMOVEADS);
    }

    /// <summary>
    /// Only hides buttons, so passing false leaves both as they are. It also reaches the game over
    /// panel's button, so GameOverPanel.Instance must already be set when this is called.
    /// </summary>
    public void SetButtons(bool isAdsRemoved)
    {
        if (isAdsRemoved)
        {
            RemoveAdsButton.gameObject.SetActive(false);
            GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(false);
        }
    }

    void onFriendsClick()
    {
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();
    }

    void onRateClick()
    {
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();

        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.RATE);
    }

    void onSettingsClick()
    {
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();

        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.SETTINGS);
    }

    void onPlayClick()
    {
        
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();
        
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.PLAY);
    }

    void onDailyChallengeClick(){
        if(buttonAccidentalClickLock) return;
            SetButtonAccidentalClickLock();
        UIManager.Instance.OnMenuItemClicked(UIManager.ButtonType.DAILYCHALLENGE);
    }

    public void SetDailyChallengeInGameLabel(string text){
        DailyChallangeInGameLabel.text = text;
    }

    public void UpdateMaxScore()
    {
        // Reads the stored high score again on every call, so the label reflects whatever
        // GameServices holds at that moment.
        IngameMaxScore.text = GameServices.GetHighScore().GetHighScore().ToString();
    }

    void SetButtonAccidentalClickLock()
    {
        buttonAccidentalClickLock = true;
        // LeanTween clears the lock after 0.2 seconds. Calling this again before then schedules a
        // second clear.
        LeanTween.delayedCall(0.2f, (obj) =>
        {
            buttonAccidentalClickLock = false;
        });
    }
}
