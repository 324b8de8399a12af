/*
 * Drives the game's menus and in-game score display from events and services. Init registers
 * handlers on UIBridge events, the high score service, the star service and advertising, then
 * opens either the main menu or the game screen. Score events pass through onScoreUpdate and
 * updateScore, which award stars, post achievement progress and play the new-record sound from the
 * shared fields targetScore, _currentScore and surpassedPreviousHighScore. The bottom settings and
 * friends menus slide with LeanTween, and only one slide runs at a time because of
 * IsBottomMenuAnimating and _selectedMenu. Rewarded video rewards depend on RewardedScreenState,
 * and Update maps the Android back key to closing the most recently opened panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Localization;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core;
using System.Collections.Generic;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Store;
using Assets.Scripts.Game.Component.Controllers;
using System;

/// <summary>
/// In Charge of managing the UI Display based on variables from other classes
/// </summary>
public class UIManager : MonoBehaviour {

	private static readonly string VERSION = "2";

	public enum ButtonType {
		NONE,
		PLAY,
		SETTINGS,
		RATE,
		FACEBOOK,
		FRIENDS,
		REMOVEADS,
		THEME,
		DAILYCHALLENGE,
		SHAREPICTURE,
		SHAREGIF,
		REWARDEDVIDEO
	}

	public enum ScreenState {
		MAINMENU,
		GAME,
		CONTINUE
	}

	private static string IOS_APP_ID = "YOUR_IOS_APP_ID";
	private static string GOOGLE_PLAY_APP_ID = "YOUR_GOOGLE_PLAY_APP_ID";

	private readonly string TOP_SCORE_KEY = "bestScore";
	private readonly float _menuTweenDuration = 0.2f;
	public GameObject UICanvas;

	public GameObject BackgroundCanvas;
	/// <summary>
	/// Assigned in Awake, so every other caller, including this class's own methods, reaches the
	/// component through this static field once Awake has run.
	/// </summary>
	public static UIManager Instance;

	/// <summary>
	/// Set true when a bottom menu slide starts and cleared in that tween's completion callback.
	/// While it is true, HideMenu, ShowFriendsMenu and ShowSettingsMenu start no new tween.
	/// </summary>
	public bool IsBottomMenuAnimating {get; set;}

	/// <summary>
	/// Cached once in Awake. IsRetina reads these values, so a later resolution change is not
	/// reflected.
	/// </summary>
	public static int screenWidth;
	public static int screenHeight;

	private float _friendsMenuTopPosition;
	/// <summary>
	/// Remembers which bottom menu is open. NONE means closed, so clicking the open menu's button a
	/// second time closes it instead of reopening it.
	/// </summary>
	private ButtonType _selectedMenu;
	private float _settingsMenuTopPosition;

	/// <summary>
	/// Mirrors the last DisableUI payload. When it is false, Update ignores the Android back key.
	/// </summary>
	private bool escapeKeyActive = true;

	public GameObject BottomMenuContainer;
	public CreditsPanel creditsPanel;
	public GameObject FriendsContainer;
	public Button GameSettingsButton;
	public Text lblMaxScore;
	public Text lblScore;
	public Text lblStar;
	public Image lblStarIcon;
	public GameObject GameScoreContainer;
	public GameObject MainMenuContainer;
	private bool scoreSynced = false;
	/// <summary>
	/// A value of true means the new-record sound must not play for the current run. Either it
	/// already played or the run started above the high score.
	/// </summary>
	public bool surpassedPreviousHighScore = true;
	public GameObject SettingsContainer;
	public GameObject TopMenuContainer;
	public GameObject GameOverBottomPanel;
	public GameObject ThemeBrowserContainer;
	public GameObject ShareGifContainer;
	public GameObject TrashContainer;
	public GameObject StarAnimationPrefab;
	public Image Logo;

	private ScoreController _scoreController;
	/// <summary>
	/// _currentScore is the score last shown by updateScore, while targetScore is the latest score
	/// received from a bridge event.
	/// </summary>
	private int _currentScore;
	private int targetScore;
	private LTDescr scoreTween;
	/// <summary>
	/// Debounce flag for the Android back key. It stays set for 0.3 seconds after each accepted
	/// press.
	/// </summary>
	private bool _androidBackClicked = false;

	public bool IsRetina {
		get {
			// The comparison is strict: a width of 1024 gives false and a width of 1080 gives
			// true.
			if (screenWidth > 1024) {
				return true;
			}
			return false;
		}
	}

	public ScreenState CurrentScreenState { get; set; }
	public ScreenState RewardedScreenState { get; set; }

	/// <summary>
	/// Runs before Init, so Instance and the screen size are ready when other objects call Init.
	/// </summary>
	void Awake () {
		GameServices.GetDB().SetString("game.version", VERSION, false);

		Instance = this;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	/// <summary>
	/// BEFORE Displaying the component, call Init to set variables and start the process
	/// </summary>
	public void Init(bool startFromSave) {
		if (BackgroundCanvas != null) {
			// Spawns a copy of the assigned object. The field itself is never replaced.
			UnityEngine.Object.Instantiate(BackgroundCanvas);
		}

		GameServices.GetThemeService().AddListener(this.OnThemeChange);
		// Called once directly so the current theme is applied now and not only on the next theme
		// change.
		OnThemeChange();

		//Initialize the bottom menu on the bottom side of the screen
		RectTransform bottomContainer = BottomMenuContainer.GetComponent<RectTransform>();
		// Moves the bottom menu down by its own height so it starts just off screen. For example,
		// a height of 400 gives an anchored y of -400.
		bottomContainer.anchoredPosition3D = new Vector2(0, -BottomMenuContainer.GetComponent<RectTransform>().rect.height);

		GameSettingsButton.onClick.AddListener(onGameSettingsClick);

		// Clears the daily challenge label on the main menu panel.
		MainMenuPanel.Instance.SetDailyChallengeInGameLabel(string.Empty);

		//Bind Bridges
		UIBridge.AddListener(GameEvent.ScoreUpdate, onScoreUpdate);
		UIBridge.AddListener(GameEvent.GameLost, onEndGame);

		UIBridge.AddListener(GameEvent.DisableUI, SetUIInteractable);
		UIBridge.AddListener(GameEvent.RemoveAd, OnRemoveAd);

		UIBridge.AddListener(GameEvent.HideGameOverPanel, OnHideGameOverPanel);
		UIBridge.AddListener(GameEvent.GoHomeFromGameOverPanel, OnGoHomeFromGameOverPanel);

		// These two events decide whether the new-record sound is allowed for the run that
		// follows: a clean start arms it, and a loaded save arms it only if the saved score has
		// not already passed the high score.
		UIBridge.AddListener(UIEvent.GameCleanStart, cleanStartScoreCheck);
		UIBridge.AddListener(UIEvent.LoadFromSave, loadGameScoreCheck);

		//Bind Services
		GameServices.GetHighScore().AddListener(OnTopScoreChange);
		long hs = GameServices.GetHighScore().GetHighScore();
		// Called directly so the labels show the stored high score before any change event
		// arrives.
		OnTopScoreChange(hs);

		// The star system is on only when the config value is exactly 1. Otherwise no star label
		// updates, rewarded video setup or ad listeners are registered here.
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			GameServices.GetStarService().AddListener(OnTopStarChange);
			int st = GameServices.GetStarService().GetStarCount();
			OnTopStarChange(st);
			GameServices.GetAdvertising().EnableRewardedVideo();
			// Only the first video is requested here. Each later one is requested in
			// OnRewardedVideoShown or ShowMainUI.
			GameServices.GetAdvertising().PrepareRewardedVideo("REWARDED_VID");
			GameServices.GetAdvertising().AddListener(AdEvent.REWARDED_LOADED, ShowRewardedVideoButton);
			GameServices.GetAdvertising().AddListener(AdEvent.REWARDED_REWARD_RECEIVED, OnRewardReceived);
			GameServices.GetAdvertising().AddListener(AdEvent.REWARDED_SHOWN, OnRewardedVideoShown);
			// Both labels show the configured reward with a plus sign, so a config value of 5
			// gives "+5".
			MainMenuPanel.Instance.RewardedVideoText.text = "+" + GameServices.GetGameConfig().GetInt("StarRewardPerAdVideo");
			GameOverPanel.Instance.RewardedVideoText.text = "+" + GameServices.GetGameConfig().GetInt("StarRewardPerAdVideo");
		}

		if (startFromSave) {
			SwitchScreenState(ScreenState.GAME);
		} else {
			SwitchScreenState(ScreenState.MAINMENU);
		}

		// Init always ends with the flag set to true, so no record sound plays until a
		// GameCleanStart or LoadFromSave event arrives. RewardedScreenState starts as the screen
		// that SwitchScreenState just chose.
		surpassedPreviousHighScore = true;
		RewardedScreenState = CurrentScreenState;
	}

	/// <summary>
	/// Sets the possibility for the UI to be interactable
	/// </summary>
	public void SetUIInteractable(string iEventType, Dictionary<string, object> iEventPayload) {
		// The payload must contain "isActive" or the lookup throws. The same flag switches taps,
		// raycasts and back key handling together.
		bool isActive = Convert.ToBoolean(iEventPayload["isActive"]);
		CanvasGroup canvas = UICanvas.GetComponent<CanvasGroup>();
		canvas.interactable = isActive;
		canvas.blocksRaycasts = isActive;
		this.escapeKeyActive = isActive;
	}

	public bool IsBannersRemoved() {
        // Banners count as removed when the ADS_ENABLED setting is false.
        return !GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
	}

	private void OnRemoveAd(string iEventType, Dictionary<string, object> iEventPayload) {
		MainMenuPanel.Instance.SetButtons(this.IsBannersRemoved());
	}

	private void OnThemeChange() {
		ThemeManager.Instance.UpdateColorTheme();
	}

	private void OnTopScoreChange (long newHighScore) {
		lblMaxScore.text = newHighScore.ToString();
		// RefreshMenu pushes the high score, challenge score and stars into the top and game over
		// panels.
		RefreshMenu();
	}

	private void OnTopStarChange (int newStar) {
		lblStar.text = newStar.ToString();
		RefreshMenu();
	}

    private void onScoreUpdate(string iEventType, Dictionary<string, object> parameters)
    {
    	// Stops any tween still running on the score label so it cannot overwrite the new value.
    	if (scoreTween != null && lblScore.gameObject != null) {
    		scoreTween.cancel(lblScore.gameObject);
    	}

		this.targetScore = Convert.ToInt32(parameters["score"]);
		// A score of 0 resets the display and _currentScore without any star or sound checks
		// beyond updateScore.
		if (targetScore == 0) {
			this._currentScore = 0;
			updateScore(0);
		} else {
			if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
				// On the first non-zero score after a reset, the old score is set equal to the new
				// one. For example, a first update of 1500 passes (1500, 1500) to AddStarWithScore
				// instead of (0, 1500).
				if (_currentScore == 0) {
					_currentScore = targetScore;
				}
	    		bool addStar = GameServices.GetStarService().AddStarWithScore(_currentScore, targetScore);
	    		if( addStar == true ) {
	    			// The star flies from the screen point of the world origin to the score-area
	    			// star label.
	    			GameObject starAnim = Instantiate(StarAnimationPrefab, Camera.main.WorldToScreenPoint(Vector2.zero), Quaternion.identity);
			        starAnim.GetComponent<StarAnimation>().StartAnimation(0f, Camera.main.WorldToScreenPoint(Vector2.zero), lblStarIcon.gameObject, lblStar.gameObject, 0.75f, true);
	    		}
			}
    		// updateScore sets _currentScore to targetScore. Until then, _currentScore still holds
    		// the previous value that the star and achievement checks compare against.
    		updateScore(targetScore);
    	}
    }

    void TweenScore() {

    }

    private void PostAchievementProgress () {
    	long hs = GameServices.GetHighScore().GetHighScore();
    	// Progress is posted only when this update crosses a threshold that the stored high score
    	// has not reached. For example, with _currentScore 750, targetScore 820 and a high score
    	// of 600, 800 is crossed and 820 is posted; with a high score of 900, nothing is posted.
    	if (
			(targetScore >= 800 && _currentScore < 800 && hs < 800) ||
			(targetScore >= 2000 && _currentScore < 2000 && hs < 2000) ||
			(targetScore >= 5000 && _currentScore < 5000 && hs < 5000) ||
			(targetScore >= 10000 && _currentScore < 10000 && hs < 10000) ||
			(targetScore >= 18000 && _currentScore < 18000 && hs < 18000) ||
			(targetScore >= 40000 && _currentScore < 40000 && hs < 40000) ||
			(targetScore >= 100000 && _currentScore < 100000 && hs < 100000)){
			GameServices.GetGameService().PostProgress(targetScore);
		}
    }

    void updateScore(int score) {
		// Must run before _currentScore is overwritten, because the threshold test needs the
		// previous score.
		PostAchievementProgress();
		lblScore.text = score.ToString();
		this._currentScore = score;

		// The sound check reads targetScore, not the score argument passed to this method.
		scoreSoundCheck();
    }

    /// <summary>
    /// The Down and Up pairs hide and restore a panel together with the in-game settings button, so
    /// the two never disagree.
    /// </summary>
    public void OnHideContinueGameDown() {
        ContinueGamePanel.Instance.Container.SetActive(false);
        GameSettingsButton.gameObject.SetActive(false);
    }

    public void OnHideContinueGameUp() {
        ContinueGamePanel.Instance.Container.SetActive(true);
        GameSettingsButton.gameObject.SetActive(true);
    }

    public void OnHideGameOverDown() {
        this.GameSettingsButton.gameObject.SetActive(false);
		GameOverPanel.Instance.Container.SetActive(false);
		GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(false);
    }

    public void OnHideGameOverUp() {
        this.GameSettingsButton.gameObject.SetActive(true);
		GameOverPanel.Instance.Container.SetActive(true);
		// The remove-ads button comes back only when banners are still enabled.
		GameOverPanel.Instance.RemoveAdsButton.gameObject.SetActive(!UIManager.Instance.IsBannersRemoved());
    }

    private void onGameSettingsClick() {
    	OnButtonClick();
    	// Opens the game over panel in its pause form, with -1 passed in place of a score.
    	GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.PAUSE, -1);
    }

    void OnHideGameOverPanel(string iEventType, Dictionary<string, object> iEventPayload) {
		Debug.Log("[Hide Controls] OnHideGameOverPanel");
        GameOverPanel.Instance.Hide();
    }

    private void OnGoHomeFromGameOverPanel(string iEventType, Dictionary<string, object> iEventPayload) {
		Debug.Log("[Hide Controls] OnGoHomeFromGameOverPanel");
        GameOverPanel.Instance.GotoMainMenu();
    }

    public void OnMenuItemClicked(ButtonType type) {
    	// Start buttons play their own sound, and every other button plays the shared click.
    	if (type != ButtonType.PLAY && type != ButtonType.DAILYCHALLENGE) {
    		Instance.OnButtonClick();
    	} else {
			GameServices.GetAudio().PlayEffect("play_btn");
    	}
        switch (type) {
			case ButtonType.REMOVEADS:
                BuyLivesPanel.Instance.Show(false);
				break;
			case ButtonType.FACEBOOK:
				break;
			case ButtonType.FRIENDS:
				// FRIENDS and SETTINGS toggle: a second click on the same button closes the menu.
				SetBottomMenuPosition(ButtonType.FRIENDS);
				break;
			case ButtonType.SETTINGS:
				SetBottomMenuPosition(ButtonType.SETTINGS);
				break;
			case ButtonType.THEME:
				ThemeBrowser.Instance.Show();
				break;
			case ButtonType.RATE:
				ILocalization localization = GameServices.GetLocalization();
				if (Application.platform == RuntimePlatform.IPhonePlayer){
					// The store link is the localized rating URL followed by the localized app id.
					// On any other platform nothing opens, but the "rating" UI event is still
					// sent.
					Application.OpenURL(localization.GetString(Dict.RATING_IOS_URL, null) + localization.GetString(Dict.IOS_APP_ID, null));
				}
				else if (Application.platform == RuntimePlatform.Android){
					Application.OpenURL(localization.GetString(Dict.RATING_ANDROID_URL, null) + localization.GetString(Dict.ANDROID_APP_ID, null));
				}
				SendUIAnalytics("rating");
				break;
            case ButtonType.PLAY:
                // TryStart clears both share caches before starting, so images from the last run
                // are not reused.
                TryStart(false);
                break;
            case ButtonType.DAILYCHALLENGE:
                TryStart(true);
                break;
			case ButtonType.SHAREPICTURE:
                SharePicturePanel.Instance.Show();

				break;
			case ButtonType.SHAREGIF:
                ShareGifPanel.Instance.Show();
				break;
			case ButtonType.REWARDEDVIDEO:
				this.ShowRewardedVideo();
				break;
        }
    }

    /// <summary>
    /// Runs on REWARDED_LOADED. When the main menu button is missing, neither button is shown, and
    /// the game over button stays hidden while that panel is in pause form.
    /// </summary>
    private void ShowRewardedVideoButton(AdEvent adEvent, AdEventData eventData) {
    	Debug.Log("[UIManager] Show rewarded video button.");
    	if (MainMenuPanel.Instance.RewardedVideoButton != null) {
        	MainMenuPanel.Instance.RewardedVideoButton.gameObject.SetActive(true);
        	if (GameOverPanel.Instance.currentType != GameOverPanel.GameOverPanelType.PAUSE) {
	        	GameOverPanel.Instance.RewardedVideoButton.gameObject.SetActive(true);
	        }
    	}

    }

    private void ShowRewardedVideo() {
    	Debug.Log("[UIManager] Show rewarded video.");
    	GameServices.GetAdvertising().ShowRewardedVideo("REWARDED_VID", false);
    }

    private void OnRewardedVideoShown(AdEvent adEvent, AdEventData eventData) {
    	
    	// A new video is requested as soon as one is shown, so the next REWARDED_LOADED can reveal
    	// the buttons again.
    	GameServices.GetAdvertising().PrepareRewardedVideo("REWARDED_VID");
    }

    private void OnRewardReceived(AdEvent adEvent, AdEventData eventData) {
    	// Both buttons are hidden first, so a finished video cannot be claimed twice from either
    	// screen.
    	GameOverPanel.Instance.RewardedVideoButton.gameObject.SetActive(false);
    	MainMenuPanel.Instance.RewardedVideoButton.gameObject.SetActive(false);
    	// On the main menu, stars are added and three animations, delayed 0, 0.35 and 0.7 seconds,
    	// fly from the rewarded button to the top panel star label.
    	if (RewardedScreenState == ScreenState.MAINMENU) {
    		GameServices.GetStarService().AddStar(GameServices.GetGameConfig().GetInt("StarRewardPerAdVideo"));
	        GameObject starAnim = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
	        starAnim.GetComponent<StarAnimation>().StartAnimation(0, MainMenuPanel.Instance.RewardedVideoButton.transform.position, TopPanel.Instance.StarIcon.gameObject, TopPanel.Instance.StarLabel.gameObject, 1.0f);
	        GameObject starAnim2 = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
	        starAnim2.GetComponent<StarAnimation>().StartAnimation(0.35f, MainMenuPanel.Instance.RewardedVideoButton.transform.position, TopPanel.Instance.StarIcon.gameObject, TopPanel.Instance.StarLabel.gameObject, 1.0f);
            GameObject starAnim3 = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
            starAnim3.GetComponent<StarAnimation>().StartAnimation(0.7f, MainMenuPanel.Instance.RewardedVideoButton.transform.position, TopPanel.Instance.StarIcon.gameObject, TopPanel.Instance.StarLabel.gameObject, 1.0f);

            // Reports the session's earned stars and then resets the counter, so the next report
            // starts from zero. Reversing the two calls would always report the counter after
            // reset.
            UIManager.Instance.SendEconomyAnalytics("economy_earn", "rewarded", GameServices.GetStarService().GetStarEarnPerSession());
            GameServices.GetStarService().ResetStarEarnPerSession();
        } else if (RewardedScreenState == ScreenState.CONTINUE) {
        	// On the continue screen, the reward grants the continue instead of stars and closes
        	// the game over panel.
        	ContinueGamePanel.Instance.RewardedReceived();
			GameOverPanel.Instance.Hide();
        } else {
            // Any other state, such as GAME, adds the same stars but animates them toward the game
            // over panel's star label.
            GameServices.GetStarService().AddStar(GameServices.GetGameConfig().GetInt("StarRewardPerAdVideo"));
            GameObject starAnim = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
            starAnim.GetComponent<StarAnimation>().StartAnimation(0, GameOverPanel.Instance.RewardedVideoButton.transform.position, GameOverPanel.Instance.GameoverStarIcon.gameObject, GameOverPanel.Instance.GameoverStar.gameObject, 1.0f);
            GameObject starAnim2 = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
            starAnim2.GetComponent<StarAnimation>().StartAnimation(0.35f, GameOverPanel.Instance.RewardedVideoButton.transform.position, GameOverPanel.Instance.GameoverStarIcon.gameObject, GameOverPanel.Instance.GameoverStar.gameObject, 1.0f);
            GameObject starAnim3 = Instantiate(StarAnimationPrefab, Vector3.zero, Quaternion.identity);
            starAnim3.GetComponent<StarAnimation>().StartAnimation(0.7f, GameOverPanel.Instance.RewardedVideoButton.transform.position, GameOverPanel.Instance.GameoverStarIcon.gameObject, GameOverPanel.Instance.GameoverStar.gameObject, 1.0f);

            UIManager.Instance.SendEconomyAnalytics("economy_earn", "end_rewarded", GameServices.GetStarService().GetStarEarnPerSession());
            GameServices.GetStarService().ResetStarEarnPerSession();
        }
    }

    private void TryStart(bool isDaily = false) {
    	ShareGifPanel.Instance.ClearCache();
    	SharePicturePanel.Instance.ClearCache();
    	StartGame(isDaily);
    }

    /// <summary>
    /// Publishes the "Play Clicked" event
    /// </summary>
    public void StartGame(bool isDaily = false) {
        // The screen switches before PlayClicked is published, so the score display is already
        // active when listeners start the game.
        SwitchScreenState(ScreenState.GAME);

        UIBridge.PublishEvent(UIEvent.PlayClicked, new Dictionary<string, object>() {
            { "isDaily", isDaily }
        });
    }

    private void SwitchScreenState(ScreenState state) {
        CurrentScreenState = state;

        // CONTINUE has no case, so switching to it only records the state.
        switch (state) {

            case ScreenState.GAME:
				GameServices.GetGameScreenDataProvider().Set("game_screen");
				GameScoreContainer.gameObject.SetActive(true);
                MainMenuContainer.gameObject.SetActive(false);
				TopMenuContainer.gameObject.SetActive(false);
				FriendsContainer.gameObject.SetActive(false);
				// Closes any open bottom menu when gameplay starts.
				HideMenu();
				MainMenuPanel.Instance.UpdateMaxScore();
				if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
					UpdateStar();
				}
                break;

            case ScreenState.MAINMENU:
				ShowMainUI();
				break;
        }
    }

    public void UpdateStar () {
    	lblStar.text = GameServices.GetStarService().GetStarCount().ToString();
    	// Keeps the score-area label and the game over panel showing the same star count.
    	GameOverPanel.Instance.SetStar(GameServices.GetStarService().GetStarCount());
    }

    /// <summary>
    /// Listen for a Death event
    /// </summary>
    public void onEndGame(string iEventType, Dictionary<string, object> parameters ) {
		if (scoreTween != null)
    	{
    		scoreTween.cancel(lblScore.gameObject);
    	}

    	// The payload "score" must be a boxed int or the cast throws. Rounding an int leaves it
    	// unchanged.
    	int score = Mathf.RoundToInt((int)parameters["score"]);
    	updateScore(score);

		// "back" is optional. When it is true, the run ends straight to BackClicked with no game
		// over panel and without clearing the save.
		if (parameters.ContainsKey("back") && (bool)parameters["back"] == true) {
            //We just want to go home
            UIBridge.PublishEvent(UIEvent.BackClicked);
        } else {
			// "restart" is required on this path. A restart skips the panel but still clears the
			// save and shows the bottom panel.
			if ((bool)parameters["restart"] == false) {
				GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER, score);
			}

			GameServices.GetGameSettings().ClearSave();
			this.GameOverBottomPanel.SetActive(true);
        }
    }

	public void ShowMainUI() {
		GameServices.GetGameScreenDataProvider().Set("main_screen");
		RefreshMenu();
		GameScoreContainer.gameObject.SetActive(false);
		GameOverBottomPanel.SetActive(false);
		MainMenuContainer.gameObject.SetActive(true);
		TopMenuContainer.gameObject.SetActive(true);
		FriendsContainer.gameObject.SetActive(false);
		MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(false);
		// The rewarded button is shown at once if a video is ready. Otherwise a video is requested
		// and the button stays hidden until REWARDED_LOADED fires.
		if (MainMenuPanel.Instance.RewardedVideoButton != null) {
			if (GameServices.GetAdvertising().IsRewardedVideoLoaded("REWARDED_VID")) {
				MainMenuPanel.Instance.RewardedVideoButton.gameObject.SetActive(true);
			} else {
				GameServices.GetAdvertising().PrepareRewardedVideo("REWARDED_VID");
				MainMenuPanel.Instance.RewardedVideoButton.gameObject.SetActive(false);
			}
		}
		HideMenu();
	}

	private void SetBottomMenuPosition(ButtonType type) {
		// Selecting the menu that is already open closes it.
		if (type == _selectedMenu) {
			HideMenu();
			return;
		}

		switch (type) {
			case ButtonType.FRIENDS:
				SettingsContainer.gameObject.SetActive(false);
				FriendsContainer.gameObject.SetActive(true);
				ShowFriendsMenu();
				break;
			case ButtonType.SETTINGS:
				SettingsContainer.gameObject.SetActive(true);
				FriendsContainer.gameObject.SetActive(false);
				ShowSettingsMenu();
				break;
		}
		
		// Recorded even when the show tween was skipped because another slide was running.
		_selectedMenu = type;
	}

	public void HideMenu() {
		// While a slide is running, the hide request is dropped and _selectedMenu keeps its value.
		if (Instance.IsBottomMenuAnimating == true) {
			return;
		}
		MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(false);
		Instance.IsBottomMenuAnimating = true;

		// Slides the menu to y -1000 in 0.2 seconds. When the tween completes, it broadcasts that
		// the UI is disabled, frees the animation flag and hides the settings button menu.
		LeanTween.move(BottomMenuContainer.gameObject.GetComponent<RectTransform>(), new Vector3(0, -1000, 0), _menuTweenDuration).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
			PublishUIEnable(false);
			Instance.IsBottomMenuAnimating = false;
			SettingsPanel.Instance.ButtonMenu.SetActive(false);
		});
		// Reset immediately rather than at the end of the tween, so a quick second click opens a
		// menu instead of toggling.
		_selectedMenu = ButtonType.NONE;
	}

	private void ShowSettingsMenu() {
		// The settings panel contents update before the busy check, so they change even when the
		// slide itself is skipped.
		SettingsPanel.Instance.ButtonMenu.SetActive(true);
		SettingsPanel.Instance.SettingsButtonContainer.SetActive(true);
		SettingsPanel.Instance.updateSFXButton();
		SettingsPanel.Instance.hideRestorePurchaseButton();
		if (Instance.IsBottomMenuAnimating == true) {
			return;
		}
		Instance.IsBottomMenuAnimating = true;

		// Settings rests at y -70 and friends at y -180, so the friends menu sits 110 units lower.
		LeanTween.move(BottomMenuContainer.gameObject.GetComponent<RectTransform>(), new Vector3(0, -70, 0), _menuTweenDuration).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
			MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(true);
			PublishUIEnable(true);
			Instance.IsBottomMenuAnimating = false; 
		});
	}

	private void ShowFriendsMenu() {
		if (Instance.IsBottomMenuAnimating == true) {
			return;
		}
		SettingsPanel.Instance.ButtonMenu.SetActive(true);
		Instance.IsBottomMenuAnimating = true;

		LeanTween.move(BottomMenuContainer.gameObject.GetComponent<RectTransform>(), new Vector3(0, -180, 0), _menuTweenDuration).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
			MainMenuPanel.Instance.CloseMenuButton.gameObject.SetActive(true);
			PublishUIEnable(true);
			Instance.IsBottomMenuAnimating = false; 
		});
	}

	public void OnButtonClick() {
		GameServices.GetAudio().PlayEffect("click");
	}

	public void cleanStartScoreCheck(string iEventType, Dictionary<string, object> iEventPayload) {
		// A clean start arms the record sound for the first time the run passes the high score.
		surpassedPreviousHighScore = false;
	}

	public void loadGameScoreCheck(string iEventType, Dictionary<string, object> iEventPayload) {
		long hs = GameServices.GetHighScore().GetHighScore();
		// For a loaded game, the last received targetScore is compared: if it already beats the
		// high score, the sound stays off for that run.
		if (targetScore > hs) {
			surpassedPreviousHighScore = true;
		} else {
			surpassedPreviousHighScore = false;
		}
	}

	public void scoreSoundCheck () {
		long hs = GameServices.GetHighScore().GetHighScore();
    	// All four conditions must hold: not on the main menu, sound not yet played, a non-zero
    	// high score (so a first-ever game is silent), and a score above it. For example, a high
    	// score of 1200 and a score of 1250 play the sound once.
    	if (this.CurrentScreenState != ScreenState.MAINMENU
    		&& surpassedPreviousHighScore == false
    		&& hs != 0
    		&& targetScore > hs) {
    		GameServices.GetAudio().PlayEffect("new_record");
			surpassedPreviousHighScore = true;
		}
	}

	public void RefreshMenu() {
		TopPanel.Instance.SetScore(GameServices.GetHighScore().GetHighScore());
		// The challenge score defaults to 0 when nothing is stored.
		TopPanel.Instance.SetChallengeScore(GameServices.GetDB().GetInt(AppDataKey.USER_CHALLENGE_SCORE_KEY, 0));
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			TopPanel.Instance.SetStar(GameServices.GetStarService().GetStarCount());
			GameOverPanel.Instance.SetStar(GameServices.GetStarService().GetStarCount());
		}
	}

	public void ShowLeaderboard() {
		Instance.OnButtonClick();
		GameServices.GetGameService().showLeaderboard();
	}

	public void OnRemoveAdsStoreOpened () {
		SendStoreAnalytics("remove_ads", StoreAction.STORE_OPEN);
	}

	public void OnRemoveAdsStoreClosed () {
		SendStoreAnalytics("remove_ads", StoreAction.STORE_CLOSE);
	}

	public void OnThemeStoreOpened () {
	}

	public void OnThemeStoreClosed () {
		// When the store closes over the pause panel, the panel background is faded with the
		// values 0.5 and 0.
		if (GameOverPanel.Instance.currentType == GameOverPanel.GameOverPanelType.PAUSE) {
        	GameOverPanel.Instance.FadeBackground(0.5f, 0);
		}
	}

	public void OnStoreItemClicked (Dictionary<string, object> parameters) {
		// The payload must hold a StoreItemType under "storeItemType". REMOVE_ADS reports
		// "remove_ads", and every other item reports "theme_store".
		StoreItemType storeItemType = (StoreItemType)parameters["storeItemType"];
		GameServices.GetAnalytics().TrackEvent("store_funnel", new Dictionary<string, string>() {
			{ "store_type", storeItemType == StoreItemType.REMOVE_ADS ? "remove_ads" : "theme_store" },
			{ "type", StoreConfig.StoreActionToAnalyticsType(StoreAction.ITEM_CLICKED) },
			{ "item", storeItemType.ToString() },
			{ "screen", GameServices.GetGameScreenDataProvider().GetCurrentScreenName() }
		});
	}

	public void SendStoreAnalytics (string storeType, StoreAction storeAction) {
		// Store open and close events share the funnel format of item clicks, with an empty item.
		GameServices.GetAnalytics().TrackEvent("store_funnel", new Dictionary<string, string>() {
			{ "store_type", storeType },
			{ "type", StoreConfig.StoreActionToAnalyticsType(storeAction) },
			{ "item", string.Empty },
			{ "screen", GameServices.GetGameScreenDataProvider().GetCurrentScreenName() }
		});
	}

	public void SendUIAnalytics (string type) {
		GameServices.GetAnalytics().TrackEvent("ui", new Dictionary<string, string>() {
			{ "type", type }
		});
	}

	public void SendSocialAnalytics () {
		GameServices.GetAnalytics().TrackEvent("social", new Dictionary<string, string>() {
			{ "type", "connect" },
			{ "platform", "facebook" }
		});
	}

	public void SendEconomyAnalytics (string eventType, string type, int amount) {
		// eventType becomes the event name, and the amount is sent as a string.
		GameServices.GetAnalytics().TrackEvent(eventType, new Dictionary<string, string>() {
			{ "type", type },
			{ "amount", amount.ToString() }
		});
	}

	public void SendSkinAnalytics (string type, string skinId) {
		GameServices.GetAnalytics().TrackEvent("skin", new Dictionary<string, string>() {
			{ "type", type },
			{ "id", skinId }
		});
	}

	private void Update () {
		TweenScore();

		if (Application.platform == RuntimePlatform.Android) {
			// Only Android reads the back key, and only while escapeKeyActive is true.
			if (Input.GetKeyDown(KeyCode.Escape) && escapeKeyActive) {
	            // Back button is pressed

	            //If a button was clicked recently, skip
	            if (this._androidBackClicked == true) {
	            	return;

	            } else {
	            	this._androidBackClicked = true;
	                // A delayed LeanTween call clears the flag, so presses within 0.3 seconds of
	                // an accepted press are ignored.
	                LeanTween.delayedCall(0.3f, () => {
	                    this._androidBackClicked = false;
	               	});
	            }

				// PromoManager is checked for existence first, and the promo closes before any
				// other panel.
				if (PromoManager.Instance && PromoManager.Instance.isShown) {
					PromoManager.Instance.onCancelClick();
					
				} else if(ThemeBrowser.Instance.isShown) {//We're checking in reverse order, i.e. last thing opened should close first

	                ThemeBrowser.Instance.Hide();

	            } else if (GameOverPanel.Instance.isShown && GameOverPanel.Instance.currentType == GameOverPanel.GameOverPanelType.OVER) {

	                GameOverPanel.Instance.onBackClick();

	            } else if (BuyLivesPanel.Instance.isShown ) {

	                BuyLivesPanel.Instance.Hide();

	            } else if (GameOverPanel.Instance.isShown && Instance.MainMenuContainer.activeSelf == false) {

	                // With the main menu hidden, a game over panel in any form other than OVER,
	                // such as the pause panel, is closed.
	                GameOverPanel.Instance.Hide();

	            } else if (GameOverPanel.Instance.isShown == false && Instance.MainMenuContainer.activeSelf == false) {

	                // During gameplay with nothing open, back opens the pause panel. On the main
	                // menu with nothing open, the key does nothing.
	                GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.PAUSE, -1);

	            }
	        }
		}
	}

	public void PublishUIEnable(bool enabled) {
		// Listeners receive the new state under the "isEnabled" key.
		UIBridge.PublishEvent(UIEvent.UIEnableChanged, new Dictionary<string, object> () {
			{ "isEnabled", enabled }
		});
	}
}
