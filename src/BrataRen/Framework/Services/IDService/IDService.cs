/*
 * Keeps a persisted map of named identifiers for the device and linked accounts, and passes
 * through the user service's own IDs. Start loads the map from persistency, creates and saves a
 * hashed ggdevice_id if none is stored, publishes that ID to the Context, logs all IDs, and only
 * then allows assignID to run. Each Assign method stores an account ID once, and the matching
 * getter returns it or null. The map is written back as JSON after every change.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BrataRen.Framework.Services.IDService
{
    public class IDService : AbstractService, IIDService
    {

        #region Service Dependencies

        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistencyService;

        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

        #endregion

        /// <summary>
        /// Set at the end of Start; assignID refuses every assignment while it is false.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Keys are fixed strings such as "ggdevice_id" and "google_play_id"; the whole map is
        /// stored as JSON under "sttg/id/idmap".
        /// </summary>
        private Dictionary<String, String> idMap = new Dictionary<String, String>();

        #region Constructor

        public IDService() : base(null)
        {

        }

        #endregion

        #region Service Callbacks

        public void Awake()
        {

        }

        /// <summary>
        /// readIDs must run first so that ggdevice_id exists before it is logged and before any
        /// assignment.
        /// </summary>
        public void Start()
        {
            this.readIDs();
            this.logIDServiceInformation();
            this.initialized = true;
        }

        public void Destroy()
        {

        }


        #endregion

        #region Public API methods

        public string GetGarvomexUserID()
        {
            return this.userService.GetUserID();
        }

        /// <summary>
        /// Call only after Start: the entry exists from then on, and the indexer throws if it is
        /// missing.
        /// </summary>
        public string GetGGDeviceID()
        {
            return this.idMap["ggdevice_id"];
        }

        /// <summary>
        /// Succeeds only while no non-empty value is stored for this key; see assignID.
        /// </summary>
        public bool AssignGameCenterID(string i_gameCenterID)
        {
            return this.assignID("apple_gamecenter_id", i_gameCenterID);
        }

        public string GetGameCenterID()
        {
            return this.idMap.ContainsKey("apple_gamecenter_id") ? this.idMap["apple_gamecenter_id"] : null;
        }

        public bool AssignGooglePlayID(string i_googlePlayID)
        {
            return this.assignID("google_play_id", i_googlePlayID);
        }

        public string GetGooglePlayID()
        {
            return this.idMap.ContainsKey("google_play_id") ? this.idMap["google_play_id"] : null;
        }

        public bool AssignFacebookID(string i_facebookID)
        {
            return this.assignID("facebook_id", i_facebookID);
        }

        public string GetFacebookID()
        {
            return this.idMap.ContainsKey("facebook_id") ? this.idMap["facebook_id"] : null;
        }

        public bool AssignAmazonID(string i_amazonID)
        {
            return this.assignID("amazon_id", i_amazonID);
        }

        public string GetAmazonID()
        {
            return this.idMap.ContainsKey("amazon_id") ? this.idMap["amazon_id"] : null;
        }

        public string GetNativeDeviceID()
        {
            return this.userService.GetDeviceID();
        }

        public string GetIDFA()
        {
            return this.userService.GetIDFA();
        }

        public void RegisterIDProvider(IIDProvider i_idProvider)
        {
        }

        public string GetID(string i_idKey)
        {
            return null;
        }


        #endregion

        #region Private API methods

        private void readIDs()
        {
            // A stored map replaces the in-memory one wholesale, so any entries it held before are
            // discarded.
            var data = this.persistencyService.GetString("sttg/id/idmap", null);
            var isGGDeviceIDFound = false;

            if (!String.IsNullOrEmpty(data))
            {
                this.idMap = JsonConvert.DeserializeObject<Dictionary<String, String>>(data);

                // A present but empty ggdevice_id counts as missing and is regenerated, which
                // replaces the empty value and keeps the other IDs.
                if (this.idMap != null && this.idMap.ContainsKey("ggdevice_id") && !String.IsNullOrEmpty(this.idMap["ggdevice_id"]))
                {
                    logger.Info("GGDeviceID value found, reading value...");
                    isGGDeviceIDFound = true;
                }
            }

            if (!isGGDeviceIDFound)
            {
                logger.Info("GGDeviceID value not found, generating new one...");
                var generatedDeviceID = this.generateGGDeviceID();
                logger.Info("Generated GGDeviceID is \"" + generatedDeviceID + "\"");
                this.idMap["ggdevice_id"] = generatedDeviceID;
                // Saved at once, so later launches read back the same ID instead of generating a
                // new one.
                this.persistIDMap();
            }

            // Runs on both paths, so the Context always receives either the stored ID or the newly
            // generated one.
            Context.Context.GetInstance().PutData("ctx/idservice", "ggdeviceid", this.idMap["ggdevice_id"], false);
        }

        /// <summary>
        /// Joins the native device ID (a random GUID if it is empty), the user ID, the IDFA, the
        /// epoch time and a fresh GUID with "-", then returns the MD5 hash. Two calls therefore
        /// give different results even on the same device, and only the hash is kept.
        /// </summary>
        private string generateGGDeviceID()
        {
            var id = new StringBuilder();

            id.Append(String.IsNullOrEmpty(this.userService.GetDeviceID())
                ? Guid.NewGuid().ToString()
                : this.userService.GetDeviceID());

            id.Append("-");
            id.Append(this.userService.GetUserID());

            id.Append("-");
            id.Append(this.userService.GetIDFA());
            id.Append("-");
            id.Append(TimeUtils.GetEpochTimestamp());

            id.Append("-");
            id.Append(Guid.NewGuid().ToString());

            return MD5Tool.CalculateMD5Hash(id.ToString());
        }


        private void logIDServiceInformation()
        {
            String ggDeviceID = null;
            String appleGameCenterID = null;
            String googlePlayID = null;
            String amazonID = null;
            String facebookID = null;

            // TryGetValue leaves a missing key null, and the log shows that as "NOT_FOUND!", the
            // same as an empty value.
            this.idMap.TryGetValue("ggdevice_id", out ggDeviceID);
            this.idMap.TryGetValue("apple_gamecenter_id", out appleGameCenterID);
            this.idMap.TryGetValue("google_play_id", out googlePlayID);
            this.idMap.TryGetValue("amazon_id", out amazonID);
            this.idMap.TryGetValue("facebook_id", out facebookID);

            var logContent = new StringBuilder();

            logContent.Append("-- ID Service information -----------------------------------------------------------------");
            logContent.Append("\n-- ggdevice_id: " + (!String.IsNullOrEmpty(ggDeviceID) ? ggDeviceID : "NOT_FOUND!"));
            logContent.Append("\n-- Garvomex User ID: " + this.userService.GetUserID());
            logContent.Append("\n-- IDFA: " + this.userService.GetIDFA());
            logContent.Append("\n-- OS Device ID: " + this.userService.GetDeviceID());
            logContent.Append("\n-- apple_gamecenter_id: " + (!String.IsNullOrEmpty(appleGameCenterID) ? appleGameCenterID : "NOT_FOUND!"));
            logContent.Append("\n-- google_play_id: " + (!String.IsNullOrEmpty(googlePlayID) ? googlePlayID : "NOT_FOUND!"));
            logContent.Append("\n-- amazon_id: " + (!String.IsNullOrEmpty(amazonID) ? amazonID : "NOT_FOUND!"));
            logContent.Append("\n-- facebook_id: " + (!String.IsNullOrEmpty(facebookID) ? facebookID : "NOT_FOUND!"));
            logContent.Append("\n-----------------------------------------------------------------------------------------------------------------------------------------");
                        
            logger.Info(logContent.ToString());
        }

        private void persistIDMap()
        {
            this.persistencyService.SetString("sttg/id/idmap", JsonConvert.SerializeObject(this.idMap), true);
        }

        /// <summary>
        /// Allows a write only after Start, and only when the key is absent or holds an empty
        /// string; a stored non-empty value is never overwritten. Storing null or "" still succeeds
        /// and leaves the slot open for a later assignment. Each successful write is persisted
        /// immediately.
        /// </summary>
        private bool assignID(string i_idType, string i_idValue)
        {
            var isAssigned = false;

            if (this.initialized && this.idMap != null)
            {
                if (this.idMap.ContainsKey(i_idType) && !String.IsNullOrEmpty(this.idMap[i_idType]))
                {
                    isAssigned = false;
                    logger.Info(i_idType + " already assigned, cannot override...");
                }
                else
                {
                    logger.Info(i_idType + " assigned to " + i_idValue + "successfully...");
                    this.idMap[i_idType] = i_idValue;
                    this.persistIDMap();
                    isAssigned = true;
                }
            }
            else
            {
                isAssigned = false;
            }
            return isAssigned;
        }
        #endregion
    }
}
