/*
 * Runs a GDPR data-policy flow in a Unity app. On Start it reads the stored terms-of-service,
 * consent and locale values, loads a dialog prefab and queues a notice and/or consent dialog. When
 * that queue finishes, completeProcess syncs the answers to a server through the REST adapter and
 * dispatches a boot-complete event. All state lives in the persistence service under fixed keys,
 * so a later launch resumes from what earlier ones stored, and the synced flags stay false until a
 * server call succeeds. The dialog controller raises an event for each user action, and the
 * handlers here check connectivity, call the adapter, open follow-up dialogs (mostly on a later
 * frame through a zero-delay coroutine) and track analytics. A pause notifier rebuilds the queue
 * when the locale changes while the app is in the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Client;
using BrataRen.Framework.Services.Client.REST;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Context;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// Awake must run before Start, because Start and every handler log through the logger and call
    /// the adapter that Awake creates.
    /// </summary>
    public class GDPRClientService : AbstractService, IGDPRClientService
    {
        /// <summary>
        /// The parameterless constructor leaves onDeleteDataFromDevice null, so a successful server
        /// deletion then skips the device-side callback.
        /// </summary>
        private GDPRClientService() : base(null) {}

        /// <summary>
        /// The callback is stored and invoked only after the server confirms deletion of personal
        /// data, before the quit is scheduled.
        /// </summary>
        public GDPRClientService(GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDevice) : base(null)
        {
            onDeleteDataFromDevice = i_onDeleteDataFromDevice;
        }

        /// <summary>
        /// The injected dependency fields are never assigned in this class. Start stops early if
        /// persistence or user service is null, and analytics is checked on every send.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistenceService;

        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

        [ServiceDependency(typeof(IAnalyticsService))]
        private readonly IAnalyticsService analyticsService;

        /// <summary>
        /// Created in Awake. Every server call (ToS, consent and personal data) goes through it
        /// with a success and a failure callback.
        /// </summary>
        private IGDPRClientAPIAdapter adapter;
        /// <summary>
        /// Chosen once in Start from the screen size. It picks the canvas reference resolution and
        /// is passed to buildDialogQueue.
        /// </summary>
        private ScreenOrientation screenOrientation;
        private Coroutine timeoutListener;
        private float rollbackTimeScale;
        /// <summary>
        /// Null until createDialog succeeds. After that it is set from the instantiated prefab and
        /// used by all dialog handlers.
        /// </summary>
        private GDPRDialogController dialogController;
        private GDPRClientServiceConsts.DeleteDataFromDevice onDeleteDataFromDevice;

        private const string APPLICATION_PAUSE_NOTIFIER_NAME = "ApplicationPauseNotifier";
        /// <summary>
        /// Cached notifier component. It is cleared on scene change so that a notifier in the new
        /// scene is found or created.
        /// </summary>
        private ApplicationPauseNotifier applicationPauseNotifier;

        /// <summary>
        /// Null or empty means no locale was persisted yet, and buildDialogQueue uses that to
        /// decide whether the notice is shown.
        /// </summary>
        private string originalLocale;
        /// <summary>
        /// Read from AppSettings at Start and replaced on resume when the locale differs.
        /// </summary>
        private string currentLocale;

        public void Awake()
        {
            // Start and every handler write to this logger, so it has to exist before Start runs.
            logger = GGLogger.GetLogWriter(typeof(GDPRClientService), false);

            // Every REST request in this class is sent through this adapter instance.
            adapter = new BrataRenGDPRClientAPIAdapter();
        }

        public void Start()
        {
            if (persistenceService == null)
            {
                logger.Critical("Service dependency did not work");
                return;
            }

            if (userService == null)
            {
                logger.Critical("Service dependency did not work");
                return;
            }

            // Width greater than height counts as landscape, so 1920x1080 gives LandscapeLeft. A
            // square or tall screen gives Portrait.
            screenOrientation = (Screen.width > Screen.height) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

            // Stored answers are read before any dialog runs, so the queue reflects what earlier
            // sessions saved.
            var localTermsOfServiceStatus = getTermsOfServiceStatus();
            var localConsentStatus = GetConsentStatus();
            // Only the field is filled here. The new original locale is persisted after the queue
            // is built, so buildDialogQueue still sees an empty original locale on a first launch.
            originalLocale = getOriginalLocale();
            currentLocale = AppSettings.CurrentLocale;
            // Dialog texts follow the device language, while the EEA checks use
            // AppSettings.CurrentLocale.
            Translator.SwitchTranslationViaSystemLanguage(Application.systemLanguage);

            //Setting up values from context objects
            setConfigValuesFromContext();

            //If dialog instantation is not succeed or building queue is failed, complete process directly.
            if (!createDialog() || !buildDialogQueue(localTermsOfServiceStatus, localConsentStatus, screenOrientation))
            {
                // With no dialog, or with nothing to show, the sync and boot-complete steps run at
                // once instead of waiting for OnQueueCompleted.
                completeProcess();
            }
            else
            {
                // Opens the first queued dialog. completeProcess then runs later through
                // OnQueueCompleted.
                dialogController.Dequeue();
            }

            // An empty stored original locale, or one that differs from the current locale, is
            // replaced. For example, stored "de" with current "fr" stores "fr".
            if (String.IsNullOrEmpty(originalLocale) || originalLocale != currentLocale)
            {
                setOriginalLocale(currentLocale);
            }

            // The last locale is sent with consent sync requests, so it is refreshed on every
            // Start that gets this far.
            setLastLocale(currentLocale);
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Returns true only when the privacy settings dialog was shown. When offline it shows a
        /// connection-error dialog (if a dialog can be loaded) and returns false.
        /// </summary>
        public bool ShowPrivacyPolicySettings()
        {
            // Creates the dialog on demand when Start did not. That also subscribes all handlers.
            var dialogLoaded = dialogController != null || createDialog();
            var dialogShown = false;

            if (!isInternetReachable())
            {
                if (dialogLoaded)
                {
                    // Offline, only the Error dialog with CONNECTION_ERROR is shown; privacy
                    // settings are not opened.
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object>()
                    {
                        { DialogOptions.CONNECTION_ERROR, true }
                    });
                }
                else
                {
                    logger.Critical("Internet is not reachable and DialogController is not instantiating.");
                }
            }
            else if (dialogLoaded)
            {
                var currentConsentStatus = GetConsentStatus();
                // If consent was never shown and is still NO_RESPONSE, this is false and
                // SKIP_CONSENT becomes true. The context skip flag forces the same result.
                var hasStatusChanged = (getConsentShowedOnce() || currentConsentStatus != ConsentStatus.NO_RESPONSE) && !IsConsentDialogSkippingNeeded();
                dialogController.ShowDialog(GDPRDialogController.DialogType.PrivacySettings, new Dictionary<DialogOptions, object>()
                {
                    { DialogOptions.SKIP_CONSENT, !hasStatusChanged },
                    { DialogOptions.CONSENT_STATUS, currentConsentStatus }
                });
                dialogShown = true;
            }

            return dialogShown;
        }

        public void OverrideRollbackTimeScaleValue(float i_rollbackValue)
        {
            rollbackTimeScale = i_rollbackValue;
        }

        public ConsentStatus GetConsentStatus()
        {
            // Consent is stored as an int under data_policy_consent_status, and a missing value
            // reads as NO_RESPONSE.
            return (ConsentStatus)persistenceService.GetInt("data_policy_consent_status", (int)ConsentStatus.NO_RESPONSE);
        }

        public bool IsEEAUser()
        {
            // Uses the locale captured at Start or updated on resume, not a fresh read from
            // AppSettings.
            return Util.IsEEAUser(currentLocale);
        }

        public bool IsConsentDialogSkippingNeeded()
        {
            const string CATEGORY = "GDPRClientService";
            const string SKIP_CONSENT_APPROVAL_KEY = "GDPRSkipConsentApproval";
            // Reads the GDPRSkipConsentApproval flag from the shared Context. Null gives false,
            // and any stored value must be a boxed bool for the cast.
            var objSkipRequestConsent = Context.Context.GetInstance().GetData(CATEGORY, SKIP_CONSENT_APPROVAL_KEY);
            return (objSkipRequestConsent != null && (bool)objSkipRequestConsent);
        }

        private ApplicationPauseNotifier getApplicationPauseNotifier()
        {
            if (applicationPauseNotifier == null)
            {
                // Reuses a GameObject named ApplicationPauseNotifier if one exists and creates it
                // otherwise; the component is found or added the same way.
                var gameObject = GameObject.Find(APPLICATION_PAUSE_NOTIFIER_NAME) ?? new GameObject(APPLICATION_PAUSE_NOTIFIER_NAME);
                applicationPauseNotifier = gameObject.GetComponent<ApplicationPauseNotifier>()
                    ?? gameObject.AddComponent<ApplicationPauseNotifier>();
            }

            return applicationPauseNotifier;
        }

        private void subscribeApplicationPauseNotifier()
        {
            // On each active-scene change the cache is dropped and the handler is attached to the
            // notifier found or created in the new scene.
            SceneManager.activeSceneChanged += (current, next) =>
            {
                applicationPauseNotifier = null;
                getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
            };

            getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
        }

        private void setConfigValuesFromContext()
        {
            Context.Context context = Context.Context.GetInstance();

            // A missing RollbackTimeScaleValue falls back to 1f. A present value must be a boxed
            // float for the cast.
            if (!context.ContainsData("GDPRClientService", "RollbackTimeScaleValue"))
            {
                logger.Warning("Context has not been initialised with rollback time scale value. It will be set to 1f.");
                rollbackTimeScale = 1f;
            }
            else
            {
                rollbackTimeScale = (float)context.GetData("GDPRClientService", "RollbackTimeScaleValue");
            }
        }

        private bool createDialog()
        {
            //Prepare Loading
            string prefabName = "GDPRCanvas";

            Object originalObject = null;

            // Looks for the GDPRAssets/GDPRCanvas_Spec prefab first and only then for the plain
            // GDPRCanvas resource.
            originalObject = Resources.Load("GDPRAssets/" + prefabName + "_Spec");
            if (originalObject == null)
            {
                originalObject = Resources.Load(prefabName);
            }

            if (originalObject == null)
            {
                // A missing prefab is only logged at debug level. The false result makes Start run
                // completeProcess straight away.
                logger.Debug("No Resources found as " + prefabName);
                return false;
            }

            // The "as GameObject" cast yields null when the loaded asset is not a GameObject, and
            // that is reported like a failed instantiation.
            var dialogGO = Object.Instantiate(originalObject) as GameObject;
            if (dialogGO == null)
            {
                logger.Debug("Cannot instantiate " + prefabName + " object.");
                return false;
            }

            var canvasScaler = dialogGO.GetComponentInChildren<CanvasScaler>();
            // The reference resolution matches the orientation from Start: 1920x1080 for landscape
            // and 1080x1920 for portrait.
            canvasScaler.referenceResolution =
                (screenOrientation == ScreenOrientation.LandscapeLeft)
                ? new Vector2(1920f, 1080f)
                : new Vector2(1080f, 1920f);

            dialogController = dialogGO.GetComponent<GDPRDialogController>();

            // UI input needs an EventSystem. If no object named EventSystem is in the scene, one
            // is loaded from Resources, and a failure is only logged.
            if (GameObject.Find("EventSystem") == null)
            {
                bool eventSystemInstantiationSucceed = false;
                Object eventSystemPrefabObject = Resources.Load("EventSystem");
                if (eventSystemPrefabObject != null)
                {
                    eventSystemInstantiationSucceed = Object.Instantiate(eventSystemPrefabObject) != null;
                }

                if (!eventSystemInstantiationSucceed)
                {
                    logger.Critical("EventSystem is not exists in scene & we can't load our prefabbed EventSystem. UI won't be interactive.");
                }
            }

            // Subscribing here means every successful createDialog wires all controller events,
            // including OnQueueCompleted to completeProcess.
            subsribeToDialogEvents();

            return true;
        }

        /// <summary>
        /// Returns true when at least one dialog was queued, and the caller must then call Dequeue.
        /// The orientation parameter shadows the field of the same name.
        /// </summary>
        private bool buildDialogQueue(bool localTermsOfServiceStatus, ConsentStatus localConsentStatus, ScreenOrientation screenOrientation)
        {
            // Three cases: ToS accepted with no original locale queues the notice with its flag
            // true and resets the ToS synced flag. ToS not accepted queues the notice with the
            // flag false. ToS accepted with an original locale such as "en" queues no notice.
            var showTermsOfService = localTermsOfServiceStatus && String.IsNullOrEmpty(originalLocale);
            var showDealWithOldUser = !localTermsOfServiceStatus || String.IsNullOrEmpty(originalLocale);
            var showConsent = false;

            if (Util.IsEEAUser(currentLocale))
            {
                var isFirstTimeConsentAnswer = localConsentStatus == ConsentStatus.NO_RESPONSE;
                var hasBeenShown = getConsentShowedOnce();
                var isNetworkListChanged = isAdNetworksChanged();
                // For EEA users, consent is shown when it was never answered and never shown, or
                // when the ad network list differs from the last one read, even if it was already
                // answered.
                showConsent = (isFirstTimeConsentAnswer && !hasBeenShown) || isNetworkListChanged;

                logger.Debug("Consent Visibility Status Detection for EEA User: " + showConsent +
                    " (First Time = " + isFirstTimeConsentAnswer +
                    ", Showed Once = " + hasBeenShown +
                    "), Is Ad Network List Changed : " + isNetworkListChanged);
            }

            // The context skip flag overrides every other reason. For non-EEA users showConsent is
            // already false at this point.
            showConsent = showConsent && !IsConsentDialogSkippingNeeded();

            if (showDealWithOldUser || showConsent)
            {
                // BuildQueue is called only when at least one dialog will be added.
                var queue = dialogController.BuildQueue();

                if (showDealWithOldUser)
                {
                    queue.Add(GDPRDialogController.DialogType.Notice, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO, showTermsOfService }
                    });

                    //Set seen TOS flag to affect in initial start of application and viewability of previous TOS Seen Notice.
                    if (showTermsOfService)
                    {
                        // Clearing the synced flag makes the next online completeProcess send
                        // AcceptToS again.
                        setTermsOfServiceStatusSynced(false);
                    }
                }

                if (showConsent)
                {
                    queue.Add(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object> {
                        { DialogOptions.SHOW_WITH_ALLOW_DENY, true }
                    });
                }

                // A queue was built, so the caller must dequeue it for completeProcess to be
                // reached through OnQueueCompleted.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs either directly from Start or once the dialog queue finishes. It first detaches
        /// itself, so later queue completions (for example after a rebuild on resume) do not run it
        /// again.
        /// </summary>
        private void completeProcess()
        {
            // Also reached when the dialog prefab could not be loaded (no controller then).
            if (dialogController != null)
                dialogController.OnQueueCompleted -= completeProcess;

            // When offline nothing is sent and the synced flags stay false, so a later
            // completeProcess retries.
            if (isInternetReachable())
            {
                // Consent sync runs only after a successful ToS sync, or at once if ToS is already
                // synced. A failed ToS sync therefore also leaves consent unsynced.
                if (!isTermsOfServiceStatusSynced())
                {
                    // Every request in this class carries the same app, platform, fixed SDK
                    // version, user ID and system-language fields; the delete and ShowMyData
                    // variants add their own fields.
                    var acceptToSRequest = new AcceptToSRESTRequest
                    {
                        AppID = GGApp.AppID,
                        AppVersion = GGApp.AppVersion,
                        Header = null,
                        Platform = GGApp.PlatformStr,
                        SDKVersion = "0.4.0",
                        UserID = userService.GetUserID(),
                        Language = Application.systemLanguage.ToString()
                    };

                    adapter.AcceptToS(acceptToSRequest,
                        (response, text) => {
                            setTermsOfServiceStatusSynced(true);
                            syncConsentStatusIfNecessary();
                        },
                        (response, text) => { logger.Warning("AcceptToSRESTRequest sync wasn't successfull."); });
                }
                else
                {
                    syncConsentStatusIfNecessary();
                }
            }

            // Until consent has been shown and answered, resume events are watched so that a
            // locale change can queue the consent dialog.
            if (getConsentShowedOnce() == false || GetConsentStatus() == ConsentStatus.NO_RESPONSE)
            {
                subscribeApplicationPauseNotifier();
            }

            //Should schedule after other events are flushed from queue.
            delayedCall(0.0f, () => { dispatchBootCompleteEvent(GetConsentStatus()); });
        }

        private void OnTermOfServiceResult(bool accepted)
        {
            // Any ToS result stores the status as true. Sending it to the server depends on the
            // ToS synced flag checked in completeProcess.
            setTermsOfServiceStatus(true);
            sendGDPRClientAnalyticsEvent("tos_notice", "accept");
        }

        private void OnConsentResult(bool allowed)
        {
            // Stores the answer and marks it unsynced, so completeProcess or a later immediate
            // sync sends it.
            var consentStatus = allowed ? ConsentStatus.ACCEPT : ConsentStatus.DENY;

            setConsentStatus(consentStatus);
            setConsentStatusSynced(false);
            // Remembering that consent was shown keeps buildDialogQueue from showing a first-time
            // consent again.
            setConsentShowedOnce(true);

            // Saving the network list and app version makes isAdNetworksChanged return false until
            // the bundled NetworkList differs.
            setLastReadAdNetworks();

            dispatchConsentChangedEvent(consentStatus);

            sendGDPRClientAnalyticsEvent("consent_notice", allowed ? "accept" : "deny");

            // Flushes all the values set above in one PersistData call.
            persistenceService.PersistData();
        }

        /// <summary>
        /// Called from the privacy settings dialog. A changed status is stored and synced at once
        /// rather than waiting for completeProcess.
        /// </summary>
        private void OnConsentResultWithImmediateSync(bool changed, ConsentStatus consentStatus)
        {
            if (changed)
            {
                setConsentStatusSynced(false);
                setConsentStatus(consentStatus);

                dispatchConsentChangedEvent(consentStatus);

                syncConsentStatusIfNecessary();

                sendGDPRClientAnalyticsEvent("change_consent_status", consentStatus == ConsentStatus.ACCEPT ? "consent_on" : "consent_off");
            }

            // The ok step is tracked on every call, whether or not the status changed.
            sendGDPRClientAnalyticsEvent("change_consent_status", "ok");
        }

        /// <summary>
        /// Dialog types without a case here, such as Error or Confirmation, send no visible event.
        /// </summary>
        private void OnDialogShow(GDPRDialogController.DialogType dialogType)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.PrivacySettings:
                    sendGDPRClientAnalyticsEvent("privacy_settings", "visible");
                    break;

                case GDPRDialogController.DialogType.Notice:
                    sendGDPRClientAnalyticsEvent("tos_notice", "visible");
                    break;

                case GDPRDialogController.DialogType.Consent:
                    sendGDPRClientAnalyticsEvent("consent_notice", "visible");
                    break;

                case GDPRDialogController.DialogType.ShowMyData:
                    sendGDPRClientAnalyticsEvent("show_my_data", "visible");
                    break;

                case GDPRDialogController.DialogType.DeleteMyData:
                    sendGDPRClientAnalyticsEvent("delete_my_data", "visible");
                    break;
            }
        }

        /// <summary>
        /// Only close actions on the Error and PrivacySettings dialogs are tracked.
        /// </summary>
        private void OnDialogHide(GDPRDialogController.DialogType dialogType, bool closeAction)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.Error:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("error", "close");
                    }
                    break;

                case GDPRDialogController.DialogType.PrivacySettings:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("privacy_settings", "close");
                    }
                    break;
            }
        }

        private void OnPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            // When offline, each link handler shows the connection error instead of opening the
            // page.
            if (ConnectionErrorOccured()) { return; }

            Application.OpenURL("http://m.publisher.example/privacy/policy");
        }

        private void OnTermsOfServiceOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured()) { return; }

            sendGDPRClientAnalyticsEvent("tos_notice", "terms_of_services");
            Application.OpenURL("http://m.publisher.example/legal/terms-of-service");
        }

        private void OnGramPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured()) { return; }

            Application.OpenURL("http://m.publisher.example/privacy/policy");
        }

        private void OnLegalAdsOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (ConnectionErrorOccured()) { return; }

            Application.OpenURL("https://www.publisher.example/legal/ads");
        }

        /// <summary>
        /// Tracks the ok step, then quits the app at once.
        /// </summary>
        private void OnDeletedDataRequest()
        {
            if (ConnectionErrorOccured()) { return; }

            sendGDPRClientAnalyticsEvent("delete_my_data", "ok");
            QuitApplication();
        }

        /// <summary>
        /// Sends the email for a personal data report. Success shows Confirmation with this email
        /// for code entry, failure shows Error, and loading is hidden in both cases.
        /// </summary>
        private void OnShowMyData(string email)
        {
            if (ConnectionErrorOccured()) { return; }

            dialogController.ShowLoading();
            var showPersonalDataRequest = new ShowPersonalDataRequestRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                UserID = userService.GetUserID(),
                Language = Application.systemLanguage.ToString(),
                Email = email
            };

            adapter.ShowPersonalDataRequest(showPersonalDataRequest,
                (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object>{
                        { DialogOptions.CONFIRMATION_EMAIL, email }
                    }); dialogController.HideLoading(); },
                (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Error); dialogController.HideLoading(); });

            // Tracked right after the request is issued, before its result arrives.
            sendGDPRClientAnalyticsEvent("show_my_data", "submit_email");
        }

        /// <summary>
        /// Sends the email and its verification code. Success shows the Success dialog and failure
        /// shows Error.
        /// </summary>
        private void OnConfirmation(string email, string code)
        {
            if (ConnectionErrorOccured()) { return; }

            dialogController.ShowLoading();
            var verifyEmailForShowPersonalData = new VerifyEmailForShowPersonalDataRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                UserID = userService.GetUserID(),
                Language = Application.systemLanguage.ToString(),
                Email = email,
                EmailVerificationCode = code
            };

            adapter.VerifyEmailForShowPersonalData(verifyEmailForShowPersonalData,
                (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Success); dialogController.HideLoading(); },
                (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Error); dialogController.HideLoading(); });

            sendGDPRClientAnalyticsEvent("show_my_data", "submit_code");
        }

        private void OnShowMyDataRequest()
        {
            if (ConnectionErrorOccured()) { return; }

            // The zero-delay coroutine opens the dialog on a later frame rather than inside the
            // current event callback.
            delayedCall(0.0f, () => { dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData); });
        }

        private void OnRequestNewCode(string email)
        {
            sendGDPRClientAnalyticsEvent("show_my_data", "request_new_code");
            delayedCall(0.0f, () => { dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData); });
        }

        /// <summary>
        /// Tracks the enter_code step, then moves on to code entry.
        /// </summary>
        private void OnRequestCode(string email)
        {
            sendGDPRClientAnalyticsEvent("show_my_data", "enter_code");
            handleRequestCodeAction(email);
        }

        /// <summary>
        /// First checks if email is null or not.
        /// If email is null, request user data from endpoint.
        /// </summary>
        /// <param name="email">The email for code request.</param>
        private void handleRequestCodeAction(string email)
        {
            // Without an email, the server's user data decides. No email gives ShowMyData with the
            // enter-email error, a verified email gives Success, and otherwise Confirmation opens
            // with the stored email.
            if (email == null)
            {
                dialogController.ShowLoading();
                var getUserDataRequest = new GetUserDataRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString()
                };

                adapter.GetUserData(getUserDataRequest,
                    (response, text) =>
                    {
                        // The success callback's response is cast to GetUserDataRESTResponse to
                        // reach the userdata dictionary.
                        GetUserDataRESTResponse userData = (GetUserDataRESTResponse)response;

                        if (userData.userdata == null || !userData.userdata.ContainsKey("email") || userData.userdata["email"] == null)
                        {
                            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, new Dictionary<DialogOptions, object>
                            {
                                { DialogOptions.SHOW_ENTER_EMAIL_ERROR, true }
                            });
                            dialogController.HideLoading();
                            return;
                        }

                        // emailIsVerified must hold a boxed bool for this cast.
                        if (userData.userdata.ContainsKey("emailIsVerified") && (bool)userData.userdata["emailIsVerified"])
                        {
                            dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
                            dialogController.HideLoading();
                            return;
                        }

                        dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object>{
                                { DialogOptions.CONFIRMATION_EMAIL, userData.userdata["email"].ToString() }
                            });
                        dialogController.HideLoading();

                    },
                    (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Error); dialogController.HideLoading(); });
            }
            else
            {
                // With an email, Confirmation opens on a later frame for that address, without any
                // server call.
                delayedCall(0.0f, () => { dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object> { { DialogOptions.CONFIRMATION_EMAIL, email } }); });
            }
        }

        /// <summary>
        /// First of two delete confirmations. A cancel does nothing, and a confirm opens
        /// DeleteMyDataConfirmation when online.
        /// </summary>
        private void OnDeleteDataRequest(bool confirmed)
        {
            if (!confirmed) { return; }
            if (ConnectionErrorOccured()) { return; }

            sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_first");
            delayedCall(0.0f, () => { dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyDataConfirmation); });
        }

        /// <summary>
        /// The second confirmation sends the delete request. Failure shows Error and hides loading.
        /// </summary>
        private void OnDeleteDataConfirmedRequest(bool confirmed)
        {
            if (!confirmed) { return; }
            if (ConnectionErrorOccured()) { return; }

            dialogController.ShowLoading();
            var deletePersonalDataRequest = new DeletePersonalDataRequestRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                UserID = userService.GetUserID(),
                Language = Application.systemLanguage.ToString()
            };

            adapter.DeletePersonalDataRequest(deletePersonalDataRequest,
                (response, text) =>
                {
                    // After server deletion the local ToS and consent values are reset to the
                    // defaults a fresh install reads.
                    setTermsOfServiceStatus(false);
                    setConsentStatus(ConsentStatus.NO_RESPONSE);

                    sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_second");

                    // The device-side callback from the constructor runs only when one was
                    // supplied.
                    if (onDeleteDataFromDevice != null)
                        onDeleteDataFromDevice();

                    // The quit waits 10 seconds of scaled time (WaitForSeconds), while DeletedData
                    // opens on the next frame.
                    delayedCall(10.0f, QuitApplication);
                    delayedCall(0.0f, () => { dialogController.ShowDialog(GDPRDialogController.DialogType.DeletedData); });
                },
                (response, text) => { dialogController.ShowDialog(GDPRDialogController.DialogType.Error); dialogController.HideLoading(); });
        }

        /// <summary>
        /// Acts only on resume (pauseStatus false) and only when the locale changed. For example,
        /// from "de" to "fr", "de" becomes the original and "fr" the current, both are stored, and
        /// the queue is rebuilt.
        /// </summary>
        private void OnApplicationPauseStatus(bool pauseStatus)
        {
            if (pauseStatus) { return; }

            var localeAfterApplicationPause = AppSettings.CurrentLocale;
            if (currentLocale != localeAfterApplicationPause)
            {
                originalLocale = currentLocale;
                currentLocale = localeAfterApplicationPause;

                setLastLocale(currentLocale);
                setOriginalLocale(originalLocale);

                // Passing true for ToS, with a non-empty previous locale as the original, leaves
                // the notice out, so only a consent dialog can be queued here.
                if (buildDialogQueue(true, GetConsentStatus(), screenOrientation))
                {
                    dialogController.Dequeue();
                }
            }
        }

        /// <summary>
        /// Each handler added here has a matching removal in unsubsribeToDialogEvents.
        /// </summary>
        private void subsribeToDialogEvents()
        {
            dialogController.OnQueueCompleted += completeProcess;
            dialogController.OnTermOfServiceResult += OnTermOfServiceResult;
            dialogController.OnConsentResult += OnConsentResult;
            dialogController.OnShowMyData += OnShowMyData;
            dialogController.OnConfirmation += OnConfirmation;
            dialogController.OnRequestCode += OnRequestCode;
            dialogController.OnRequestNewCode += OnRequestNewCode;
            dialogController.OnShowMyDataRequest += OnShowMyDataRequest;
            dialogController.OnDeleteDataRequest += OnDeleteDataRequest;
            dialogController.OnDeleteDataConfirmedRequest += OnDeleteDataConfirmedRequest;
            dialogController.OnConsentResultWithImmediateSync += OnConsentResultWithImmediateSync;
            dialogController.OnShow += OnDialogShow;
            dialogController.OnHide += OnDialogHide;
            dialogController.OnPrivacyPolicyOpenRequest += OnPrivacyPolicyOpenRequest;
            dialogController.OnTermsOfServiceOpenRequest += OnTermsOfServiceOpenRequest;
            dialogController.OnDeletedDataResult += OnDeletedDataRequest;
            dialogController.OnGramPrivacyPolicyOpenRequest += OnGramPrivacyPolicyOpenRequest;
            dialogController.OnLegalAdsOpenRequest += OnLegalAdsOpenRequest;
        }

        /// <summary>
        /// Mirrors subsribeToDialogEvents and needs a non-null dialogController.
        /// </summary>
        private void unsubsribeToDialogEvents()
        {
            dialogController.OnQueueCompleted -= completeProcess;
            dialogController.OnTermOfServiceResult -= OnTermOfServiceResult;
            dialogController.OnConsentResult -= OnConsentResult;
            dialogController.OnShowMyData -= OnShowMyData;
            dialogController.OnConfirmation -= OnConfirmation;
            dialogController.OnRequestCode -= OnRequestCode;
            dialogController.OnRequestNewCode -= OnRequestNewCode;
            dialogController.OnShowMyDataRequest -= OnShowMyDataRequest;
            dialogController.OnDeleteDataRequest -= OnDeleteDataRequest;
            dialogController.OnDeleteDataConfirmedRequest -= OnDeleteDataConfirmedRequest;
            dialogController.OnConsentResultWithImmediateSync -= OnConsentResultWithImmediateSync;
            dialogController.OnShow -= OnDialogShow;
            dialogController.OnHide -= OnDialogHide;
            dialogController.OnPrivacyPolicyOpenRequest -= OnPrivacyPolicyOpenRequest;
            dialogController.OnTermsOfServiceOpenRequest -= OnTermsOfServiceOpenRequest;
            dialogController.OnDeletedDataResult -= OnDeletedDataRequest;
            dialogController.OnGramPrivacyPolicyOpenRequest -= OnGramPrivacyPolicyOpenRequest;
            dialogController.OnLegalAdsOpenRequest -= OnLegalAdsOpenRequest;
        }

        private bool isInternetReachable()
        {
            // Any reachability other than NotReachable counts as online. Unity's value reports an
            // available network type, not a working connection.
            return !NetworkReachability.NotReachable.Equals(Application.internetReachability);
        }

        /// <summary>
        /// Does nothing once synced. Otherwise it sends ACCEPT or DENY with the last stored locale,
        /// and NO_RESPONSE sends nothing. Only success sets the synced flag, so a failure is
        /// retried on a later call.
        /// </summary>
        private void syncConsentStatusIfNecessary()
        {
            if (isConsentStatusSynced()) { return; }

            logger.Debug("[GDPR] Syncing Consent Status : " + GetConsentStatus());

            var consentStatus = GetConsentStatus();
            if (consentStatus == ConsentStatus.ACCEPT)
            {
                var acceptConsentRequest = new AcceptConsentRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    Locale = getLastLocale()
                };
                
                adapter.AcceptConsent(acceptConsentRequest,
                                     (response, text) => { logger.Debug("[GDPR] Accept Consent Sync Succeed"); setConsentStatusSynced(true); },
                                     (response, text) => { logger.Warning("AcceptConsent sync failed."); });
            }
            else if (consentStatus == ConsentStatus.DENY)
            {
                var denyConsentRequest = new DenyConsentRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    Locale = getLastLocale()
                };

                adapter.DenyConsent(denyConsentRequest,
                                               (response, text) => { logger.Debug("[GDPR] Deny Consent Sync Succeed"); setConsentStatusSynced(true); },
                                               (response, text) => { logger.Warning("DenyConsent sync failed."); });
            }
        }

        /// <summary>
        /// Returns false without reading resources when this app version was already checked, for
        /// example stored "2.1" with AppVersion "2.1".
        /// </summary>
        private bool isAdNetworksChanged()
        {
            var lastControlledAppVersionNetworkList = getLastNetworkListCheckedAppVersion();
            if (!String.IsNullOrEmpty(lastControlledAppVersionNetworkList) && GGApp.AppVersion.Equals(lastControlledAppVersionNetworkList))
            {
                return false;
            }

            var lastReadAdNetworkList = getLastReadAdNetworkList();
            // NetworkList is a bundled text resource holding the ad network list as JSON for
            // JsonUtility.
            var generatedAdNetworkList = Resources.Load<TextAsset>("NetworkList");

            if (generatedAdNetworkList == null)
            {
                logger.Debug("[GDPR] Generated network list is null");
                return false;
            }

            // A missing bundled list counts as unchanged, while an empty stored list counts as
            // changed, so first-time EEA users see consent.
            if (String.IsNullOrEmpty(lastReadAdNetworkList))
            {
                logger.Debug("[GDPR] Last read network list is empty");
                return true;
            }

            var lastReadAdNetworks = JsonUtility.FromJson<AdNetworkList>(lastReadAdNetworkList);
            var generatedNetworks = JsonUtility.FromJson<AdNetworkList>(generatedAdNetworkList.text);

            // Equality depends on AdNetworkList.Equals. When the lists are equal, the app version
            // is stored so that later launches of this version skip the comparison.
            bool isEqual = lastReadAdNetworks.Equals(generatedNetworks);
            if (isEqual)
            {
                setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
            }

            return !isEqual;
        }

        /// <summary>
        /// Saves the bundled NetworkList text and the current app version. Nothing is saved if the
        /// resource is missing.
        /// </summary>
        private void setLastReadAdNetworks()
        {
            var generatedAdNetworkList = Resources.Load<TextAsset>("NetworkList");

            if (generatedAdNetworkList == null)
            {
                logger.Debug("[GDPR] Network list is null");
                return;
            }

            logger.Debug("[GDPR] Last read ad network list saved");
            setLastReadAdNetworkList(generatedAdNetworkList.text);
            setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
        }

        private void setTimeScale(float  i_timeScale)
        {
            Time.timeScale = i_timeScale;
        }

        #region DataManipulation
        /// <summary>
        /// Each accessor wraps one persistence key. The defaults (false, NO_RESPONSE, null or
        /// empty) are what a fresh install reads.
        /// </summary>
        private void setTermsOfServiceStatus(bool i_status)
        {
            persistenceService.SetBool("data_policy_terms_of_services_status", i_status, true);
        }
        private bool getTermsOfServiceStatus()
        {
            return persistenceService.GetBool("data_policy_terms_of_services_status", false);
        }

        private void setConsentStatus(ConsentStatus i_status)
        {
            persistenceService.SetInt("data_policy_consent_status", (int)i_status, true);
        }

        private void setTermsOfServiceStatusSynced(bool i_status)
        {
            persistenceService.SetBool("terms_of_services_status_synced", i_status, true);
        }
        private bool isTermsOfServiceStatusSynced()
        {
            return persistenceService.GetBool("terms_of_services_status_synced", false);
        }

        private void setConsentStatusSynced(bool i_status)
        {
            persistenceService.SetBool("consent_status_synced", i_status, true);
        }
        private bool isConsentStatusSynced()
        {
            return persistenceService.GetBool("consent_status_synced", false);
        }

        private void setOriginalLocale(string i_locale)
        {
            persistenceService.SetString("data_policy_original_locale", i_locale, false);
        }
        /// <summary>
        /// Null when never stored, which Start and buildDialogQueue treat like an empty string.
        /// </summary>
        public string getOriginalLocale()
        {
            return persistenceService.GetString("data_policy_original_locale", null);
        }

        private void setLastLocale(string i_locale)
        {
            persistenceService.SetString("data_policy_last_locale", i_locale, false);
        }

        public string getLastLocale()
        {
            return persistenceService.GetString("data_policy_last_locale", null);
        }

        private void setConsentShowedOnce(bool i_value)
        {
            persistenceService.SetBool("data_policy_consent_showed_once", i_value, false);
        }
        public bool getConsentShowedOnce()
        {
            return persistenceService.GetBool("data_policy_consent_showed_once", false);
        }

        private void setLastReadAdNetworkList(string i_adNetworkListJson)
        {
            persistenceService.SetString("consent_last_read_ad_network_list", i_adNetworkListJson, false);
        }

        private string getLastReadAdNetworkList()
        {
            // Defaults to empty, which isAdNetworksChanged treats as a changed list.
            return persistenceService.GetString("consent_last_read_ad_network_list", String.Empty);
        }

        private void setLastNetworkListCheckedAppVersion(string i_appVersion)
        {
            persistenceService.SetString("consent_last_controlled_app_version_network_list", i_appVersion, false);
        }

        private string getLastNetworkListCheckedAppVersion()
        {
            return persistenceService.GetString("consent_last_controlled_app_version_network_list", null);
        }
        #endregion

        #region Event Wrappers
        /// <summary>
        /// Consent is sent as an int under the key spelled
        /// gdpr-boot-complete-payload-concent-status, so listeners must use that exact spelling.
        /// </summary>
        private static void dispatchBootCompleteEvent(ConsentStatus i_consentStatus)
        {
            EventDispatcher.DispatchEvent("gdpr-boot-complete", new Dictionary<string, object>() {
                { "gdpr-boot-complete-payload-concent-status", (int)i_consentStatus },
                { "sdk_version", "0.4.0" }
            });
        }

        /// <summary>
        /// Raised whenever consent is set through a dialog, with the same int payload and the same
        /// spelling as the boot event.
        /// </summary>
        private static void dispatchConsentChangedEvent(ConsentStatus i_consentStatus)
        {
            EventDispatcher.DispatchEvent("gdpr-consent-change", new Dictionary<string, object>() {
                { "gdpr-consent-change-payload-concent-status", (int)i_consentStatus },
                { "sdk_version", "0.4.0" }
            });
        }
        #endregion

        #region Coroutines
        private static IEnumerator delayedAction(float i_delay, Action i_action)
        {
            yield return new WaitForSecondsRealtime(i_delay);
            i_action();
        }
        #endregion

        /// <summary>
        /// WaitForSeconds uses scaled time, so Time.timeScale affects when the action runs. Even a
        /// zero delay yields, so the action runs on a later frame.
        /// </summary>
        private static IEnumerator delayedActionWithRegularWait(float i_delay, Action i_action)
        {
            yield return new WaitForSeconds(i_delay);
            i_action();
        }

        #region Loggers & DataCollector


        /// <summary>
        /// Each funnel event carries the type, the step and the fixed SDK version. Without
        /// analytics it only logs.
        /// </summary>
        private void sendGDPRClientAnalyticsEvent(string i_type, string i_step)
        {
            if (analyticsService == null)
            {
                logger.Critical("Service dependency did not work");
                return;
            }

            analyticsService.TrackEvent("gdpr_funnel", new Dictionary<string, string>{
                {"type", i_type},
                {"step", i_step},
                { "sdk_version", "0.4.0" }
            });
        }
        #endregion

        private void QuitApplication()
        {
            Application.Quit();
        }


        /// <summary>
        /// Runs the callback after the given seconds of scaled time, through a coroutine attached
        /// with SceneAttachment.AttachCoroutine.
        /// </summary>
        private void delayedCall(float amount, Action callback)
        {
            SceneAttachment.AttachCoroutine(delayedActionWithRegularWait(amount, callback));
        }


        /// <summary>
        /// Returns true when offline, after scheduling the error dialog for a later frame. A
        /// current Notice or Consent dialog is passed to PromoteCurrentIntoQueue before the error
        /// is shown.
        /// </summary>
        private bool ConnectionErrorOccured()
        {
            if (!isInternetReachable())
            {
                delayedCall(0.0f, () =>
                {
                    if (dialogController.CurrentDialogType == GDPRDialogController.DialogType.Notice
                        || dialogController.CurrentDialogType == GDPRDialogController.DialogType.Consent)
                    {
                        dialogController.PromoteCurrentIntoQueue();
                    }

                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object>{
                        { DialogOptions.CONNECTION_ERROR, true }
                    });
                });

                return true;
            }

            return false;
        }
    }
}
