using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class PromoManager: PopupRoot
{
	private const bool TEST = false;

	private const string DB_KEY_VERSION = "PromoVersion";
	private const string DB_KEY_CURRENT_VERSION = "PromoCurrentVersion";
	private const string DB_KEY_LAST_WELCOME_MESSAGE = "PromoLastWelcomeMessage";
	private const string DB_KEY_CURRENT_DECORATION = "PromoCurrentDecoration";
	private const string DB_KEY_IOS_URL = "PromoIOSURL";
	private const string DB_KEY_ANDROID_URL = "PromoAndroidURL";
	private const string DB_KEY_ICON_URL = "PromoIconURL";
	private const string DB_KEY_PICTURE_URL = "PromoPictureURL";

	public static PromoManager Instance;

	public static int Version
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetInt(DB_KEY_VERSION, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetInt(DB_KEY_VERSION); }
	}

	public static int CurrentVersion
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetInt(DB_KEY_CURRENT_VERSION, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetInt(DB_KEY_CURRENT_VERSION); }
	}

	public static int CurrentDecoration
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetInt(DB_KEY_CURRENT_DECORATION, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetInt(DB_KEY_CURRENT_DECORATION); }
	}

	public static string LastWelcomeMessage
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetString(DB_KEY_LAST_WELCOME_MESSAGE, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetString(DB_KEY_LAST_WELCOME_MESSAGE, string.Empty); }
	}

	public static string IOSURL
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetString(DB_KEY_IOS_URL, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetString(DB_KEY_IOS_URL, "http://promo.example/"); }
	}

	public static string AndroidURL
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetString(DB_KEY_ANDROID_URL, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetString(DB_KEY_ANDROID_URL, "http://promo.example/"); }
	}

	public static string IconURL
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetString(DB_KEY_ICON_URL, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetString(DB_KEY_ICON_URL, "http://promo.example/img/gameplay_1.png"); }
	}

	public static string PictureURL
	{
		set { BrataRen.Framework.Services.GameServices.GetDB().SetString(DB_KEY_PICTURE_URL, value); }
		get { return BrataRen.Framework.Services.GameServices.GetDB().GetString(DB_KEY_PICTURE_URL, "http://promo.example/img/gameplay_1.png"); }
	}

	public GameObject ImageContainer;
	public Button MainMenuPromoButton;
	public Image BigPicture;
	public Button CloseButton;
	public Button URLButton;

	private bool loaded = false;
	private bool iconsReady = false;
	private bool pictureReady = false;

	public bool isShown = false;
	private bool isButtonAvailable = false;

	private void Awake()
	{
		Instance = this;
	}
  
	public void ShowMainMenuPromoButton(bool show)
    {
		if (show && Version > CurrentVersion)
        {
			MainMenuPromoButton.transform.parent.gameObject.SetActive(true);
			LeanTween.moveLocalY(MainMenuPromoButton.gameObject, 0f, 0.6f).setEase(LeanTweenType.easeInBack);
		} else
        {
			LeanTween.moveLocalY(MainMenuPromoButton.gameObject, -500f, 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
			{
				MainMenuPromoButton.transform.parent.gameObject.SetActive(false);
			});
        }
    }

	private void Start()
	{
		Container.gameObject.SetActive(false);

		MainMenuPromoButton.transform.parent.gameObject.SetActive(false);

		MainMenuPromoButton.onClick.AddListener(onPlayClick);
		CloseButton.onClick.AddListener(onCancelClick);
		URLButton.onClick.AddListener(onURLClick);

		ImageContainer.transform.localPosition = new Vector2(0, (-UIManager.screenHeight * 2));

		if (Version > CurrentVersion) {
			loadImage();
		}
		else {
			loadSavedTextures();
		}
	}

	public void onCancelClick()
	{
		Hide(ImageContainer);

		isShown = false;
	}

	private void Show()
	{
		CurrentVersion = Version;
		Show(ImageContainer);

		isShown = true;
	}

	IEnumerator loadPromoIcon(String url){
		WWW www = new WWW(url);
		yield return www;
		// A failed download is neither shown nor saved; the next start tries again.
		if (!string.IsNullOrEmpty(www.error)) yield break;

		setButtonIconSize(www.texture.width, www.texture.height);
		MainMenuPromoButton.GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));

		iconsReady = true;

		SaveTexture("promoIcon", www.texture);

		activateButtons();
	}

	IEnumerator loadPromoImage(String url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) yield break;

		setBigPictureSize(www.texture.width, www.texture.height);
		BigPicture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));

		pictureReady = true;

		SaveTexture("promoPicture", www.texture);

		activateButtons();
	}

	private void activateButtons() {
		if (Version == 0) {
			MainMenuPromoButton.transform.parent.gameObject.SetActive(false);
			return;
		}

		if (iconsReady && pictureReady)
		{
			string link = string.Empty;
			#if UNITY_IPHONE
		link = IOSURL;
#else
			link = AndroidURL;
#endif
			string image = PictureURL;

			if (link != null && link != string.Empty && image != null && image != string.Empty)
            {
				MainMenuPromoButton.transform.parent.gameObject.SetActive(true);
            }
		}
	}

	public void loadImage(){
		if(Version > CurrentVersion){
			load ();
		}else{
			if(loaded)
				return; 
			load ();
		}	
	}

	private void load(){
		String icon = IconURL;
		if (icon != null && icon != string.Empty)
		{
			StartCoroutine(loadPromoIcon(icon));
			loaded = true;
		}
		String img = PictureURL;
		if (img != null && img != string.Empty)
		{
			StartCoroutine(loadPromoImage(img));
			loaded = true;
		}
	}

	private void onPlayClick()
	{
		Show ();
	}

	private void onURLClick()
	{
		#if UNITY_IPHONE
		Application.OpenURL(IOSURL);
		#else
		Application.OpenURL(AndroidURL);
		#endif
	}

	private void SaveTexture(string name, Texture2D tex) {
		byte [] pngtex = tex.EncodeToPNG();
		String tex64 = Convert.ToBase64String(pngtex);

		PlayerPrefs.SetString(name, tex64);
		PlayerPrefs.SetInt (name + "_w", tex.width);
		PlayerPrefs.SetInt (name + "_h", tex.height);
		PlayerPrefs.Save ();
	}

	private Texture2D RetriveTexture(string name) {
		String tex64 = PlayerPrefs.GetString(name);
		int width = PlayerPrefs.GetInt (name + "_w");
		int height = PlayerPrefs.GetInt (name + "_h");
		byte[] pngtex = Convert.FromBase64String(tex64);

		Texture2D texture = new Texture2D(width, height);
		texture.LoadImage(pngtex);

		return texture;
	}

	private void loadSavedTextures() {
		if(PlayerPrefs.GetInt ("promoIcon_w") > 0 && PlayerPrefs.GetInt("promoPicture_w") > 0){
			Texture2D icon = RetriveTexture ("promoIcon");
			Texture2D picture = RetriveTexture ("promoPicture");

			setButtonIconSize(icon.width, icon.height);
			MainMenuPromoButton.GetComponent<Image>().sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f));

			setBigPictureSize(picture.width, picture.height);
			BigPicture.sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));

			loaded = true;
			iconsReady = true;
			pictureReady = true;

			activateButtons();
		}
	}

	private void setButtonIconSize(int width, int height)
	{
		MainMenuPromoButton.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
	}

	private void setBigPictureSize(int width, int height)
	{
		BigPicture.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
	}
}
