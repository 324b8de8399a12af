/*
 * Wraps the MoPub Android plugin as an advertising service that loads and shows banners,
 * interstitials and rewarded videos by info id. It turns MoPub's static callback events into its
 * own per-event listener calls and analytics tracking. The constructor stores ad unit ids and
 * preload lists, Awake creates the queues and dictionaries and subscribes to MoPub events, and
 * Start initializes the SDK. Until the SDK-initialized callback, or a consent change after
 * initialization, marks the adapter ready, the load, show, hide, destroy and reset calls are
 * parked in a late command queue and replayed in order. Banner operations pass through a second
 * queue that stalls while a newly created banner waits for its load or failure callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.DataPolicy;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// One instance tracks at most one banner, through the single _bannerExists flag and the info
    /// id in ActiveBannerType, but any number of interstitial and rewarded info ids, each keyed in
    /// its own dictionaries.
    /// </summary>
    public class MoPubAdapter : IAdvertising, IProvider, IHasOPDependency<IAnalyticsService>, IService
    {
        /// <summary>
        /// Receives the impression, click, expire and failedToPlay tracking calls, plus the
        /// analytics provider and extra parameters passed in from outside.
        /// </summary>
        private AdUtility _adUtility;
        private LogWriter _logWriter = GGLogger.GetLogWriter("BrataRen.MoPub.Adapter");

        /// <summary>
        /// Gates ShowBanner, CanShowInterstitial and ShowInterstitial; rewarded video calls and
        /// interstitial preparing do not read it.
        /// </summary>
        private Boolean _adsEnabled = true;
        private AdUnitIDStore _adUnitIdStore;
        /// <summary>
        /// Requested banner visibility, set by ShowMoPubBanner and HideMoPubBanner, so BannerReady
        /// can hide again a banner that finished loading after a hide was queued.
        /// </summary>
        private Boolean _bannerVisible;

        /// <summary>
        /// Keyed by the store's info id as resolved by GetAdUnitInfo, never by the raw ad unit id;
        /// a missing key is read as false everywhere.
        /// </summary>
        private Dictionary<String, Boolean> _interstitialLoaded;
        private Dictionary<String, Boolean> _rewardedVideoLoaded;

        /// <summary>
        /// Set to true when a request goes out and back to false on the ready or failed callbacks,
        /// so repeated prepare calls during an in-flight request are skipped.
        /// </summary>
        private Dictionary<String, Boolean> _interstitialLoading;
        private Dictionary<String, Boolean> _rewardedVideoLoading;
        /// <summary>
        /// _bannerExists stops a second CreateBanner call until DestroyMoPubBanner runs;
        /// _bannerLock holds the banner queue from CreateBanner until BannerReady or BannerFailed.
        /// </summary>
        private Boolean _bannerExists = false;
        private Boolean _bannerLock = false;

        /// <summary>
        /// Banner operations run one after another in arrival order, each a parameterless method
        /// that reads ActiveBannerType when it runs, not when it is queued.
        /// </summary>
        private Queue<Action> _bannerCommandQueue;
        private MoPubManager manager;
        private String[] _interstitialsToPreload;
        /// <summary>
        /// True from ShowInterstitial until InterstitialDismissed; the
        /// HideBannerWhenInterstitialShown setter reads it to hide a banner while an interstitial
        /// is on screen.
        /// </summary>
        private Boolean _isInterstitialShown = false;

        private Boolean _rewardedVideosEnabled;
        private String[] _rewardedVideosToPreload;
        private Boolean _hideBannerWhenInterstitialShown;
        /// <summary>
        /// Marks that the banner was hidden because of an interstitial, so InterstitialDismissed
        /// knows to show it again.
        /// </summary>
        private Boolean _bannerHiddenForInterstitial = false;

        /// <summary>
        /// Read only by CreateMoPubBanner, so a position change affects the next banner created,
        /// not one that already exists.
        /// </summary>
        private MoPubBase.AdPosition bannerPosition = MoPubBase.AdPosition.TopCenter;
        private Boolean _waitForSDKInitializingForConsent = false;
        /// <summary>
        /// Becomes true in finishSdkInitialization and is never reset; every queued public call
        /// checks it first.
        /// </summary>
        private Boolean _sdkReady = false;
        /// <summary>
        /// Holds closures of public calls made before the SDK was ready, each capturing its
        /// original arguments.
        /// </summary>
        private Queue<Action> _lateCommandQueue;

        /// <summary>
        /// One flag per ad type, shared by all info ids: the last show call decides whether the
        /// next dismissal triggers a reload.
        /// </summary>
        private Boolean _loadRewardedVideoOnDismissed;
        private Boolean _loadInterstitialOnDismissed;

        /// <summary>
        /// Needs Awake to run before any other method, because the queues and dictionaries are
        /// created there, not here.
        /// </summary>
        public MoPubAdapter(List<AdUnitInfo> adUnitIds, String defaultBannerInfoId, Boolean usingRewardedVideo, String[] interstitialsToPreload = null, String[] rewardedVideosToPreload = null, Boolean testMode = false, List<AdUnitInfo> customTestIdList = null, Boolean hideBannerWhenInterstitialShown = false)
        {
            // A Unity-wide setting: plain Log messages from the whole application stop carrying
            // stack traces from here on.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

            _adUtility = new AdUtility();
            _adUnitIdStore = new AdUnitIDStore(adUnitIds, testMode);
            ActiveBannerType = defaultBannerInfoId;

            // Null preload arrays leave the fields null, and finishSdkInitialization checks for
            // null before looping.
            if (interstitialsToPreload != null)
            {
                _interstitialsToPreload = interstitialsToPreload;
            }

            if (rewardedVideosToPreload != null)
            {
                _rewardedVideosToPreload = rewardedVideosToPreload;
            }

            _rewardedVideosEnabled = usingRewardedVideo;

            // The custom test id list is applied only when testMode is true here; the public
            // SetCustomTestModeIdList applies one without that check.
            if (customTestIdList != null && testMode)
            {
                _adUnitIdStore.SetCustomTestModeIdList(customTestIdList);
            }

            // Goes through the property setter, but _isInterstitialShown is still false during
            // construction, so no banner hide is triggered.
            HideBannerWhenInterstitialShown = hideBannerWhenInterstitialShown;

        }

        /// <summary>
        /// Set once by EnableRewardedVideo; every rewarded prepare and show call fails through
        /// OnRewardedVideoFailed while it is false.
        /// </summary>
        public Boolean RewardedVideosInitialized { get; private set; }

        /// <summary>
        /// Info id used by every banner operation; changing it while a banner exists makes later
        /// hide, show and destroy calls address the new id's ad unit.
        /// </summary>
        public String ActiveBannerType { get; set; }

        public Boolean HideBannerWhenInterstitialShown
        {
            get
            {
                return _hideBannerWhenInterstitialShown;
            }
            set
            {
                _hideBannerWhenInterstitialShown = value;

                // Turning the option on mid-interstitial hides the banner at once; the flag is set
                // after HideBanner because HideMoPubBanner clears it when it runs immediately.
                if (value && _isInterstitialShown)
                {
                    HideBanner();
                    _bannerHiddenForInterstitial = true;
                }
            }
        }

      #region Initialization & Listeners

        public void Awake()
        {
            //Banner Actions are lazily executed in queue
            _bannerCommandQueue = new Queue<Action>();
            //Late command queue holds all calls until the SDK is ready.
            _lateCommandQueue = new Queue<Action>();

            // Instantiate dictionaries.
            _interstitialLoaded = new Dictionary<String, Boolean>();
            _rewardedVideoLoaded = new Dictionary<String, Boolean>();

            _interstitialLoading = new Dictionary<String, Boolean>();
            _rewardedVideoLoading = new Dictionary<String, Boolean>();
            // Subscribes to the MoPub events first, then fills the adapter's own listener
            // registry; ResetListeners clears only that registry, not the MoPub subscriptions.
            SubscribeToListeners();

            ResetListeners();
            _logWriter.Debug("MoPub Adapter awake!");
        }

        public void Start()
        {
            // Starts SDK initialization; readiness comes later through OnSdkInitialized, so calls
            // made before that are queued.
            LoadMoPubPlugins();
        }

        public Boolean AdsEnabled
        {
            get
            {
                return _adsEnabled;
            }
            set
            {
                _adsEnabled = value;
            }
        }

        /// <summary>
        /// Test mode lives in the ad unit store, which decides which ids GetAdUnitInfo and
        /// GetAllAdUnitIds return.
        /// </summary>
        public Boolean TestMode
        {
            get { return _adUnitIdStore.GetTestMode(); }
            set { _adUnitIdStore.SetTestMode(value); }
        }

        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            _adUnitIdStore.SetCustomTestModeIdList(testModeIdList);
        }

        public void RestoreTestModeIdList()
        {
            _adUnitIdStore.RestoreTestModeIdList();
        }

        /// <summary>
        /// Removes each handler SubscribeToListeners added, including BannerClicked from both the
        /// clicked and expanded events; queues, dictionaries and adapter listeners are left as they
        /// are.
        /// </summary>
        public void Destroy()
        {
            EventDispatcher.RemoveEventListener("gdpr-consent-change", OnConsentStatusChanged);
            MoPubManager.OnSdkInitalizedEvent -= OnSdkInitialized;

            // These AdViews forward their events to MoPubManager, so MoPub
            // handles all ad unit events in one place.
            MoPubManager.OnAdLoadedEvent -= BannerReady;
            MoPubManager.OnAdFailedEvent -= BannerFailed;
            MoPubManager.OnAdCollapsedEvent -= BannerCollapsed;
            MoPubManager.OnAdClickedEvent -= BannerClicked;
            MoPubManager.OnAdExpandedEvent -= BannerClicked;
            MoPubManager.OnBannerVisibilityChangedEvent -= BannerVisibilityChanged;

            MoPubManager.OnInterstitialLoadedEvent -= InterstitialReady;
            MoPubManager.OnInterstitialDismissedEvent -= InterstitialDismissed;
            MoPubManager.OnInterstitialFailedEvent -= InterstitialFailed;
            MoPubManager.OnInterstitialShownEvent -= InterstitialShown;
            MoPubManager.OnInterstitialExpiredEvent -= InterstitialExpired;
            MoPubManager.OnInterstitialClickedEvent -= InterstitialClicked;

            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailed;
            MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoReady;
            MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
            MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShown;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedExpired;

        }

        private void SubscribeToListeners()
        {

            EventDispatcher.AddEventListener("gdpr-consent-change", OnConsentStatusChanged);
            MoPubManager.OnSdkInitalizedEvent += OnSdkInitialized;
            // These AdViews forward their events to MoPubManager, so MoPub
            // handles all ad unit events in one place.
            MoPubManager.OnAdLoadedEvent += BannerReady;
            MoPubManager.OnAdFailedEvent += BannerFailed;
            MoPubManager.OnAdCollapsedEvent += BannerCollapsed;
            MoPubManager.OnAdClickedEvent += BannerClicked;
            // Expanded is routed to BannerClicked as well, so an expansion is tracked as a click
            // and fires BANNER_CLICKED.
            MoPubManager.OnAdExpandedEvent += BannerClicked;

            MoPubManager.OnBannerVisibilityChangedEvent += BannerVisibilityChanged;

            MoPubManager.OnInterstitialLoadedEvent += InterstitialReady;
            MoPubManager.OnInterstitialDismissedEvent += InterstitialDismissed;
            MoPubManager.OnInterstitialFailedEvent += InterstitialFailed;
            MoPubManager.OnInterstitialShownEvent += InterstitialShown;
            MoPubManager.OnInterstitialExpiredEvent += InterstitialExpired;
            MoPubManager.OnInterstitialClickedEvent += InterstitialClicked;

            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoReady;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedExpired;

        }

        private void LoadMoPubPlugins()
        {
            // Ids are read from the store at Start time, so test mode and custom test lists must
            // be set before Start to affect plugin loading.
            String[] bannerIdList = _adUnitIdStore.GetAllAdUnitIds(AdType.BANNER);
            String[] interstitialIdList = _adUnitIdStore.GetAllAdUnitIds(AdType.INTERSTITIAL);
            String[] rewardedVideoIdList = _adUnitIdStore.GetAllAdUnitIds(AdType.REWARDED_VIDEO);

            // Picks the first banner id, else the first interstitial id, else the first rewarded
            // id; with no banners and two interstitials the first interstitial id is used.
            MoPubAndroid.InitializeSdk(bannerIdList.Length > 0 ? bannerIdList[0] : (interstitialIdList.Length > 0 ? interstitialIdList[0] : (rewardedVideoIdList.Length > 0 ? rewardedVideoIdList[0] : String.Empty))); //This is a hack as we need at least one ad unit id in order to initialize SDK

            // Each plugin loader is called only for ad types that have at least one id.
            if (bannerIdList.Length > 0)
            {
                MoPubAndroid.LoadBannerPluginsForAdUnits(bannerIdList);
                _logWriter.Debug("Loading Banner Plugins with " + bannerIdList.Length + " ad unit id.");
            }
            if (interstitialIdList.Length > 0)
            {
                MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialIdList);
                _logWriter.Debug("Loading Interstitial Plugins with " + interstitialIdList.Length + " ad unit id.");
            }
            if (rewardedVideoIdList.Length > 0)
            {
                MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedVideoIdList);
                _logWriter.Debug("Loading Rewarded Video Plugins with " + rewardedVideoIdList.Length + " ad unit id.");
            }
            _logWriter.Debug("MoPub Plugins loaded.");
        }

        /// <summary>
        /// Acts only once the SDK reports initialized: it always forwards the new consent, and
        /// completes adapter initialization if the SDK callback has not done so yet.
        /// </summary>
        void OnConsentStatusChanged(String eventtype, Dictionary<String, System.Object> eventpayload)
        {
            if (MoPubAndroid.IsSdkInitialized)
            {
                notifyConsentStatusChange();
                if (_sdkReady == false)
                {
                    finishSdkInitialization();
                }
            }
        }

        /// <summary>
        /// Central lookup used by the public methods; callers treat null as an unknown id and
        /// return without doing anything.
        /// </summary>
        private AdUnitInfo GetAdUnitInfo(String infoId)
        {
            Boolean _isTestIdFound = false;
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfo(infoId, ref _isTestIdFound);
            // The warning is suppressed when the store sets the flag through the ref argument,
            // even though no info is returned.
            if (info == null && !_isTestIdFound)
            {
                _logWriter.Warning("This Info Id (" + infoId + ") is not registered to AdUnitIDStore. Please check your code!");
            }
            return info;
        }

        /// <summary>
        /// Maps an alias to the store's info id so dictionary lookups match the keys the callbacks
        /// write; unknown ids are passed through unchanged.
        /// </summary>
        String GetAbsoluteInfoId(String infoId)
        {
            AdUnitInfo info = GetAdUnitInfo(infoId);
            return info != null ? info.infoId : infoId;
        }

        void OnSdkInitialized(String adUnitId)
        {
            _logWriter.Debug("MoPub SDK Initialized.");
            notifyConsentStatusChange();
            // Consent is sent to MoPub before preloads and replayed calls start in
            // finishSdkInitialization.
            finishSdkInitialization();
        }


        private void finishSdkInitialization()
        {
            _sdkReady = true;
            _logWriter.Debug("MoPub Adapter initialized.");

            // INITIALIZED fires before any preload request, so its listeners run while no ad is
            // loading yet.
            FireListeners(AdEvent.INITIALIZED, new AdEventData());

            if (_interstitialsToPreload != null)
            {
                // Goes through PrepareInterstitial, which now passes the readiness check and
                // deduplicates against in-flight requests.
                foreach (String interstitialType in _interstitialsToPreload)
                {
                    PrepareInterstitial(interstitialType);
                }
            }

            if (_rewardedVideosEnabled)
            {
                // Rewarded preloads run only when rewarded videos were requested in the
                // constructor; otherwise PrepareRewardedVideo would fail them.
                EnableRewardedVideo();
                if (_rewardedVideosToPreload != null)
                {
                    foreach (String rewardedVideoType in _rewardedVideosToPreload)
                    {
                        PrepareRewardedVideo(rewardedVideoType);
                    }
                }
            }

            if (_lateCommandQueue.Count > 0)
            {
                _logWriter.Debug("Flushing Queue for API calls.");
                // The count is fixed before replay begins; since _sdkReady is already true,
                // replayed calls act directly instead of queueing again. With ShowBanner and then
                // PrepareInterstitial queued, the banner is created first, then the interstitial
                // request goes out.
                int currentLateCommandQueueCount = _lateCommandQueue.Count;
                for (; currentLateCommandQueueCount > 0; currentLateCommandQueueCount--)
                {
                    Action a = _lateCommandQueue.Dequeue();
                    a();
                }

            }
        }

        /// <summary>
        /// Reads the consent status from the GDPR client service and grants or revokes MoPub
        /// consent; any status other than ACCEPT or DENY leaves MoPub untouched and returns false.
        /// </summary>
        private Boolean notifyConsentStatusChange()
        {
            Boolean _pConsentManageSucceed = true;
            // A new GDPRManager is created on each call and kept only for this call.
            GDPRManager _gdprManager = new GDPRManager();
            DataPolicy.ConsentStatus _consentStatus = ServiceLocator.Instance.GetService<IGDPRClientService>().GetConsentStatus();
            if (_consentStatus == DataPolicy.ConsentStatus.ACCEPT)
            {
                _logWriter.Debug("Notifying MoPub for Consent as " + _consentStatus);
                _gdprManager.GrantConsent();
            }
            else if (_consentStatus == DataPolicy.ConsentStatus.DENY)
            {
                _logWriter.Debug("Notifying MoPub for Consent as " + _consentStatus);
                _gdprManager.RevokeConsent();
            }
            else
            {
                _pConsentManageSucceed = false;
            }
            return _pConsentManageSucceed;
        }

        #endregion

        #region Rewarded Video


        public void EnableRewardedVideo()
        {
            // Calling it again only logs; nothing turns rewarded videos back off.
            if (!RewardedVideosInitialized)
            {
                _logWriter.Debug("Rewarded videos enabled!");
                RewardedVideosInitialized = true;
            }
            else
            {
                _logWriter.Debug("Rewarded videos already enabled!");
            }

        }

        /// <summary>
        /// Prepares a rewarded video for a given placement.
        /// </summary>
        public void PrepareRewardedVideo(String infoId)
        {
            //Queue if SDK is not ready
            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. PrepareRewardedVideo() Putting into queue.");
                _lateCommandQueue.Enqueue(() => PrepareRewardedVideo(infoId));
                return;
            }

            // Inform the MoPub plugin that we're requesting the rewarded video.
            AdUnitInfo info = GetAdUnitInfo(infoId);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            // From here the resolved info id is used, so the flags match those written by
            // callbacks that look up by ad unit id.
            infoId = info.infoId;

            // Fails through the normal failure handler, which clears both flags and fires
            // REWARDED_FAILED, so callers get an event instead of silence.
            if (!RewardedVideosInitialized)
            {
                _logWriter.Warning("Can't perform rewarded operations when rewarded videos aren't initialized!");
                OnRewardedVideoFailed(info.adUnitId, null, null, null);
                return;
            }

            if (!_rewardedVideoLoading.ContainsKey(infoId))
            {
                _rewardedVideoLoading[infoId] = false;
            }

            // The first call for "x" sends the request and sets the flag to true; a second call
            // before OnRewardedVideoReady or a failure callback only logs.
            if (!_rewardedVideoLoading[infoId])
            {
                _logWriter.Debug("Preparing rewarded video: '" + infoId + "'!");
                MoPubAndroid.RequestRewardedVideo(info.adUnitId, null, null, null);
                _rewardedVideoLoading[infoId] = true;
            }
            else
            {
                _logWriter.Debug("Already loading rewarded video for ad unit: " + infoId + "! Skipping prepare request...");
            }

        }

        /// <summary>
        /// Determines if a rewarded video is ready to be shown for a given placement.
        /// </summary>
        /// <returns><c>true</c> if a rewarded video is ready for the given placement.</returns>
        public Boolean CanShowRewardedVideo(String infoId)
        {
            // Asks the plugin directly instead of the loaded dictionary, and does not read
            // _adsEnabled, unlike CanShowInterstitial.
            AdUnitInfo info = GetAdUnitInfo(infoId);
            return info != null && RewardedVideosInitialized && MoPubAndroid.HasRewardedVideo(info.adUnitId);
        }

        /// <summary>
        /// Shows a rewarded video for a given placement.
        /// </summary>
        public void ShowRewardedVideo(String infoId, Boolean reloadAfterDismiss = false)
        {
            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. ShowRewardedVideo() Putting into queue.");
                _lateCommandQueue.Enqueue(() => ShowRewardedVideo(infoId, reloadAfterDismiss));
                return;
            }

            AdUnitInfo info = GetAdUnitInfo(infoId);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            infoId = info.infoId;

            if (!RewardedVideosInitialized)
            {
                _logWriter.Warning("Can't perform rewarded operations when rewarded videos aren't initialized!");
                OnRewardedVideoFailed(info.adUnitId, null, null, null);
                return;
            }

            // Shows only when OnRewardedVideoReady has marked this info id loaded; the flag is
            // cleared again on close, failure or expiry.
            if (_rewardedVideoLoaded.ContainsKey(infoId) && _rewardedVideoLoaded[infoId])
            {
                _logWriter.Debug("Showing rewarded video: '" + infoId + "'!");
                MoPubAndroid.ShowRewardedVideo(info.adUnitId);
                // Read by OnRewardedVideoClosed; any later show call overwrites it before that
                // close arrives.
                _loadRewardedVideoOnDismissed = reloadAfterDismiss;
            }
            else if (!_rewardedVideoLoaded.ContainsKey(infoId) || !_rewardedVideoLoaded[infoId])
            {
                // This branch covers every case the first test rejects, so a show before loading
                // turns into a prepare, which itself skips if a request is already in flight.
                _logWriter.Warning("[MoPubAdapter] Can't show rewarded of type " + infoId + " as it hasn't been loaded yet, retrying the load...");
                PrepareRewardedVideo(infoId);
            }
        }

        public Boolean IsRewardedVideoLoaded(String infoId)
        {
            // Accepts the same ids as the show and prepare calls by resolving them to the stored
            // info id first.
            infoId = GetAbsoluteInfoId(infoId);
            return _rewardedVideoLoaded.ContainsKey(infoId) && _rewardedVideoLoaded[infoId];
        }

        public Boolean IsRewardedVideoLoading(String infoId)
        {
            infoId = GetAbsoluteInfoId(infoId);
            return _rewardedVideoLoading.ContainsKey(infoId) && _rewardedVideoLoading[infoId];
        }

        void OnRewardedVideoReady(String adUnitId, String networkName, Dictionary<String, object> networkData)
        {
            // Callbacks look the info up by the ad unit id MoPub reports, which yields the same
            // info id the request methods keyed on.
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + info.infoId + "' loaded and ready!");
            _rewardedVideoLoaded[info.infoId] = true;
            _rewardedVideoLoading[info.infoId] = false;
            // The flags are updated before listeners run, so a listener may call ShowRewardedVideo
            // straight away.
            FireListeners(AdEvent.REWARDED_LOADED, new AdEventData(info, networkName, networkData));
        }

        void OnRewardedVideoFailedToPlay(String adUnitId, String errorMessage, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _adUtility.TrackAdEvent("failedToPlay", info.infoId, networkName, networkData);
            _logWriter.Warning("Rewarded video for unit id: '" + info.infoId + "' failed to play!");
            // Clearing both flags means the next show call will issue a fresh prepare instead of
            // reporting it as loaded.
            _rewardedVideoLoaded[info.infoId] = false;
            _rewardedVideoLoading[info.infoId] = false;
            FireListeners(AdEvent.REWARDED_FAILED_TO_PLAY, new AdEventData(info, networkName, networkData));
        }

        void OnRewardedVideoFailed(String adUnitId, String errorMessage, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + info.infoId + "' failed!");
            _rewardedVideoLoaded[info.infoId] = false;
            _rewardedVideoLoading[info.infoId] = false;
            FireListeners(AdEvent.REWARDED_FAILED, new AdEventData(info, networkName, networkData));
        }

        /// <summary>
        /// Only forwards the reward currency and amount to listeners; loaded and loading state are
        /// left to the close callback.
        /// </summary>
        void OnRewardedVideoReceivedReward(String adUnitId, String currencyType, Single amount, String networkName, Dictionary<String, object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + info.infoId + "' returned a reward!");
            FireListeners(AdEvent.REWARDED_REWARD_RECEIVED, new RewardReceivedEventData(info, networkName, networkData, currencyType, amount));
        }

        void OnRewardedVideoClosed(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + info.infoId + "' closed!");
            // The loading flag is not touched here; it was already cleared by
            // OnRewardedVideoReady.
            _rewardedVideoLoaded[info.infoId] = false;
            FireListeners(AdEvent.REWARDED_DISMISSED, new AdEventData(info, networkName, networkData));
            if (_loadRewardedVideoOnDismissed)
            {
                // The reload waits one second; the reload flag is read now but cleared only inside
                // the delayed action.
                SceneAttachment.AttachCoroutine(DelayedCall(1, () =>
                {
                    PrepareRewardedVideo(info.infoId);
                    _loadRewardedVideoOnDismissed = false;
                }));
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so the delay stretches or stalls with
        /// Time.timeScale.
        /// </summary>
        IEnumerator DelayedCall(Single time, Action executeAction)
        {
            yield return new WaitForSeconds(time);
            executeAction();
        }

        void OnRewardedVideoShown(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Rewarded video shown for unit id: '" + info.adUnitId + "'");
            _adUtility.TrackAdEvent("impression", info.infoId, networkName, networkData);
            FireListeners(AdEvent.REWARDED_SHOWN, new AdEventData(info, networkName, networkData));
        }

        void OnRewardedExpired(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            // The loaded flag is cleared and a new request goes out before listeners hear of the
            // expiry, so IsRewardedVideoLoading already reports true for them.
            _adUtility.TrackAdEvent("expire", info.infoId, networkName, networkData);
            _logWriter.Debug("Rewarded of type: " + info.infoId + " expired!");
            _rewardedVideoLoaded[info.infoId] = false;
            // Auto-retry
            PrepareRewardedVideo(info.infoId);
            FireListeners(AdEvent.REWARDED_EXPIRED, new AdErrorEventData(info, networkName, networkData, null));
        }
        #endregion

        #region Banners
        /// <summary>
        /// Shows a banner.
        /// </summary>
        public void ShowBanner()
        {
            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. ShowBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() => ShowBanner());
                return;
            }

            // With ads disabled nothing is queued. Otherwise a first call runs CreateMoPubBanner,
            // which locks the queue, and ShowMoPubBanner waits for BannerReady; once a banner
            // exists, create only warns and show runs at once.
            if (_adsEnabled)
            {
                _bannerCommandQueue.Enqueue(CreateMoPubBanner);
                _bannerCommandQueue.Enqueue(ShowMoPubBanner);
                DequeueBannerOperation();
            }
        }

        /// <summary>
        /// Hides a banner.
        /// </summary>
        public void HideBanner()
        {
            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. HideBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() => HideBanner());
                return;
            }
            // Runs at once unless a created banner is still loading, in which case it waits behind
            // the lock.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            DequeueBannerOperation();
        }

        public void DestroyBanner()
        {
            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. DestroyBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() => DestroyBanner());
                return;
            }
            // The banner is hidden before it is destroyed, and both steps keep their place behind
            // any locked operations.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            _bannerCommandQueue.Enqueue(DestroyMoPubBanner);
            DequeueBannerOperation();
        }

        /// <summary>
        /// Determines whether a banner is currently shown.
        /// </summary>
        /// <returns><c>true</c> if this instance is banner shown; otherwise, <c>false</c>.</returns>
        public Boolean IsBannerShown()
        {
            // Asks the plugin about the ActiveBannerType ad unit rather than reading
            // _bannerVisible; an unknown id reports false.
            AdUnitInfo info = GetAdUnitInfo(ActiveBannerType);
            if (info == null)
            {
                return false;
            }

            return MoPubAndroid.IsBannerShown(info.adUnitId);
        }

        /// <summary>
        /// Sets the banner position. Must be called before showing banner.
        /// </summary>
        public void SetBannerPosition(BannerPosition bannerPosition)
        {
            // Must run before the banner is created, since the position is only passed to
            // CreateBanner; values outside the listed cases fall back to TopLeft, while the field
            // itself starts as TopCenter.
            switch (bannerPosition)
            {
                case BannerPosition.TopLeft:
                    this.bannerPosition = MoPubBase.AdPosition.TopLeft;
                    break;
                case BannerPosition.TopCenter:
                    this.bannerPosition = MoPubBase.AdPosition.TopCenter;
                    break;
                case BannerPosition.TopRight:
                    this.bannerPosition = MoPubBase.AdPosition.TopRight;
                    break;
                case BannerPosition.Centered:
                    this.bannerPosition = MoPubBase.AdPosition.Centered;
                    break;
                case BannerPosition.BottomLeft:
                    this.bannerPosition = MoPubBase.AdPosition.BottomLeft;
                    break;
                case BannerPosition.BottomCenter:
                    this.bannerPosition = MoPubBase.AdPosition.BottomCenter;
                    break;
                case BannerPosition.BottomRight:
                    this.bannerPosition = MoPubBase.AdPosition.BottomRight;
                    break;
                default:
                    this.bannerPosition = MoPubBase.AdPosition.TopLeft;
                    break;
            }
        }

        /// <summary>
        /// Runs queued operations one by one until the queue is empty or an operation sets
        /// _bannerLock; the load and fail callbacks call it again after unlocking.
        /// </summary>
        void DequeueBannerOperation()
        {
            if (_bannerCommandQueue != null && _bannerCommandQueue.Count > 0 && !_bannerLock)
            {
                _bannerCommandQueue.Dequeue().Invoke();
                DequeueBannerOperation();
            }
        }

        void CreateMoPubBanner()
        {

            // A null type logs and returns without locking, so the following show step runs at
            // once and finds no info.
            if (ActiveBannerType == null)
            {
                _logWriter.Critical("Trying to display a banner without setting the banner type! Please set MoPubAdapter.ActiveBannerType to the banner unit ID you wish to use!");
                return;
            }

            AdUnitInfo info = GetAdUnitInfo(ActiveBannerType);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }

            // Only creation sets the lock; the lock is lifted only by BannerReady or BannerFailed.
            if (!_bannerExists)
            {
                MoPubAndroid.CreateBanner(info.adUnitId, bannerPosition);
                _bannerExists = true;
                _bannerLock = true;
            }
            else
            {
                _logWriter.Warning("Trying to create a banner when one already exists! Ignoring request...");
            }
        }

        /// <summary>
        /// Leaves _bannerVisible and _bannerLock alone, so the next ShowBanner creates a new
        /// banner.
        /// </summary>
        void DestroyMoPubBanner()
        {
            AdUnitInfo info = GetAdUnitInfo(ActiveBannerType);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            MoPubAndroid.DestroyBanner(info.adUnitId);
            _bannerExists = false;
        }

        void ShowMoPubBanner()
        {
            AdUnitInfo info = GetAdUnitInfo(ActiveBannerType);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }

            // The requested state is recorded before the plugin call, so BannerReady sees it even
            // if the banner is still loading.
            _bannerVisible = true;
            MoPubAndroid.ShowBanner(info.adUnitId, true);
        }

        void HideMoPubBanner()
        {
            AdUnitInfo info = GetAdUnitInfo(ActiveBannerType);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }

            _bannerVisible = false;
            MoPubAndroid.ShowBanner(info.adUnitId, false);
            // Any hide, including one requested by the app, clears the interstitial marker, so a
            // banner the app hid itself is not shown again on dismissal.
            _bannerHiddenForInterstitial = false;
        }
        #endregion

        #region Banner Callbacks
        void BannerReady(String adUnitId, Single width, Single height, String networkName, Dictionary<String, object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            // BANNER_SHOWN fires on every load, even when the banner is about to be hidden again
            // below.
            FireListeners(AdEvent.BANNER_SHOWN, new AdBannerShownEventData(info, networkName, networkData, width, height));

            // Unlocking and draining here runs the ShowMoPubBanner queued behind creation, along
            // with anything queued after it.
            _bannerLock = false;
            DequeueBannerOperation();

            // With ShowBanner then HideBanner called during loading, the drain runs show then
            // hide, leaving _bannerVisible false, and the banner is hidden again without an
            // impression.
            if (!_bannerVisible)
            {
                _logWriter.Warning("Banner tried to be loaded. Banner wanted to be remain hidden by the developer. So gonna hide again.");
                HideBanner();
                return;
            }

            _adUtility.TrackAdEvent("impression", info.infoId, networkName, networkData);
        }

        void BannerFailed(String adUnitId, String networkName, Dictionary<String, object> networkData)
        {
            _logWriter.Warning("Banner failed to load!");
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            FireListeners(AdEvent.BANNER_FAILED, new AdErrorEventData(info, networkName, networkData, null));

            // _bannerExists stays true after a failure, so later ShowBanner calls skip creation
            // and only show.
            _bannerLock = false;
            DequeueBannerOperation();
        }

        void BannerCollapsed(String adUnitId, String networkName, Dictionary<String, object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            FireListeners(AdEvent.BANNER_DISMISSED, new AdEventData(info, networkName, networkData));
        }

        void BannerClicked(string adUnitId, String networkName, Dictionary<String, object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _adUtility.TrackAdEvent("click", info.infoId, networkName, networkData);
            _logWriter.Debug("Banner clicked for unit id: '" + info.infoId + "' with network name: " + networkName);
            FireListeners(AdEvent.BANNER_CLICKED, new AdEventData(info, networkName, networkData));
        }

        /// <summary>
        /// Forwards plugin visibility changes to listeners without touching _bannerVisible.
        /// </summary>
        void BannerVisibilityChanged(String adUnitId, Boolean visibility)
        {

            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Banner visibility changed for unit id: '" + info.infoId + "' with visibility: " + visibility);
            FireListeners(AdEvent.BANNER_VISIBILITY_CHANGED, new AdEventVisibilityData(info, visibility));
        }

        #endregion

        #region Interstitial
        public Boolean CanShowInterstitial(String infoId)
        {
            // Requires ads enabled and this adapter's loaded flag; the plugin is not asked.
            infoId = GetAbsoluteInfoId(infoId);
            return (_adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId]);
        }

        public void ShowInterstitial(String infoId, Boolean reloadAfterDismiss = false)
        {

            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. ShowInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() => ShowInterstitial(infoId, reloadAfterDismiss));
                return;
            }

            AdUnitInfo info = GetAdUnitInfo(infoId);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            // From here the resolved info id is the dictionary key, matching what the callbacks
            // write.
            infoId = info.infoId;

            if (_adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId])
            {
                _logWriter.Debug("Showing interstital of type: " + infoId);
                _isInterstitialShown = true;
                // The banner is hidden only when the option is on and the plugin reports it shown.
                if (_hideBannerWhenInterstitialShown && IsBannerShown())
                {
                    HideBanner();
                    // Set after HideBanner because HideMoPubBanner clears it when it runs right
                    // away.
                    _bannerHiddenForInterstitial = true;
                }
                MoPubAndroid.ShowInterstitialAd(info.adUnitId);
                // Read by InterstitialDismissed and ResetInterstitial; a later show call
                // overwrites it.
                _loadInterstitialOnDismissed = reloadAfterDismiss;
            }
            else if (!_interstitialLoaded.ContainsKey(infoId) || !_interstitialLoaded[infoId])
            {
                // With ads disabled and the interstitial loaded, neither branch runs and the call
                // does nothing; when not loaded, a prepare is issued whether or not ads are
                // enabled.
                _logWriter.Warning("Can't show interstitial of type " + infoId + " as it hasn't been loaded yet, retrying the load...");
                PrepareInterstitial(infoId);
            }
        }

        public void PrepareInterstitial(String infoId)
        {

            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. PrepareInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() => PrepareInterstitial(infoId));
                return;
            }

            AdUnitInfo info = GetAdUnitInfo(infoId);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            infoId = info.infoId;

            // Same in-flight guard as for rewarded videos: a second prepare before
            // InterstitialReady or InterstitialFailed only logs.
            if (!_interstitialLoading.ContainsKey(infoId))
            {
                _interstitialLoading[infoId] = false;
            }

            if (!_interstitialLoading[infoId])
            {
                _logWriter.Debug("Loading interstitial: " + infoId);
                // Both targeting arguments are passed as empty strings.
                MoPubAndroid.RequestInterstitialAd(info.adUnitId, String.Empty, String.Empty);
                _interstitialLoading[infoId] = true;
            }
            else
            {
                _logWriter.Debug("Already loading interstitial for type: " + infoId + ", skipping prepare request...");
            }
        }

        public void ResetInterstitial(String infoId)
        {

            if (_sdkReady == false)
            {
                _logWriter.Debug("SDK is not ready. ResetInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() => ResetInterstitial(infoId));
                return;
            }

            AdUnitInfo info = GetAdUnitInfo(infoId);
            if (info == null)
            {
                return; //Real Id Info is not found, so return.
            }
            infoId = info.infoId;

            // The loaded flag is cleared only when no request is in flight; if the reload flag is
            // still set, a new request goes out and the flag is consumed.
            if (!_interstitialLoading.ContainsKey(infoId) || !_interstitialLoading[infoId])
            {
                _interstitialLoaded[infoId] = false;

                if (_loadInterstitialOnDismissed)
                {
                    PrepareInterstitial(info.infoId);
                    _loadInterstitialOnDismissed = false;
                }
            }
        }

        public Boolean IsInterstitialLoaded(String infoId)
        {
            // Resolves aliases so the lookup uses the same key as the show and prepare calls.
            infoId = GetAbsoluteInfoId(infoId);
            return _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId];
        }

        public Boolean IsInterstitialLoading(String infoId)
        {
            infoId = GetAbsoluteInfoId(infoId);
            return _interstitialLoading.ContainsKey(infoId) && _interstitialLoading[infoId];
        }
        #endregion

        #region Interstitial Callbacks
        void InterstitialFailed(String adUnitId, String errorMessage, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Warning("Failed to load interstitial of type: " + info.infoId + " error: " + errorMessage);
            // Clearing both flags lets the next ShowInterstitial or PrepareInterstitial send a
            // fresh request.
            _interstitialLoaded[info.infoId] = false;
            _interstitialLoading[info.infoId] = false;
            FireListeners(AdEvent.INTERSTITIAL_FAILED, new AdErrorEventData(info, networkName, networkData, errorMessage));
        }

        void InterstitialShown(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            // Impressions are tracked on the plugin's shown event, not when ShowInterstitial is
            // called.
            _adUtility.TrackAdEvent("impression", info.infoId, networkName, networkData);

            FireListeners(AdEvent.INTERSTITIAL_SHOWN, new AdEventData(info, networkName, networkData));
        }

        void InterstitialExpired(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Warning("Interstitial of type: " + info.infoId + " expired!");
            // Re-requests before notifying, so listeners see the interstitial as loading again.
            _interstitialLoaded[info.infoId] = false;
            // Auto-retry
            PrepareInterstitial(info.infoId);
            FireListeners(AdEvent.INTERSTITIAL_EXPIRED, new AdErrorEventData(info, networkName, networkData, null));
        }

        void InterstitialDismissed(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            // Cleared first so a banner shown later no longer counts as being under an
            // interstitial.
            _isInterstitialShown = false;
            if (_bannerHiddenForInterstitial)
            {
                _bannerHiddenForInterstitial = false;
                // The banner comes back after one second through ShowBanner, whose create step
                // only warns because the banner still exists, so just the show runs.
                SceneAttachment.AttachCoroutine(DelayedCall(1, () =>
                {
                    ShowBanner();
                }));
            }
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Interstitial of type " + info.infoId + " dismissed!");
            _interstitialLoaded[info.infoId] = false;

            // Unlike rewarded videos, the interstitial reload is requested immediately, before
            // listeners hear of the dismissal.
            if (_loadInterstitialOnDismissed)
            {
                PrepareInterstitial(info.infoId);
                _loadInterstitialOnDismissed = false;
            }

            FireListeners(AdEvent.INTERSTITIAL_DISMISSED, new AdEventData(info, networkName, networkData));
        }

        void InterstitialReady(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Debug("Interstitial of type '" + info.infoId + "' loaded and ready!");
            // Flags are set before listeners run, so a listener can call ShowInterstitial at once.
            _interstitialLoaded[info.infoId] = true;
            _interstitialLoading[info.infoId] = false;
            FireListeners(AdEvent.INTERSTITIAL_LOADED, new AdEventData(info, networkName, networkData));
        }

        void InterstitialClicked(String adUnitId, String networkName, Dictionary<String, System.Object> networkData)
        {
            AdUnitInfo info = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _adUtility.TrackAdEvent("click", info.infoId, networkName, networkData);
            _logWriter.Debug("Interstitial of type " + info.infoId + " clicked!");
            FireListeners(AdEvent.INTERSTITIAL_CLICKED, new AdEventData(info, networkName, networkData));
        }
        #endregion

        #region Events
        /// <summary>
        /// Persistent callbacks per event; ResetListeners must have filled every key before
        /// AddListener or FireListeners index it.
        /// </summary>
        private readonly Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>> _listeners = new Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>>();
        /// <summary>
        /// Callbacks added with singleFire run on the next firing of their event and are then
        /// dropped.
        /// </summary>
        private readonly Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>> _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>>();

        /// <summary>
        /// Clears out all of the current listeners.
        /// </summary>
        public void ResetListeners()
        {
            // Recreates an empty list and queue for every AdEvent value, so all existing callbacks
            // are dropped; Awake calls it once after subscribing.
            _listeners.Clear();
            _oneTimeListeners.Clear();

            foreach (AdEvent adEvent in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[adEvent] = new List<Action<AdEvent, AdEventData>>();
                _oneTimeListeners[adEvent] = new Queue<Action<AdEvent, AdEventData>>();
            }
        }

        /// <summary>
        /// Duplicates are detected by delegate equality, so adding the same method on the same
        /// target twice for one event registers it once.
        /// </summary>
        public void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, Boolean singleFire = false)
        {
            if (singleFire)
            {
                if (!_oneTimeListeners[eventType].Contains(callBack))
                {
                    _oneTimeListeners[eventType].Enqueue(callBack);
                }
            }
            else
            {
                if (!_listeners[eventType].Contains(callBack))
                {
                    _listeners[eventType].Add(callBack);
                }
            }
        }

        /// <summary>
        /// Only persistent listeners can be removed; a pending one-time callback stays queued until
        /// its event fires.
        /// </summary>
        public void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack)
        {
            if (_listeners[eventType].Contains(callBack))
            {
                _listeners[eventType].Remove(callBack);
            }
        }

        private void FireListeners(AdEvent eventType, AdEventData eventData)
        {
            _logWriter.Debug("Firing " + eventType + " event!");
            // One-time callbacks are drained before persistent ones and dequeued before each call.
            while (_oneTimeListeners[eventType].Count > 0)
            {
                _oneTimeListeners[eventType].Dequeue().Invoke(eventType, eventData);
            }

            // Iterates over a copy, so a callback may add or remove listeners for this event
            // without breaking the loop.
            foreach (Action<AdEvent, AdEventData> callBack in _listeners[eventType].ToArray())
            {
                callBack.Invoke(eventType, eventData);
            }
        }

        #endregion

        #region Provider
        public void RegisterProvider(IAnalyticsService provider)
        {
            // Analytics providers reach this adapter only through AdUtility, which performs the
            // tracking.
            _adUtility.RegisterProvider(provider);
        }
        public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
        {
            _adUtility.SetExtraAnalyticParameters(parameters);
        }

        #endregion
    }
}
