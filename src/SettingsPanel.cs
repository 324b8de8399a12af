/*
 * Drives the settings popup. Awake publishes the panel through Instance. Start loads the saved
 * sound-effects flag into SND_ENABLED and the muted icon, wires each button to its handler, and
 * hides the button container and menu. The sound toggle reads the current state from the muted
 * icon, flips it, saves 1 or 0 and reports sound_on or sound_off. Each social button starts a
 * coroutine that opens an app link one frame later and raises a flag, so Update can open the web
 * fallback unless OnApplicationPause clears the flag first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services;

public class SettingsPanel : MonoBehaviour
{
    /// <summary>
    /// Static so other code can read the sound state without a panel reference; it is kept in step
    /// with the saved SFX setting and the muted icon.
    /// </summary>
    public static bool SND_ENABLED = true;

    [Header("Setting Buttons")]
    public Button btn_SFX;
    public Button btn_Feedback;
    public Button btn_Credits;
    public Button btn_Facebook;
    public Button btn_Twitter;
    public Button btn_Leaderboard;
    public Button btn_RestorePurchases;
    public Button btn_PrivacySettings;

    [Header("Status images")]
    public Image SFX_disabledIcon;

    public Image[] Images;
    public Image SettingsDisabledIcon;

    [Header("GameObjects")]
    public GameObject SettingsButtonContainer;
    public GameObject ButtonMenu;

    public static SettingsPanel Instance;
    private static CreditsPanel creditsPanel;

    public Image Background;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        bool snd = GameServices.GetSettings().GetSettingBool(SettingsType.SFX);
        // setSFXIcon takes "muted", so it gets the negation: a saved true hides the icon.
        setSFXIcon(!snd);
        SND_ENABLED = snd;


        btn_SFX.onClick.AddListener(onSFXClick);
        btn_Feedback.onClick.AddListener(onFeedbackClick);
        btn_Credits.onClick.AddListener(onCreditsClick);
        btn_Facebook.onClick.AddListener(onFacebookClick);
        btn_Twitter.onClick.AddListener(onTwitterClick);
        btn_Leaderboard.onClick.AddListener(onLeaderboardClick);
        btn_PrivacySettings.onClick.AddListener(onPrivacySettingsClick);

        SettingsButtonContainer.SetActive(false);
        ButtonMenu.SetActive(false);
    }

    public void hideRestorePurchaseButton()
    {
        btn_RestorePurchases.gameObject.SetActive(false);
    }


    private void onSFXClick()
    {
        // A visible muted icon means sound is currently off, so this click turns sound on and
        // saves 1; otherwise it turns sound off and saves 0.
        if (SFX_disabledIcon.gameObject.activeSelf)
        {
            setSFXIcon(false);
            SND_ENABLED = true;
            GameServices.GetSettings().SetSetting(SettingsType.SFX, 1);
        }
        else
        {
            setSFXIcon(true);
            SND_ENABLED = false;
            GameServices.GetSettings().SetSetting(SettingsType.SFX, 0);
        }

        UIManager.Instance.SendUIAnalytics(SND_ENABLED ? "sound_on" : "sound_off");

        UIManager.Instance.OnButtonClick();
    }

    private void onFeedbackClick()
    {
        UIManager.Instance.OnButtonClick();
        string subject = System.Uri.EscapeDataString(GameServices.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_SUBJECT, null));
        // The body is built already URL-encoded: "%20" is an encoded space and EscapeURL encodes
        // the two newlines, so the player's ID sits on its own line above the localized text. The
        // subject and the localized text are percent-encoded too, so their spaces, '&' and '#'
        // reach the mail app as written.
        string body = "UserID:%20" + GameServices.GetUserService().GetUserID() + WWW.EscapeURL("\n\n") + System.Uri.EscapeDataString(GameServices.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_BODY, null));

        Application.OpenURL("mailto:" + GameServices.GetLocalization().GetString(Dict.SETTINGS_SUPPORT_MAIL_ADRESS, null) + "?subject=" + subject + "&body=" + body);
    }

    private void onCreditsClick()
    {
        UIManager.Instance.OnButtonClick();
        UIManager.Instance.creditsPanel.show();
    }

    private void onFacebookClick()
    {
        UIManager.Instance.OnButtonClick();
        StartCoroutine(OpenPage("FB"));
        UIManager.Instance.SendUIAnalytics("facebook");
    }

    private void onTwitterClick()
    {
        UIManager.Instance.OnButtonClick();
        StartCoroutine(OpenPage("TWITTER"));
        UIManager.Instance.SendUIAnalytics("twitter");
    }

    private void onLeaderboardClick()
    {
        UIManager.Instance.ShowLeaderboard();
        UIManager.Instance.SendUIAnalytics("leaderboard");
    }

    void onPrivacySettingsClick()
    {
        GameServices.GetAnalytics().TrackEvent("ui", new Dictionary<string, string>()
            { { "type", "privacy_settings" } });
        GameServices.GetGdprClientService().ShowPrivacyPolicySettings();
    }

    bool openTwitterWeb = false;
    bool openFBWeb = false;
    bool leftApp = false;

    /// <summary>
    /// Waits one frame, opens the app link, then sets the matching flag so a later Update opens the
    /// web page.
    /// </summary>
    private IEnumerator OpenPage(string link)
    {
        yield return 0;
        if (link == "FB")
        {
            Application.OpenURL(GameServices.GetLocalization().GetString(Dict.SETTINGS_FB_ANDROID_LINK, null));
            openFBWeb = true;
        }
        else
        {
            Application.OpenURL(GameServices.GetLocalization().GetString(Dict.SETTINGS_TWITTER_ANDROID_APP_LINK, null));
            openTwitterWeb = true;
        }
    }

    /// <summary>
    /// Each flag is cleared before its link opens, so each click opens the fallback at most once.
    /// </summary>
    void Update()
    {
        if (openFBWeb)
        {
            openFBWeb = false;
            Application.OpenURL(GameServices.GetLocalization().GetString(Dict.SETTINGS_FB_FALLBACK_LINK, null));
        }
        if (openTwitterWeb)
        {
            openTwitterWeb = false;
            Application.OpenURL(GameServices.GetLocalization().GetString(Dict.SETTINGS_TWITTER_FALLBACK_LINK, null));
        }
    }

    /// <summary>
    /// If the app link moves the player out of the game, the pause clears both flags and no web
    /// page opens as well. This holds only when the pause arrives before the next Update.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        openTwitterWeb = false;
        openFBWeb = false;
    }

    /// <summary>
    /// Rebuilds the icon from SND_ENABLED after the static has been changed elsewhere.
    /// </summary>
    public void updateSFXButton()
    {
        if (SND_ENABLED)
        {
            setSFXIcon(false);
        }
        else
        {
            setSFXIcon(true);
        }
    }

    /// <summary>
    /// True shows the muted icon, which means sound is off.
    /// </summary>
    public void setSFXIcon(bool value)
    {
        SFX_disabledIcon.gameObject.SetActive(value);
    }
}
