using SRF;
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>
    /// Structure with profiler information for a frame.
    /// </summary>
    public struct ProfilerFrame
    {
        /// <summary>
        /// Total frame time.
        /// </summary>
        public double FrameTime;

        /// <summary>
        /// Profiler "other" time.
        /// </summary>
        public double OtherTime;

        /// <summary>
        /// Profiler render time.
        /// </summary>
        public double RenderTime;

        /// <summary>
        /// Profiler update time.
        /// </summary>
        public double UpdateTime;
    }

    /// <summary>
    /// Service that provides frame performance information.
    /// </summary>
    public interface IProfilerService
    {
        /// <summary>
        /// Gets the average frame time.
        /// </summary>
        float AverageFrameTime { get; }

        /// <summary>
        /// Gets the last frame time.
        /// </summary>
        float LastFrameTime { get; }

        /// <summary>
        /// Gets the frame buffer.
        /// </summary>
        CircularBuffer<ProfilerFrame> FrameBuffer { get; }
    }
}
