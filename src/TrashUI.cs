/*
 * Keeps a trash-can button in step with a piece-trash service's used and free space, and runs a
 * video flow that gives the space back. Awake subscribes to UI bridge events and Start subscribes
 * to the service, so loads, clean starts, drops and service updates all lead to
 * OnPieceTrashUpdated. That method picks a display status through SetState and Configure, then
 * sets the can's fill animation. Configure stores the status in Mode, and Click reads Mode to
 * decide whether to start the video flow. A game-config value "TrashCan" of zero hides the whole
 * container in every path that checks it.
 */
using System.Collections.Generic;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.PieceTrashService;
using UnityEngine;
using UnityEngine.UI;

public class TrashUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recent instance to wake replaces any earlier one.
    /// </summary>
    public static TrashUI Instance;
    /// <summary>
    /// Starts as Normal, the enum's first value, until Configure runs. While it is Normal, Click
    /// does nothing.
    /// </summary>
    TrashStatus Mode;
    public GameObject TrashContainer;
    public Button TrashButton;

    public GameObject TrashIcon;
    public Image Background;
    public Image PlayImage;
    /// <summary>
    /// Every loop in this class recolors all entries, so each slot needs an Image assigned.
    /// </summary>
    public Image[] TrashImages = new Image[5];
    public Button VideoPlaceHolder;
    /// <summary>
    /// Set true by a clean start and false by a load from save. It only matters in Configure's
    /// branch for a full can with no video available.
    /// </summary>
    private bool isCleanStart = false;

    public enum TrashUIState
    {
        GameStarted,
        GameLoaded,
        GameOver
    }
    
    /// <summary>
    /// Each listener added here is removed in OnDestroy, so the class never keeps a stale handler
    /// on the bridge.
    /// </summary>
    void Awake() {
        Instance = this;
        UIBridge.AddListener(UIEvent.TrashDrop, OnVideoTrashDrop);
        UIBridge.AddListener(UIEvent.LoadFromSave, OnLoadFromSave);
        UIBridge.AddListener(UIEvent.GameCleanStart, OnCleanStart);
    }

    void OnDestroy() {
        UIBridge.RemoveListener(UIEvent.TrashDrop, OnVideoTrashDrop);
        UIBridge.RemoveListener(UIEvent.LoadFromSave, OnLoadFromSave);
        UIBridge.RemoveListener(UIEvent.GameCleanStart, OnCleanStart);
        // At quit the services are gone before the UI.
        if (ServiceLocator.Instance.HasService<IPieceTrash>())
            GameServices.GetPieceTrashService().RemoveListener(OnPieceTrashUpdated);
    }

    void Start()
    {
        // Clearing first leaves Click as the only listener this code adds to the trash button.
        TrashButton.onClick.RemoveAllListeners();
        TrashButton.onClick.AddListener(Click);
        VideoPlaceHolder.onClick.AddListener(VideoClick);
        GameServices.GetPieceTrashService().AddListener(OnPieceTrashUpdated);
        // Reads the current max and used values once, so the button matches the service before any
        // update arrives.
        OnPieceTrashUpdated(GameServices.GetPieceTrashService().GetMaxSpace(), GameServices.GetPieceTrashService().GetUsedSpace());
        // Hidden at start. Only Click in PlayVideo mode shows it, and VideoClick hides it again.
        VideoPlaceHolder.gameObject.SetActive(false);
    }

    private void OnLoadFromSave(string iEventType, Dictionary<string, object> iEventPayload) {
        isCleanStart = false;
        OnPieceTrashUpdated(GameServices.GetPieceTrashService().GetMaxSpace(), GameServices.GetPieceTrashService().GetUsedSpace());
    }
    
    private void OnCleanStart(string iEventType, Dictionary<string, object> iEventPayload) {
        isCleanStart = true;
        // Video is marked available before the refresh. On the game screen, a full can then takes
        // the branch in Configure that shows the container and the play image.
        GameServices.GetPieceTrashService().SetVideoAvailable();
        OnPieceTrashUpdated(GameServices.GetPieceTrashService().GetMaxSpace(), GameServices.GetPieceTrashService().GetUsedSpace());
    }
    
    /// <summary>
    /// Cancels running tweens on all three objects before starting new ones, so a quick enter then
    /// exit does not leave two tweens fighting. Over 0.2s the background scales to 2x and both
    /// icons move to (90, 90). OnPointerExit reverses this to scale 1 and (0, 30).
    /// </summary>
    public void OnPointerEnter()
    {
        UIBridge.PublishEvent(UIEvent.TrashEnter, null);
        ThemeDictionary theme = GameServices.GetThemeService().GetCurrentDictionary();
        LeanTween.cancel(Background.gameObject);
        LeanTween.cancel(PlayImage.gameObject);
        LeanTween.cancel(TrashIcon.gameObject);
        LeanTween.scale(Background.gameObject, new Vector2(2, 2), .2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(PlayImage.GetComponent<RectTransform>(), new Vector2(90f, 90f), .2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(TrashIcon.GetComponent<RectTransform>(), new Vector2(90f, 90f), .2f).setEase(LeanTweenType.easeOutQuad);
        Background.color = theme.TrashButtonOverBGColor;
        foreach (var image in TrashImages) {
            image.color = theme.TrashButtonOverTrashIconColor;
        }

        PlayImage.color = theme.TrashButtonOverPlayIconColor;
    }

    public void OnPointerExit()
    {
        UIBridge.PublishEvent(UIEvent.TrashExit, null);
        ThemeDictionary theme = GameServices.GetThemeService().GetCurrentDictionary();
        LeanTween.cancel(Background.gameObject);
        LeanTween.cancel(PlayImage.gameObject);
        LeanTween.cancel(TrashIcon.gameObject);
        LeanTween.scale(Background.gameObject, Vector2.one, .2f).setEase(LeanTweenType.easeInQuad);
        LeanTween.move(PlayImage.GetComponent<RectTransform>(), new Vector2(0f, 30f), .2f).setEase(LeanTweenType.easeInQuad);
        LeanTween.move(TrashIcon.GetComponent<RectTransform>(), new Vector2(0f, 30f), .2f).setEase(LeanTweenType.easeInQuad);
        Background.color = theme.TrashButtonBGColor;
        foreach (var image in TrashImages) {
            image.color = theme.TrashButtonTrashIconColor;
        }

        PlayImage.color = theme.TrashButtonPlayIconColor;
    }

    /// <summary>
    /// Only PlayVideo does anything. Normal returns early and Hide matches no branch. In PlayVideo
    /// it calls UseVideo, enables the UI and shows the video placeholder.
    /// </summary>
    public void Click()
    {
        if(Mode == TrashStatus.Normal)
        {
            return;
        }
        else if (Mode == TrashStatus.PlayVideo)
        {
            GameServices.GetPieceTrashService().UseVideo();
            UIManager.Instance.PublishUIEnable(true);
            VideoPlaceHolder.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the flow Click started: it restores full space, disables the UI and hides the
    /// placeholder.
    /// </summary>
    private void VideoClick() {
        GameServices.GetPieceTrashService().GiveFullSpace();
        UIManager.Instance.PublishUIEnable(false);
        VideoPlaceHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dropping onto the trash follows the same Mode-dependent path as pressing the button.
    /// </summary>
    public void OnVideoTrashDrop(string iEventType, Dictionary<string, object> iEventPayload)
    {
        Click();
    }

    /// <summary>
    /// The display status is only recomputed on the game screen. On other screens
    /// UpdateTrashCanFiller hides the container, but the fill still updates.
    /// </summary>
    public void OnPieceTrashUpdated(int max, int used) {
        if (UIManager.Instance.CurrentScreenState == UIManager.ScreenState.GAME) {
            SetState(TrashUIState.GameLoaded);
        }
        UpdateTrashCanFiller(used);
    }

    /// <summary>
    /// With free space, GameStarted and GameLoaded give Normal. With no free space, they give
    /// PlayVideo. GameOver gives Hide in both cases. For example, a full can with GameLoaded leads
    /// to Configure(PlayVideo).
    /// </summary>
    public void SetState(TrashUIState mode) {
        if (GameServices.GetPieceTrashService().HasFreeSpace()) {
            switch (mode) {
                case TrashUIState.GameStarted:
                    Configure(TrashStatus.Normal);
                    break;
                case TrashUIState.GameOver:
                    Configure(TrashStatus.Hide);
                    break;
                case TrashUIState.GameLoaded:
                    Configure(TrashStatus.Normal);
                    break;
            }
        }
        else {
            switch (mode) {
                case TrashUIState.GameStarted:
                    Configure(TrashStatus.PlayVideo);
                    break;
                case TrashUIState.GameOver:
                    Configure(TrashStatus.Hide);
                    break;
                case TrashUIState.GameLoaded:
                    Configure(TrashStatus.PlayVideo);
                    break;
            }
        }
    }
    
    private enum TrashStatus
    {
        Normal,
        PlayVideo,
        Hide
    }
    
    private void Configure(TrashStatus mode)
    {
        // Returns before Mode is assigned, so Mode keeps its previous value while the can is
        // disabled.
        if (GameServices.GetGameConfig().GetInt("TrashCan") == 0) {
            this.TrashContainer.gameObject.SetActive(false);
            return;
        }
        switch(mode)
        {
            case TrashStatus.Normal:
                Mode = TrashStatus.Normal;
                this.TrashContainer.gameObject.SetActive(true);
                this.PlayImage.gameObject.SetActive(false);
                break;
            case TrashStatus.PlayVideo:
                Mode = TrashStatus.PlayVideo;
                // If a video is available, the container shows at once and the play image appears
                // 1.3s later. If not, a load hides the container at once, while a clean start
                // hides it after 1.3s.
                if (GameServices.GetPieceTrashService().IsVideoAvailable()) {
                    this.TrashContainer.gameObject.SetActive(true);
                    LeanTween.delayedCall(1.3f, () => {
                        this.PlayImage.gameObject.SetActive(true);
                    });
                }
                else {
                    if (!isCleanStart) {
                        this.TrashContainer.gameObject.SetActive(false);
                    }
                    else {
                        LeanTween.delayedCall(1.3f, () => {
                            this.TrashContainer.gameObject.SetActive(false);
                        });
                    }
                }
                break;
            case TrashStatus.Hide:
                Mode = TrashStatus.Hide;
                this.TrashContainer.gameObject.SetActive(false);
                break;
        }
        // Resets the non-hover theme colors on every call, whichever status was chosen, undoing
        // any hover colors.
        ThemeDictionary theme = GameServices.GetThemeService().GetCurrentDictionary();
        PlayImage.color = theme.TrashButtonPlayIconColor;
        foreach (var image in TrashImages) {
            image.color = theme.TrashButtonTrashIconColor;
        }
        Background.color = theme.TrashButtonBGColor;
    }

    private void UpdateTrashCanFiller(int used)
    {
        if (GameServices.GetGameConfig().GetInt("TrashCan") == 0) {
            this.TrashContainer.gameObject.SetActive(false);
            return;
        }
        // In the game screen SetState has just shown or hidden the container.
        if (UIManager.Instance.CurrentScreenState != UIManager.ScreenState.GAME) {
            this.TrashContainer.gameObject.SetActive(false);
        }
        // Feeds the used count to the button Animator's "Count" parameter for 0 to 3. Any other
        // value leaves the parameter unchanged.
        switch(used)
        {
            case 0:
                this.TrashButton.GetComponent<Animator>().SetInteger("Count", 0);
                break;
            case 1:
                this.TrashButton.GetComponent<Animator>().SetInteger("Count", 1);
                break;
            case 2:
                this.TrashButton.GetComponent<Animator>().SetInteger("Count", 2);
                break;
            case 3:
                this.TrashButton.GetComponent<Animator>().SetInteger("Count", 3);
                
                // For example, used = 3 sets Count to 3, and 1.2s later Count becomes -1.
                LeanTween.delayedCall(1.2f, () => {
                    this.TrashButton.GetComponent<Animator>().SetInteger("Count", -1);
                });
                break;
        }
    }
}
