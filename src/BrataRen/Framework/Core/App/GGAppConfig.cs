/*
 * What the game hands to GGApp.Init: its app id, the A/B-test callbacks (register success, register
 * fail, exit test, boot flow completed), the data-policy service's delete-from-device callback, the
 * run mode (null: a production build) and whether the database skips its future adapters.
 */
using System;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.DataPolicy;

namespace BrataRen.Framework.Core.App
{
    public class GGAppConfig
    {
        public string AppID { get; private set; }
        public Action<ABTestInstanceData> OnABRegisterSuccess { get; private set; }
        public Action<int, string> OnABRegisterFail { get; private set; }
        public Action<string, string> OnABExitTest { get; private set; }
        public Action OnABTestBootFlowCompleted { get; private set; }
        public GDPRClientServiceConsts.DeleteDataFromDevice DeleteDataFromDevice { get; private set; }
        public GGMode? Mode { get; private set; }
        public bool SkipUsingDatabaseFutureAdapters { get; private set; }

        public GGAppConfig(string i_appId, Action<ABTestInstanceData> i_onABRegisterSuccess, Action<int, string> i_onABRegisterFail,
                           Action<string, string> i_onABExitTest, Action i_onABTestBootFlowCompleted,
                           GDPRClientServiceConsts.DeleteDataFromDevice i_deleteDataFromDevice, GGMode? i_mode,
                           bool i_skipUsingDatabaseFutureAdapters)
        {
            AppID = i_appId;
            OnABRegisterSuccess = i_onABRegisterSuccess;
            OnABRegisterFail = i_onABRegisterFail;
            OnABExitTest = i_onABExitTest;
            OnABTestBootFlowCompleted = i_onABTestBootFlowCompleted;
            DeleteDataFromDevice = i_deleteDataFromDevice;
            Mode = i_mode;
            SkipUsingDatabaseFutureAdapters = i_skipUsingDatabaseFutureAdapters;
        }
    }
}
