/*
 * Decides whether the client is treated as enabled or blocked by screening its public IP, and
 * caches the raw outcome for ten minutes. Awake builds the adapter and Start runs a first check,
 * so Awake must run first. CheckStatusForClient either answers from internalOFACStatus or calls
 * remoteCheckStatusForClient. That method gets the public IP from the instruments service and
 * passes it through CheckIP to the adapter. It then stores the raw status, reports a reduced one
 * and sends an analytics event.
 */
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.InstrumentsSDK;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    public class OFACIntegrationService : AbstractService, IOFACIntegrationService
    {
        [ServiceDependency(typeof(IInstrumentsSDKService))]
        private IInstrumentsSDKService instrumentsSdkService = null;

        [ServiceDependency(typeof(IAnalyticsService))]
        private IAnalyticsService analyticsService = null;

        /// <summary>
        /// Raw status from the last remote check ("enabled", "blocked", "error" or null); null or
        /// "error" makes the next CheckStatusForClient go remote again.
        /// </summary>
        private string internalOFACStatus = null;
        private IOFACAdapter adapter = null;

        /// <summary>
        /// Time.realtimeSinceStartup when the last remote check began; 0 until the first one.
        /// </summary>
        private double remoteLastCalledTime;
        private Boolean forceRemoteCheck;

        public OFACIntegrationService() : base(null)
        {
        }

        public void Awake()
        {
            this.adapter = new OFACWellezoAdapter();
        }

        public void Start()
        {
            // Initial check.
            this.CheckStatusForClient((i_status) => logger.Debug("OFAC Wellezo initial check result status: " + i_status),
                                      () => logger.Debug("OFAC Wellezo initial check failed!!!"));
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Being async void, it cannot be awaited and reports only through the callbacks. An
        /// exception from the adapter, or from the success callback itself, lands in the catch and
        /// fires the error callback; a null response is passed to the success callback as "error".
        /// </summary>
        public async void CheckIP(String i_ipToCheck, Action<String> i_successCallback, Action i_errorCallback)
        {
            try
            {
                CheckIPResponse response = await this.adapter.CheckIP(new CheckIPRequest(i_ipToCheck));
                if (response != null && !String.IsNullOrEmpty(response.ClientOFACStatus))
                {
                    i_successCallback.Invoke(response.ClientOFACStatus);
                }
                else
                {
                    i_successCallback.Invoke("error");
                }
            }
            catch (Exception)
            {
                i_errorCallback.Invoke();
            }
        }

        public void CheckStatusForClient(Action<String> i_successCallback, Action i_errorCallback)
        {
            double currentTime = Time.realtimeSinceStartup;

            // Goes remote when forced, when nothing is cached, when the cache holds "error", or
            // when more than 600 seconds have passed since the last remote call. Example: last
            // call at 100 s and now 750 s gives 650 > 600, so the check goes remote; at 650 s the
            // gap is 550, so the cached value is returned.
            if (this.forceRemoteCheck ||
                String.IsNullOrEmpty(this.internalOFACStatus) ||
                this.internalOFACStatus == "error" ||
                (this.remoteLastCalledTime > 0 && (currentTime - this.remoteLastCalledTime) > (10 * 60)))
            {
                // Stamped before the reply arrives, so the ten-minute window counts from the start
                // of the request.
                this.remoteLastCalledTime = Time.realtimeSinceStartup;
                this.remoteCheckStatusForClient(i_successCallback, i_errorCallback);
            }
            else
            {
                // OPTIMIZATION! We do not need to check everytime. Do remote check every 10 minutes.
                i_successCallback.Invoke(this.internalOFACStatus);
            }

            // Reset flag that forces check.
            this.forceRemoteCheck = false;
        }

        /// <summary>
        /// The caller only ever receives "enabled" or "blocked": a raw "error" or any other status
        /// is reported as "enabled". Failure paths store "error" so the next call bypasses the
        /// cache, then report "enabled" and send the same analytics event.
        /// </summary>
        private void remoteCheckStatusForClient(Action<String> i_successCallback, Action i_errorCallback)
        {
            String returnOFACStatus = null;
            if (this.instrumentsSdkService != null)
            {
                this.instrumentsSdkService.GetPublicIP(async (i_ip) =>
                {
                    try
                    {
                        this.CheckIP(i_ip, (i_ofacStatus) =>
                        {
                            // The raw value is cached before it is reduced, so an "error" keeps
                            // later calls remote even though this caller is told "enabled".
                            this.internalOFACStatus = i_ofacStatus;

                            if (!String.IsNullOrEmpty(this.internalOFACStatus))
                            {
                                if (this.internalOFACStatus == "enabled" || this.internalOFACStatus == "blocked")
                                {
                                    returnOFACStatus = this.internalOFACStatus;
                                }
                                else
                                {
                                    returnOFACStatus = "enabled";
                                }
                            }
                            else
                            {
                                returnOFACStatus = "enabled";
                            }

                            i_successCallback.Invoke(returnOFACStatus);
                            this.sendOFACStatusAnalyticsEvent(returnOFACStatus);

                        }, () =>
                        {
                            this.internalOFACStatus = "error";
                            returnOFACStatus = "enabled";
                            i_successCallback.Invoke(returnOFACStatus);
                            this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
                        });
                    }
                    catch (Exception)
                    {
                        this.internalOFACStatus = "error";
                        returnOFACStatus = "enabled";
                        i_successCallback.Invoke(returnOFACStatus);
                        this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
                    }

                }, () =>
                {
                    this.internalOFACStatus = "error";
                    returnOFACStatus = "enabled";
                    i_successCallback.Invoke(returnOFACStatus);
                    this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
                });
            }
            else
            {
                this.internalOFACStatus = "error";
                // Without the instruments service no IP can be fetched; it is looked up here for
                // the next remote check, while this one reports "enabled".
                this.instrumentsSdkService = ServiceLocator.Instance.GetService<IInstrumentsSDKService>();
                returnOFACStatus = "enabled";
                i_successCallback.Invoke(returnOFACStatus);
                this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
            }
        }

        /// <summary>
        /// Tracks "ofac_iap_status" with the reported status under "type"; nothing is sent when the
        /// analytics service is absent.
        /// </summary>
        private void sendOFACStatusAnalyticsEvent(String i_ofacStatus)
        {
            if (this.analyticsService == null)
            {
            }
            else
            {
                this.analyticsService.TrackEvent("ofac_iap_status", new Dictionary<String, String>()
                {
                    { "type", i_ofacStatus }
                });
            }
        }
    }
}
