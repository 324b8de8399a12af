/*
 * Reads remote configuration once it is available and turns it into UI and game state: a welcome
 * popup, an interstitial delay, an update prompt, a decoration choice, promo URLs and a
 * special-day theme. Start either processes the config at once, when a sync has already happened,
 * or waits for the fetch to complete or fail. ProcessConfig first gathers values into fields and
 * flags, then acts on each flag and clears it. As a result, each popup is shown at most once per
 * processing pass.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.NetConfig;
using BrataRen.Framework.Services.Theme;
using UnityEngine;

public class NetConfigManager : MonoBehaviour
{
    // NetConfig keys
    private static readonly string KEY_WELCOME_MESSAGE = "welcomeMessage";
    private static readonly string KEY_DECORATION = "decoration";
    private static readonly string KEY_SPECIAL_DAY_THEME = "specialDayTheme";

    //VERSION CONTROL
    private static readonly string KEY_ACTIVE_ANDROID_VERSION = "activeAndroidVersion";
    private static readonly string KEY_PROMO_VERSION = "promoVersion";
    private static readonly string DEBUG_MSG = "[NetConfigManager] ";

    /// <summary>
    /// A remote active version greater than this value, for example 43, sets displayUpdate; 42 or
    /// below does not.
    /// </summary>
    private const int LOCAL_VERSION = 42;

    // NetConfig tab info
    public static float INTERSTITIAL_DELAY = 0.1f;

    // Values
    private string welcomeMessage;
    private float interstitialDelay;
    private int activeVersion;
    private int decoration;

    private int promoVersion;
    private string promoIOSURL;
    private string promoAndroidURL;
    private string promoIconURL;
    private string promoPictureURL;

    // Flags
    private bool displayWelcome = false; // Para mostrar el popup de bienvenida, el mensaje no debe ser vacio.
    private bool displayUpdate = false; // Para mostrar el popup de actualización.
    private bool decorationUpdate = false; // Actualizar decoración (logo de Game Over, etc).

    private bool isAndroid;
    private bool isIOS;

    private bool hasPromo;

    /// <summary>
    /// Promo version treated as already known; promo URLs are read only for remote promo versions
    /// above it.
    /// </summary>
    private readonly int localPromoVersion;

    // The engine creates the component with no arguments: no promo is known locally.
    public NetConfigManager() : this(0) { }

    /// <summary>
    /// Lets a caller set the known promo version. With the 0 passed by the parameterless
    /// constructor, any positive remote promo version loads URLs.
    /// </summary>
    public NetConfigManager(int localPromoVersion)
    {
        this.localPromoVersion = localPromoVersion;
    }

    void Start()
    {
        // Both the completed and the failed fetch events route to the same handler, so processing
        // also runs when the network fetch fails.
        if (GameServices.GetNetConfig().LastSync != null)
        {
            ProcessConfig();
        }
        else
        {
            GameServices.GetNetConfig().AddListener(NetConfigEvent.NETWORK_FETCH_COMPLETED, OnNetConfigFetched);
            GameServices.GetNetConfig().AddListener(NetConfigEvent.NETWORK_FETCH_FAILED, OnNetConfigFetched);
        }
    }

    private void OnNetConfigFetched(NetConfigEvent myEvent, object data)
    {
        ProcessConfig();
    }

    private void ProcessConfig()
    {
        var netConfig = GameServices.GetNetConfig();
        Debug.Log(DEBUG_MSG + "ParseConfig Loaded!");

        if (netConfig.HasKey(KEY_WELCOME_MESSAGE))
        {
            welcomeMessage = netConfig.GetString(KEY_WELCOME_MESSAGE, welcomeMessage);

            // An empty or missing message leaves displayWelcome false, so no popup is shown.
            if (!string.IsNullOrEmpty(welcomeMessage))
            {
                displayWelcome = true;
            }
        }
        else
        {
            Debug.Log(DEBUG_MSG + "Could not get welcome message!");
        }

        if (netConfig.HasKey("interstitialDelay"))
        {
            // Written to the static field, so every reader sees the remote value after processing.
            INTERSTITIAL_DELAY = netConfig.GetFloat("interstitialDelay", INTERSTITIAL_DELAY);
        }
        else
        {
            Debug.Log(DEBUG_MSG + "Could not get interstitial delay!");
        }

        // Platform-dependant versioning
        isAndroid = true;

        // Only the Android version key is read, and isAndroid is set true just above, so the
        // update prompt always takes the Android branch.
        string versionKey = KEY_ACTIVE_ANDROID_VERSION;

        if (netConfig.HasKey(versionKey))
        {
            activeVersion = netConfig.GetInt(versionKey, activeVersion);
            Debug.Log(DEBUG_MSG + "NetConfig version: " + activeVersion + 
                ", local version: " + LOCAL_VERSION);

            if (activeVersion > LOCAL_VERSION)
            {
                displayUpdate = true;
            }
        }
        else
        {
            Debug.Log(DEBUG_MSG + "Could not get active version!");
        }

        if (netConfig.HasKey(KEY_DECORATION))
        {
            decoration = netConfig.GetInt(KEY_DECORATION, decoration);
            // The key's presence alone marks decoration for update; the value is reduced to 0 or 1
            // further down.
            decorationUpdate = true;
        }

        if (netConfig.HasKey(KEY_PROMO_VERSION))
        {
            promoVersion = netConfig.GetInt(KEY_PROMO_VERSION, promoVersion);
            // URLs are read only for a promo version newer than localPromoVersion; otherwise the
            // URL fields keep their earlier values.
            if (promoVersion > localPromoVersion)
            {
                promoIOSURL = netConfig.GetString("promoIOSURL", promoIOSURL);
                promoAndroidURL = netConfig.GetString("promoAndroidURL", promoAndroidURL);
                promoIconURL = netConfig.GetString("promoIconURL", promoIconURL);
                promoPictureURL = netConfig.GetString("promoPictureURL", promoPictureURL);
            }
            // hasPromo is true only for a positive promo version; 0 or below skips the promo step.
            hasPromo = netConfig.GetInt("promoVersion", promoVersion) > 0 ? true : false;
        }

        if (netConfig.HasKey(KEY_SPECIAL_DAY_THEME))
        {
            // -1 is both the fallback and the no-theme value, and it deactivates an active special
            // theme. Any other number is cast to Theme and activated.
            int themeValue = netConfig.GetInt(KEY_SPECIAL_DAY_THEME, -1);
            if (themeValue != -1)
            {
                SpecialDayThemeManager.Instance.ActivateTheme((Theme)themeValue);
            }
            else if (SpecialDayThemeManager.Instance.IsSpecialThemeActive())
            {
                SpecialDayThemeManager.Instance.DeactivateTheme();
            }
        }

        // --------------
        // Show stuff 
        // --------------

        // Mensaje de bienvenida.
        if (displayWelcome)
        {
            displayWelcome = false;

            // The popup is shown only when the message differs from the one PromoManager last
            // recorded, so an unchanged message is not shown again.
            if (!PromoManager.LastWelcomeMessage.Equals(welcomeMessage))
            {
                PromoManager.LastWelcomeMessage = welcomeMessage;
                PopupPanel.Instance.Show(welcomeMessage, "");
            }
        }

        // Display update popups
        if (displayUpdate)
        {
            displayUpdate = false;

            if (isIOS)
            {
                isIOS = false;
            }

            if (isAndroid)
            {
                isAndroid = false;
                Debug.Log("Trying popup...");
                // Shows the localized new-version text with a store link built from the localized
                // app ID.
                PopupPanel.Instance.Show(GameServices.GetLocalization().GetString(Dict.NEW_VERSION_AVAILABLE), "https://play.google.com/store/apps/details?id=" + GameServices.GetLocalization().GetString(Dict.ANDROID_APP_ID));
                Debug.Log("Popped up!");
            }
        }

        // Decoration
        if (decorationUpdate)
        {
            decorationUpdate = false;
            // Any value other than 1 becomes 0; for example, a remote 2 is stored as 0.
            decoration = decoration == 1 ? 1 : 0;
            PromoManager.CurrentDecoration = decoration;
        }

        // Show Promo -- If we have values.
        if (hasPromo)
        {
            hasPromo = false;
            PromoManager.Version = promoVersion;

            // Version 0 resets PromoManager.CurrentVersion. Otherwise URLs are copied, and the
            // image is loaded, only when the remote version exceeds CurrentVersion.
            if (promoVersion == 0)
            {
                PromoManager.CurrentVersion = 0;
            }
            else
            {
                if (PromoManager.Version > PromoManager.CurrentVersion)
                {
                    PromoManager.IOSURL = promoIOSURL;
                    PromoManager.AndroidURL = promoAndroidURL;
                    PromoManager.IconURL = promoIconURL;
                    PromoManager.PictureURL = promoPictureURL;
                }

                // The image load also needs a live PromoManager instance, while the static URLs
                // above are set either way.
                if (PromoManager.Instance && (PromoManager.Version > PromoManager.CurrentVersion))
                {
                    PromoManager.Instance.loadImage();
                }
            }
        }
    }
}
