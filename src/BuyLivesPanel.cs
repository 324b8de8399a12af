/*
 * Popup that sells the remove-ads item. Show starts the store, disables Confirm, requests products
 * and registers an inventory listener. OnFetchProducts and OnInventoryUpdate then call
 * UpdatePriceText, which re-enables Confirm only when a REMOVE_ADS item is present. Confirm
 * disables both buttons and starts the purchase. Success hides the banner and leaves the panel;
 * failure shows an error for one second, then restores the label and buttons. The flag that Show
 * stores decides whether GoBack returns to the game-over panel or to the main menu.
 */
using UnityEngine;
using BrataRen.Framework.Services;
using System.Collections.Generic;
using UnityEngine.UI;
using BrataRen.Framework.Services.Store;

public class BuyLivesPanel : PopupRoot {

    public static BuyLivesPanel Instance;

    public GameObject ButtonsContainer;
    public Image ConfirmIcon;
    public Button ConfirmButton;
    public Image BackIcon;
    public Button BackButton;
    public Image BackGround;
    public Text LivesLabel;
    public Text RemoveAdsTitle;

    /// <summary>
    /// Gates Confirm clicks. Show sets it true; Hide, GotoMainMenu and PurchaseSuccess set it
    /// false.
    /// </summary>
    public bool isShown;

    private bool FromGameOver;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        ConfirmButton.onClick.AddListener(onConfirmClick);
        BackButton.onClick.AddListener(onBackClick);
        // The buttons start one screen height below their rest position until Show brings them in.
        ButtonsContainer.transform.localPosition = new Vector2(0, -UIManager.screenHeight);
        RemoveAdsTitle.text = GameServices.GetLocalization().GetString(Dict.REMOVE_ADS_PANEL_TITLE);
        Container.gameObject.SetActive(false);
    }

    // disable buttons
    public void DisableButtons()
    {
        BackButton.interactable = false;
        ConfirmButton.interactable = false;
    }

    // enable buttons
    public void EnableButtons()
    {
        BackButton.interactable = true;
        ConfirmButton.interactable = true;
    }

    void onConfirmClick()
    {
        // A click arriving after the panel started closing does not start a second purchase.
        if (!isShown)
            return;

        UIManager.Instance.OnButtonClick();
        DisableButtons();
        UIManager.Instance.OnStoreItemClicked(new Dictionary<string, object>() { { "storeItemType", StoreItemType.REMOVE_ADS}});

        GameServices.GetStore().PurchaseItem(StoreItemType.REMOVE_ADS, PurchaseSuccess, PurchaseFailed);
    }

    void PurchaseSuccess()
    {
        MainMenuPanel.Instance.SetButtons(true);
        GameServices.GetAdvertising().HideBanner();
        isShown = false;
        GoBack();
    }

    void PurchaseFailed()
    {
        // The price text is saved before the error replaces it, so the delayed call can put it
        // back one second later.
        string preText = LivesLabel.text;
        LivesLabel.text = GameServices.GetLocalization().GetString(Dict.STORE_PURCHASE_FAILED_ERROR);

        LeanTween.delayedCall(1f, () =>{
            LivesLabel.text = preText;
            EnableButtons();
        });
    }

    void onBackClick()
    {
        // Back stays inert while DisableButtons holds during a pending purchase.
        if (!BackButton.interactable)
            return;

        GoBack();
    }

    void GoBack()
    {
        UIManager.Instance.OnButtonClick();
        // Both branches end up calling OnRemoveAdsStoreClosed: this one through Hide, the other
        // one directly.
        if (FromGameOver)
        {
            Hide();
            GameOverPanel.Instance.Show(GameOverPanel.GameOverPanelType.OVER);
        }
        else
        {
            GotoMainMenu();
            UIManager.Instance.OnRemoveAdsStoreClosed();
        }
    }

    public void Show(bool fromGameOver = false)
    {
        GameServices.GetStore().Start();

        // Confirm stays disabled until a fetch succeeds and UpdatePriceText finds the item.
        ConfirmButton.interactable = false;

        Debug.Log("****** fetch requesting");
        GameServices.GetStore().FetchProducts(OnFetchProducts);

        FromGameOver = fromGameOver;
        BackGround.color = ThemeManager.Instance.getPopupBgColor();

        isShown = true;
        GameServices.GetStore().AddInventoryListener(OnInventoryUpdate);

        Container.gameObject.SetActive(true);
        Show(ButtonsContainer.gameObject, false);

        UIManager.Instance.OnRemoveAdsStoreOpened();
    }

    void OnFetchProducts(bool success)
    {
        if (success)
        {
            Debug.Log("***** Fetched product successful");
            UpdatePriceText();
            ConfirmButton.interactable = true;
        }
        else
        {
            Debug.Log("****** ConnectionError " + GameServices.GetLocalization().GetString(Dict.STORE_NOT_CONNECTED_ERROR));
            // On failure Confirm stays disabled, because only the success branch enables it.
            LivesLabel.text = GameServices.GetLocalization().GetString(Dict.STORE_NOT_CONNECTED_ERROR);
        }
    }

    void OnInventoryUpdate()
    {
        UpdatePriceText();
    }

    void UpdatePriceText()
    {
        // The button is disabled and the loading text set first. If no REMOVE_ADS item is in the
        // list, the label ends on the not-connected error and the button stays off. The loop stops
        // at the first matching item.
        ConfirmButton.interactable = false;
        LivesLabel.text = GameServices.GetLocalization().GetString(Dict.LOADING_STORE);
        bool updateSuccess = false;

        List<StoreItem> storeItems = GameServices.GetStore().GetStoreItems();
        for(int i = 0; i < storeItems.Count; i++)
        {
            if (storeItems[i].Type == StoreItemType.REMOVE_ADS)
            {
                updateSuccess = true;
                LivesLabel.text = storeItems[i].Price;
                ConfirmButton.interactable = true;
                break;
            }
        }
        if (!updateSuccess)
        {
            LivesLabel.text = GameServices.GetLocalization().GetString(Dict.STORE_NOT_CONNECTED_ERROR);
        }
    }

    public void Hide()
    {
        isShown = false;
        Hide(ButtonsContainer.gameObject, false);
        GameServices.GetStore().RemoveInventoryListener(OnInventoryUpdate);
        // The game-over bottom panel is re-activated only when the UI is in the GAME screen state.
        if (UIManager.Instance.CurrentScreenState == UIManager.ScreenState.GAME)
        {
            UIManager.Instance.GameOverBottomPanel.SetActive(true);
        }

        UIManager.Instance.OnRemoveAdsStoreClosed();
    }

    public void GotoMainMenu()
    {
        isShown = false;
        GotoMainMenu(ButtonsContainer.gameObject);
    }
}
