using System;
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service for sending bug reports from clients.
    /// </summary>
    public interface IBugReportService
    {
        /// <summary>
        /// Send the specified <see cref="BugReport"/> with a completion callback.
        /// </summary>
        /// <param name="report">Report.</param>
        /// <param name="completeHandler">Callback when sending is complete.</param>
        /// <param name="progressCallback">Progress report callback.</param>
        void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler, BugReportProgressCallback progressCallback = null);
    }

    /// <summary>
    /// Delegate used by <see cref="IBugReportService.SendBugReport"/> to raise a callback when report sending is complete.
    /// </summary>
    /// <param name="didSucceed"><c>True</c> if the report sent successfully.</param>
    /// <param name="errorMessage">Error message if sending failed.</param>
    public delegate void BugReportCompleteCallback(bool didSucceed, string errorMessage);

    /// <summary>
    /// Delegate used to report progress on bug report sending.
    /// </summary>
    public delegate void BugReportProgressCallback(float progress);
}
