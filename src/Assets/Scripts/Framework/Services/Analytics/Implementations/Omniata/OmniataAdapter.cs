/*
 * Sends analytics events and revenue to the Omniata SDK and fetches A/B test content from Omniata
 * channels. OmniataAdapter owns a current OmniataSession, and every tracked event is enriched with
 * that session's summary. The session is ended on pause or Destroy and replaced on resume.
 * OmniataSession keeps a user id, a session counter and the last end time in a "sessionCache"
 * DictionaryFile, so session numbering carries across launches. Awake must run before anything
 * else, because it creates the SDK component, launches it and opens the first session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.ABTesting;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Framework.Services.Analytics.Implementations.Omniata
{
    #region Adapter

    public class OmniataAdapter : ABTestAdapter, Analytics, Provider
    {
        private const string OMNIATA_API_KEY = "YOUR_OMNIATA_API_KEY";
        private const string OMNIATA_ORGANIZATION = "YOUR_OMNIATA_ORGANIZATION";

        private OmniataSDK.Omniata _omniataInstance;

        /// <summary>
        /// The open session. It is null between a pause and the next resume or tracked event, and
        /// AddAutomatedParameters recreates it when it finds null.
        /// </summary>
        private OmniataSession _session;

        #region ABTest Adapter methods

        public void GetData(DataSlot dataSlot, Action<string> callback)
        {
            // Requests the message for the slot's channel id. WaitWWWDone polls the returned WWW
            // and hands callback either the text or an empty string.
            var www = OmniataSDK.Omniata.Instance.LoadOmChannelMessage(DataSlotConfig.GetChannelId(dataSlot));

            SceneAttachment.AttachCoroutine(WaitWWWDone(www, callback));
        }

        #endregion

        #region Provider methods

        public void Awake()
        {
            var omniataContainer = new GameObject("OmniataContainer");
            _omniataInstance = omniataContainer.AddComponent<OmniataSDK.Omniata>();
            // Flagged before appDidLaunch, which passes the API key, the organization and the
            // session's persisted user id.
            _omniataInstance.startManually = true;
			// Created before launch because appDidLaunch needs UserUniqueId and TrackAttribution
			// needs SessionNumber.
			_session = new OmniataSession();
			OmniataSDK.Omniata.Instance.appDidLaunch (OMNIATA_API_KEY, _session.UserUniqueId, OMNIATA_ORGANIZATION, OmniataSDK.Omniata.LogLevel.Debug);

            TrackAttribution();

            SceneAttachment.AddPauseListener(OnPause);
        }

        public void Start()
        {
        }

        private void TrackAttribution()
        {
           // Only session number 1 sends the om_alias event, which carries the IDFA from the user
           // service.
           if ( _session != null && _session.SessionNumber == 1)
           {
               OmniataSDK.Omniata.Instance.TrackOm("om_alias", new Dictionary<string, string>{{"om_idfa", ServiceLocator.GetUserService().GetIDFA()}});
           }
        }

        public void Destroy()
        {
            // Ending the session persists its end time. The next OmniataSession compares against
            // that time to decide whether to reuse the session number.
            KillSession();
            SceneAttachment.RemovePauseListener(OnPause);
        }

        #endregion

        #region Analytics methods

        public void TrackRevenue(int amount) {
			// The amount arrives in hundredths, so 199 becomes 1.99 and is reported as USD.
			var revenue = amount / 100d;
			OmniataSDK.Omniata.Instance.TrackOmRevenue(revenue, "USD");
		}

        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            if (eventData == null)
            {
                eventData = new Dictionary<string, string>();
            }
            // Session fields are added into the caller's own dictionary, so a dictionary passed in
            // comes back holding them too.
            AddAutomatedParameters(eventData);
            OmniataSDK.Omniata.Instance.TrackOm(eventName, eventData);
        }
        #endregion

        private IEnumerator WaitWWWDone(WWW www, Action<string> callback)
        {
            while (!www.isDone)
            {
                yield return www;
            }

            if (string.IsNullOrEmpty(www.error))
            {
                callback(www.text);
            }
            // something went wrong, return with empty string
            else
            {
                callback(string.Empty);
            }
        }

        public void OnPause(bool pause)
        {
            if (pause)
            {
                // Writes the end time and drops the session. Any event tracked while paused then
                // goes through AddAutomatedParameters, which opens a fresh session.
                KillSession();
            }
            else
            {
                // A resume less than 600 after the stored end time keeps the same session number,
                // and a later resume increments it. A new session id and start time are made
                // either way.
                _session = new OmniataSession();
				OmniataSDK.Omniata.Instance.TrackOmLoad();
                TrackEvent("session");
            }
        }

        private void KillSession()
        {
            if (_session != null)
            {
                _session.EndSession();
                _session = null;
            }
        }

        private void AddAutomatedParameters(Dictionary<string, string> parameters)
        {
            if (_session == null)
            {
                _session = new OmniataSession();
            }
            Dictionary<string, string> sessionSummary = _session.GetSummary();
            foreach (KeyValuePair<string, string> pair in sessionSummary)
            {
                // Keys the caller already set win over the session summary, so a caller's own
                // "SessionTime" is kept.
                if (!parameters.ContainsKey(pair.Key))
                {
                    parameters.Add(pair.Key, sessionSummary[pair.Key]);
                }
            }
        }
    }

    #endregion
    
    #region OmniataSession

    class OmniataSession
    {
        private const long IS_NEW_SESSION_AFTER_SECS = 600;
        private const string SESSION_NUMBER_KEY = "omniataSessionNumber";
        private const string ANALYTICS_UQ_ID_KEY = "omniataUniqueId";
        private const string LAST_SESSION_ENDTIME = "omniataLastSessionEndTime";

        private readonly DictionaryFile _persistence = new DictionaryFile("sessionCache");

        public string UserUniqueId { get; private set; }

        private readonly string _sessionId;
        private readonly long _sessionNumber;
        private readonly long _sessionStart;

        public OmniataSession()
        {
            UserUniqueId = GetUniqueUserId();
            
            // Example: if the last session ended at 1000 and this one starts at 1500, the gap of
            // 500 is under 600, so the stored number is reused. At 1700 the gap of 700 gives the
            // stored number plus 1.
            if (IsAdjacentSession())
            {
                _sessionNumber = _persistence.GetLong(SESSION_NUMBER_KEY);
            }
            else
            {
                _sessionNumber = _persistence.GetLong(SESSION_NUMBER_KEY) + 1;
            }
            // Saved at once so the next session, in this launch or a later one, counts from this
            // number.
            _persistence.SetLong(SESSION_NUMBER_KEY, _sessionNumber);

            _sessionId = GenerateSessionId();
            _sessionStart = Util.Util.GetTime();
        }

        private bool IsAdjacentSession()
        {
            var previousEndTime = _persistence.GetLong(LAST_SESSION_ENDTIME);
            return (Util.Util.GetTime() - previousEndTime) < IS_NEW_SESSION_AFTER_SECS;
        }


        public long SessionNumber
        {
            get { return _sessionNumber; }
        }

        public void EndSession()
        {
            _persistence.SetLong(LAST_SESSION_ENDTIME, Util.Util.GetTime());
        }

        public Dictionary<string, string> GetSummary()
        {
            var summary = new Dictionary<string, string>
                {
                    {"UserUniqueId", UserUniqueId},
                    {"SessionNumber", _sessionNumber.ToString()},
                    {"SessionId", _sessionId}
                };

            // Time elapsed from this session's start to the call, so each event reports how far
            // into the session it happened.
            long sessionTime = Util.Util.GetTime() - _sessionStart;
            summary.Add("SessionTime", sessionTime.ToString());
            summary.Add("ApplicationVersion", 37.ToString());
            summary.Add("SelectedTheme", ServiceLocator.GetThemeService().GetCurrentTheme().ToString());
            return summary;
        }


        private string GetUniqueUserId()
        {
            // "empty" is the default returned when nothing is stored. Only then is the user
            // service asked, and its id is persisted so later sessions reuse it.
            var userId = _persistence.GetString(ANALYTICS_UQ_ID_KEY, "empty");
            if (userId != "empty")
            {
                return userId;
            }
            userId = ServiceLocator.GetUserService().GetUserID();
            _persistence.SetString(ANALYTICS_UQ_ID_KEY, userId);
            return userId;
        }

        private static string GenerateSessionId()
        {
            // A fresh GUID per session, so two sessions that share a session number still have
            // distinct ids.
            return Guid.NewGuid().ToString();
        }
    }

    #endregion
}
