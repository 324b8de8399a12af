/*
 * Service that fetches the public IP through an adapter and reports the result through callbacks,
 * not return values. Awake must create the adapter before any GetPublicIP call.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;
using System;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public class InstrumentsSDKService : AbstractService, IInstrumentsSDKService
    {
        private IInstrumentsSDKServiceAPIAdapter adapter;
        private readonly LogWriter logger;

        public InstrumentsSDKService()
            : base(null)
        {
            logger = GGLogger.GetLogWriter(typeof(InstrumentsSDKService));
        }

        /// <summary>
        /// Until this runs the adapter is null. A call made earlier throws inside _getPublicIP and
        /// ends in the error callback.
        /// </summary>
        public void Awake()
        {
            adapter = new GGInstrumentsSDKServiceAPIAdapter();            
        }

        public void Start()
        {
            
        }

        public void Destroy()
        {
        }        
       

        async void _getPublicIP(Action<string> i_successCallback, Action i_errorCallback) {
            try
            {
                GetPublicIPRESTResponse response = await adapter.GetPublicIP();
                // This call is inside the try, so an exception thrown by the success callback is
                // also logged and leads to the error callback.
                i_successCallback(response.IPAddress);
            }
            catch (Exception ex)
            {
                logger.Critical(ex.Message);
                // An exception thrown out of this async void reaches no caller: report through the
                // error callback instead.
                i_errorCallback();
            }
        }

        /// <summary>
        /// Starts the request and returns before it finishes; one of the two callbacks runs later.
        /// </summary>
        public void GetPublicIP(Action<string> i_successCallback, Action i_errorCallback)
        {
            try
            {
                _getPublicIP(i_successCallback, i_errorCallback);
            }
            catch(Exception ex)
            {
                logger.Debug("An exception occured during _getPublicIP call [" + ex.Message + "]");
                throw;
            }            
        }        
    }
}
