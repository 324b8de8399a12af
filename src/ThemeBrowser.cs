/*
 * Runs a theme shop popup that works in one of two modes, chosen by the "StarSystemEnabled" config
 * value: with in-game stars when it is 1, or with real-money store items otherwise. Start builds a
 * Theme-to-selector map once from the ThemeSelectors array. Each Show then refreshes the store
 * item map and the availability flag, reorders and reveals selectors in star mode, and rewires
 * every selector's buttons and labels. A click goes to UseItem, which either switches to an owned
 * theme or calls BuyTheme, whose success callback re-enters UseItem with recursive set. Show reads
 * the selector map, so it must not run before Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using System.Collections.Generic;
using BrataRen.Framework.Services.Theme;

public class ThemeBrowser : PopupRoot {
	public bool isShown;

	/// <summary>
	/// Assigned in Awake, so a later-awakened instance replaces an earlier one.
	/// </summary>
	public static ThemeBrowser Instance;

	public RectTransform ThemeBrowserPanel;

	public RectTransform ThemeBrowserScrollContent;

	public RectTransform NotEnoughStarsContainer;

	public Image NotEnoughStarsBGDark;

	public Image NotEnoughStarsPopupBG;

	public Text NotEnoughStarsPopupText;

	public Button CloseButton;

	public ThemeSelector[] ThemeSelectors;

	/// <summary>
	/// Built once in Start; Add throws if two entries in ThemeSelectors carry the same Theme.
	/// </summary>
	private Dictionary<Theme, ThemeSelector> ThemeSelectorDict;

	/// <summary>
	/// Rebuilt on every Show and read only in real-money mode; it holds entries only for the six
	/// theme types mapped in UpdateStoreItems.
	/// </summary>
	private Dictionary<Theme, StoreItem> StoreItems;

	/// <summary>
	/// Starts false and keeps its last value when no item in the store list has a known type.
	/// </summary>
	private bool _isStoreAvailable;

	private void Awake() {
		Instance = this;
	}

	private void Start() {
		// Parks the container one screen height below its current spot, keeping x and z, so Show
		// can bring it in from there.
		UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition = new Vector3(UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition.x, -UIManager.screenHeight, UIManager.Instance.ThemeBrowserContainer.gameObject.transform.localPosition.z);
		// Runtime listeners are cleared first so Hide is attached only once.
		this.CloseButton.onClick.RemoveAllListeners();
		this.CloseButton.onClick.AddListener(Hide);

		// The popup for too few stars can only appear in star mode, so its dismiss click is wired
		// only then.
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			NotEnoughStarsContainer.GetComponent<Button>().onClick.RemoveAllListeners();
			NotEnoughStarsContainer.GetComponent<Button>().onClick.AddListener(HideNotEnoughPopup);
		}

		ThemeSelectorDict = new Dictionary<Theme, ThemeSelector>();
		foreach(ThemeSelector ts in ThemeSelectors) {
			ThemeSelectorDict.Add(ts.Theme, ts);
		}

		// Show's star-mode steps query LimitedTimeThemeManager, so it is initialised here in the
		// same mode.
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			LimitedTimeThemeManager.Instance.Init();
		}
	}

	/// <summary>
	/// Variant 0 drops the ids in ABTestItems and any other value drops ABTestControlItems, so the
	/// map is built from one price set only.
	/// </summary>
	void UpdateStoreItems() {
		StoreItems = new Dictionary<Theme, StoreItem>();
		// A copy: the items of the other price variant are dropped here, not from the store's catalogue.
		List<StoreItem> items = new List<StoreItem>(GameServices.GetStore().GetStoreItems());

		string[] ABTestItems;
		if (GameServices.GetGameConfig().GetInt("ThemePriceVariant") == 0) {
			ABTestItems = StoreConfig.ABTestItems;
		} else {
			ABTestItems = StoreConfig.ABTestControlItems;
		}
		
		for (int i = 0; i < ABTestItems.Length; i++) {
			string itemId = ABTestItems[i];
			// Only the first item with a matching id is removed for each listed id.
			StoreItem itemToRemove = items.Find(t => t.id == itemId);
			if (itemToRemove != null) items.Remove(itemToRemove);
		}
		
		// Types other than the six theme types, NONE included, are ignored; two remaining items of
		// the same theme type would make Add throw.
		for(int i = 0; i < items.Count; i++) {
			switch(items[i].Type) {
				case StoreItemType.THEME_AUTUMN: StoreItems.Add(Theme.AUTUMN, items[i]); break;
				case StoreItemType.THEME_BLACK: StoreItems.Add(Theme.BLACK, items[i]); break;
				case StoreItemType.THEME_GARRAGE: StoreItems.Add(Theme.GARRAGE, items[i]); break;
				case StoreItemType.THEME_ICE: StoreItems.Add(Theme.ICE, items[i]); break;
				case StoreItemType.THEME_PURPLE: StoreItems.Add(Theme.PURPLE, items[i]); break;
				case StoreItemType.THEME_SUMMER: StoreItems.Add(Theme.SUMMER, items[i]); break;
			}
		}
	}

	/// <summary>
	/// Every item with a known type overwrites the flag, so the last one decides: a priced item
	/// followed by an unpriced one leaves it false.
	/// </summary>
	void CheckIsAvailable() {
		List<StoreItem> items = GameServices.GetStore().GetStoreItems();
		for(int i = 0; i < items.Count; i++) {
			// A product the game knows, listed with its price, shows the store answered (NONE is an unknown id).
			if(items[i].Type != StoreItemType.NONE) {
				if (items[i].Price.Length > 0) {
					_isStoreAvailable = true;
					Debug.Log("***** CheckIsAvailable successful");
				} else{
					_isStoreAvailable = false;
					Debug.Log("***** CheckIsAvailable Store Error");
				}
			}
		}
	}

	public void Show() {
		UpdateStoreItems();
		// Neither UpdateStoreItems nor CheckIsAvailable waits on this call; both read whatever
		// list the store holds at the moment they run.
		GameServices.GetStore().Start();
		Debug.Log("****** fetch requesting");
		CheckIsAvailable();

		// With a banner the panel is 1800 tall and the content shifted down 120; without one it is
		// 1920 tall with no offset.
		if (GameServices.GetAdvertising().IsBannerShown()) {
			ThemeBrowserPanel.sizeDelta = new Vector2(0, 1800);
			ThemeBrowserScrollContent.anchoredPosition = new Vector2(0, -120);
		} else {
			ThemeBrowserPanel.sizeDelta = new Vector2(0, 1920);
			ThemeBrowserScrollContent.anchoredPosition = new Vector2(0, 0);
		}

		// Order matters: all limited themes are hidden, purchased themes are placed from sibling
		// index 3, then the currently offered limited themes are placed from index 3 as well,
		// which pushes the purchased ones after them.
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			ClearLimitedThemes();
			SetPurchasedThemesOrder();
			SetLimitedThemes();
		}

		foreach(KeyValuePair<Theme, ThemeSelector> entry in ThemeSelectorDict) {
			// The active special-day theme is forced visible even if a step above hid it.
			if (SpecialDayThemeManager.Instance.IsSpecialThemeActive() && entry.Value.Theme == SpecialDayThemeManager.Instance.GetActiveTheme()) {
				entry.Value.gameObject.SetActive(true);
			}

			// A local copy so each lambda captures its own theme rather than the loop variable.
			Theme t = entry.Key;

			entry.Value.Button.onClick.RemoveAllListeners();
			entry.Value.Button.onClick.AddListener(() => { UseItem(t); });

			// The container button is rewired only for owned themes in star mode; otherwise it
			// keeps whatever listeners it already had.
			if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1 && GameServices.GetThemeService().IsThemeAvailable(t)) {
				entry.Value.ContainerButton.onClick.RemoveAllListeners();
				entry.Value.ContainerButton.onClick.AddListener(() => { UseItem(t); });
			}
			
			if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 0) {
				entry.Value.PriceLabel.gameObject.SetActive(true);
			} else {
				entry.Value.StarIcon.gameObject.SetActive(true);
			}
			
			// Selectors are reused across Shows, so each is reset to the buy state and then
			// switched to the use state only if the theme is owned.
			entry.Value.BuyLabel.gameObject.SetActive(true);	
			entry.Value.UseLabel.gameObject.SetActive(false);
			if (GameServices.GetThemeService().IsThemeAvailable(t)) {
				if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 0) {
					entry.Value.PriceLabel.gameObject.SetActive(false);
				} else {
					entry.Value.StarIcon.gameObject.SetActive(false);
				}
				entry.Value.BuyLabel.gameObject.SetActive(false);	
				entry.Value.UseLabel.gameObject.SetActive(true);
			}

			// In real-money mode a theme with no store item keeps its previous price text and
			// button state.
			if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
				float price = GetStarPrice(t);
				entry.Value.BuyLabel.text = price.ToString();
			} else if (StoreItems.ContainsKey(t)) {
				StoreItem item = StoreItems[t];
				if(_isStoreAvailable){
					entry.Value.PriceLabel.text = item.Price;
					entry.Value.Button.interactable = true;
					Debug.Log("***** _isStoreAvailable product true");
				} else{
					// While the store is unavailable the buy button is disabled, so UseItem cannot
					// be reached through it.
					entry.Value.PriceLabel.text = "Store Error";
					entry.Value.Button.interactable = false;
					Debug.Log("***** _isStoreAvailable product Store Error");
				}
			}
		}

		UIManager.Instance.ThemeBrowserContainer.SetActive(true);
		Show(UIManager.Instance.ThemeBrowserContainer, false, 0);
		isShown = true;
		UIManager.Instance.OnThemeStoreOpened();
	}

	/// <summary>
	/// Hides every limited theme's selector; those currently offered are shown again by
	/// SetLimitedThemes.
	/// </summary>
	void ClearLimitedThemes() {
		List<Theme> allLimitedThemes = LimitedTimeThemeManager.Instance.GetAllLimitedThemes();

		foreach (Theme theme in allLimitedThemes) {
			if (ThemeSelectorDict.Keys.Contains(theme)) {
				ThemeSelectorDict[theme].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Owned themes other than DAY, NIGHT and SOFT are shown newest purchase first from sibling
	/// index 3, e.g. A bought before B puts B at 3 and A at 4, and their limited badges are hidden.
	/// </summary>
	void SetPurchasedThemesOrder() {
		List<ThemeSelector> purchasedThemeSelectors = new List<ThemeSelector>();

		foreach(KeyValuePair<Theme, ThemeSelector> entry in ThemeSelectorDict) {
			if (GameServices.GetThemeService().IsThemeAvailable(entry.Key)
				&& entry.Key != Theme.DAY
				&& entry.Key != Theme.NIGHT
				&& entry.Key != Theme.SOFT) {
				
				purchasedThemeSelectors.Add(entry.Value);
			}
		}

		purchasedThemeSelectors.Sort((item1, item2) => {
			DateTime item1PurchaseDate = GameServices.GetThemeService().GetPurchaseDate(item1.Theme);
			DateTime item2PurchaseDate = GameServices.GetThemeService().GetPurchaseDate(item2.Theme);
			// Negating the comparison turns the ascending date order into descending.
			return -DateTime.Compare(item1PurchaseDate, item2PurchaseDate);
		});

		for (int i = 0; i < purchasedThemeSelectors.Count; ++i) {
			purchasedThemeSelectors[i].gameObject.transform.SetSiblingIndex(3 + i);
			purchasedThemeSelectors[i].gameObject.SetActive(true);
			if (purchasedThemeSelectors[i].LimitedContainer != null) {
				purchasedThemeSelectors[i].LimitedContainer.SetActive(false);
			}
		}
	}

	/// <summary>
	/// index counts only the selectors actually placed, so a theme with no selector leaves no gap:
	/// two placed themes land at 3 and 4.
	/// </summary>
	void SetLimitedThemes() {
		List<Theme> limitedThemes = LimitedTimeThemeManager.Instance.GetLimitedThemes();
		int remainingDays = LimitedTimeThemeManager.Instance.GetRemainingDays();
		int index = 0;

		foreach(Theme theme in limitedThemes) {
			if (!ThemeSelectorDict.Keys.Contains(theme)) {
				continue;
			}
			
			ThemeSelector themeSelector = ThemeSelectorDict[theme];
			if (themeSelector != null) {
				GameObject themeContainer = ThemeSelectorDict[theme].gameObject;
				themeContainer.transform.SetSiblingIndex(3 + index);
				themeContainer.gameObject.SetActive(true);
				index++;

				if (themeSelector.DaysLeftText != null) {
					// Every offered theme shows the same remaining-day count from the manager.
					themeSelector.DaysLeftText.text = string.Format("{0} days left", remainingDays);
				}
			}
		}
	}

	/// <summary>
	/// recursive is true only when PurchaseSuccess calls back here, so a theme still unavailable
	/// after a purchase does not start another purchase.
	/// </summary>
	void UseItem(Theme theme, bool recursive = false) {
		if (GameServices.GetThemeService().IsThemeAvailable(theme)) {
			GameServices.GetThemeService().SwitchTheme(theme);
			Hide();
			UIManager.Instance.SendSkinAnalytics("select", theme.ToString());
		} else {
			if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
				if (!recursive) {
					BuyTheme(theme, null);
				}
			} else if (StoreItems.ContainsKey(theme)) {
				StoreItem item = StoreItems[theme];
				if(!recursive) BuyTheme(theme, item);
			}
		}
	}

	/// <summary>
	/// item is null in star mode; the real-money path reads item.Type, so it relies on UseItem
	/// passing an entry taken from StoreItems.
	/// </summary>
	void BuyTheme(Theme theme, StoreItem item) {
		if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1) {
			PurchaseWithStar(theme, () => PurchaseSuccess(theme, item), () => PurchaseFailed(theme, item));
		} else {
			GameServices.GetStore().PurchaseItem(item.Type, () => PurchaseSuccess(theme, item), () => PurchaseFailed(theme, item));
		}
	}

	/// <summary>
	/// Maps each theme to one of five cost tiers read from config; themes not listed return 0.
	/// </summary>
	public static int GetStarPrice(Theme itemType) {
		switch (itemType) {
			case Theme.CHRISTMAS: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.HALLOWEEN: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.LOVE: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.AUTUMN: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.BLACK: return GameServices.GetGameConfig().GetInt("StarTier4Cost");
			case Theme.GARRAGE: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.ICE: return GameServices.GetGameConfig().GetInt("StarTier1Cost");
			case Theme.PURPLE: return GameServices.GetGameConfig().GetInt("StarTier4Cost");
			case Theme.SOFT: return GameServices.GetGameConfig().GetInt("StarTier1Cost");
			case Theme.SUMMER: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.WINTER: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.BABY: return GameServices.GetGameConfig().GetInt("StarTier1Cost");
			case Theme.BEESHONEY: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.CANDY: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.COFFEE: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.DESERT: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.DRAGONS: return GameServices.GetGameConfig().GetInt("StarTier5Cost");
			case Theme.FIREPLACE: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.FLOWERGARDENS: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.FOOTBALL: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.FOREST: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.ICECREAM: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.KIDS: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.MOVIES: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.MUSICNOTES: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.NEON: return GameServices.GetGameConfig().GetInt("StarTier5Cost");
			case Theme.OFFICE: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.PINK: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.RACING: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.RETRO: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.SCHOOLBOARD: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.SPACE: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.TIMECLOCK: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.UNDERWATER: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
			case Theme.WESTERN: return GameServices.GetGameConfig().GetInt("StarTier2Cost");
			case Theme.WOOD: return GameServices.GetGameConfig().GetInt("StarTier3Cost");
		}

		return 0;
	}

	void PurchaseWithStar(Theme itemType, Action success, Action failure) {
		var starCount = GameServices.GetStarService().GetStarCount();
		// The theme is unlocked before the stars are removed. Example: 10 stars and a price of 8
		// unlocks it and removes 8; 5 stars shows the popup and calls failure.
		if (starCount >= GetStarPrice(itemType)) {
			GameServices.GetThemeService().SetThemeAvailable(itemType, true);
			GameServices.GetStarService().RemoveStar(GetStarPrice(itemType));
			success();
		} else {
			ShowNotEnoughPopup();
			failure();
		}
	}

	/// <summary>
	/// Calling UseItem with recursive set switches to the newly owned theme and hides the browser;
	/// the spend event reports the star price even in real-money mode, since GetStarPrice does not
	/// check the mode.
	/// </summary>
	void PurchaseSuccess(Theme theme, StoreItem item) {
		UseItem(theme, true);
		UIManager.Instance.SendSkinAnalytics("buy", theme.ToString());
		UIManager.Instance.SendEconomyAnalytics("economy_spend", theme.ToString(), GetStarPrice(theme));
		return;
	}

	void ShowNotEnoughPopup() {
		NotEnoughStarsContainer.gameObject.SetActive(true);
		// The dark background fades to 0.58 alpha and the popup to full opacity over 0.3 seconds.
		LeanTween.alpha(NotEnoughStarsBGDark.rectTransform, 0.58f, 0.3f);
		LeanTween.alpha(NotEnoughStarsPopupBG.rectTransform, 1f, 0.3f);
		LeanTween.textAlpha(NotEnoughStarsPopupText.rectTransform, 1f, 0.3f);
	}

	void HideNotEnoughPopup() {
		LeanTween.alpha(NotEnoughStarsBGDark.rectTransform, 0, 0.3f);
		LeanTween.alpha(NotEnoughStarsPopupBG.rectTransform, 0, 0.3f);
		// The container is deactivated only when the text fade completes, so it keeps receiving
		// clicks during the fade.
		LeanTween.textAlpha(NotEnoughStarsPopupText.rectTransform, 0, 0.3f).setOnComplete(() => {
			NotEnoughStarsContainer.gameObject.SetActive(false);
		});
	}

	void PurchaseFailed(Theme theme, StoreItem item) {
		return;
	}

	/// <summary>
	/// isShown is cleared at once, while deactivating the container waits 0.4 seconds so the
	/// slide-out can play.
	/// </summary>
	public void Hide() {
		UIManager.Instance.OnButtonClick();
		Hide(UIManager.Instance.ThemeBrowserContainer, true, 0, -1);
		LeanTween.delayedCall(0.4f, () => { UIManager.Instance.ThemeBrowserContainer.SetActive(false); });
		isShown = false;
		UIManager.Instance.OnThemeStoreClosed();
	}
}
