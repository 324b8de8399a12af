/*
 * Shows a popup that offers to continue a lost game in exchange for a rewarded video. Show marks
 * the panel as shown, picks a text and icon pair from a remote config value, and brings the
 * buttons in. Confirm plays the video and logs a "success" funnel step. RewardedReceived then
 * hides the panel and resumes the board. Back ends the game, hides the panel and logs a "close"
 * step. SetBoardParameters must supply the board and message bus before either button is used,
 * because both handlers dereference _board.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.MBus;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;

public class ContinueGamePanel : PopupRoot {

    /// <summary>
    /// Assigned in Awake so other code can reach the panel, for example to call RewardedReceived. A
    /// second instance would overwrite it.
    /// </summary>
    public static ContinueGamePanel Instance;
    public GameObject ButtonsContainer;
    public Image ConfirmIconCheckmark;
    public Image ConfirmIconVideo;
    public Button ConfirmButton;
    public Image BackIcon;
    public Button BackButton;
    public Image BackGround;
    public Text textShort;
    public Text textLong;
    public GameObject ContinueGameBottomPanel;
    public Button HideGameOverButton;

    /// <summary>
    /// Gates the confirm handler. Show sets it, and both Hide and RewardedReceived clear it.
    /// </summary>
    public bool isShown;

    private MessageBus _messageBus;
    private Board _board;

    void Awake() {
        Instance = this;
    }

    void Start() {
        ConfirmButton.onClick.AddListener(onConfirmClick);
        BackButton.onClick.AddListener(onBackClick);
        
        // The buttons start one full screen height below centre and the container starts inactive,
        // so nothing shows until Show runs.
        ButtonsContainer.transform.localPosition = new Vector2(0, -UIManager.screenHeight);
        Container.gameObject.SetActive(false);
    }

    public void DisableButtons() {
        ConfirmButton.interactable = false;
    }

    public void EnableButtons() {
        ConfirmButton.interactable = true;
    }

    public void SetBoardParameters(Board newBoard, MessageBus newMessageBus) {
        _board = newBoard;
        _messageBus = newMessageBus;
    }

    void onConfirmClick() {
        if (!isShown)
            return;

        // The state is set and the click is handled before the ad check. If no video is available
        // the panel stays open with this state already recorded.
        UIManager.Instance.RewardedScreenState = UIManager.ScreenState.CONTINUE;
        UIManager.Instance.OnButtonClick();
        // Without a video to play the offer stays as it is.
        if (!GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID"))
            return;
        // Disabling confirm stops a second video request while one plays. Show turns it back on.
        DisableButtons();
        GameServices.GetAdvertising().ShowRewardedVideo("REWARDED_VID", false);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("step", "success");
        _board.SendGameEvent("rewarded_funnel", _board.durationManager.GetTotalGameDuration(), parameters);
        // The duration is resumed right after the video is requested, not when the reward arrives.
        _board.durationManager.ContinueGameDuration();
    }

    /// <summary>
    /// Completes the continue path after the reward is granted, and is called from outside this
    /// class.
    /// </summary>
    public void RewardedReceived() {
        isShown = false;
        Hide();
        _board.ContinueAfterRv();
    }

    void onBackClick() {
        // Ignores clicks while the back button is non-interactive.
        if (!BackButton.interactable)
            return;

        _board.GameOver(false, true, false);
        UIManager.Instance.OnButtonClick();
        Hide();
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("step", "close");
        _board.SendGameEvent("rewarded_funnel", _board.durationManager.GetTotalGameDuration(), parameters);
    }

    /// <summary>
    /// Hides all four elements first so that exactly one text and one icon end up visible.
    /// "rewardedCheckmark" selects the short text with a checkmark. Any other value selects the
    /// long text with a video icon.
    /// </summary>
    private void ToggleAbTest() {
        textShort.gameObject.SetActive(false);
        textLong.gameObject.SetActive(false);
        ConfirmIconCheckmark.gameObject.SetActive(false);
        ConfirmIconVideo.gameObject.SetActive(false);

        string abTest = GameServices.GetGameConfig().GetString("RewardedContinue_key");
        if (abTest == "rewardedCheckmark") {
            textShort.gameObject.SetActive(true);
            ConfirmIconCheckmark.gameObject.SetActive(true);
        } else {
            textLong.gameObject.SetActive(true);
            ConfirmIconVideo.gameObject.SetActive(true);
        }
    }

    public void Show(bool fromGameOver = false) {
        isShown = true;

        ToggleAbTest();

        Container.gameObject.SetActive(true);
        // The container is activated before the buttons are shown, so the animation runs on a
        // visible object.
        Show(ButtonsContainer.gameObject, false, 0);
        ContinueGameBottomPanel.SetActive(true);
        EnableButtons();
    }

    public void Hide() {
        isShown = false;
        // The bottom panel is hidden along with the buttons, but the container itself stays
        // active.
        Hide(ButtonsContainer.gameObject, false, 0, -1);
        ContinueGameBottomPanel.SetActive(false);
    }
}
