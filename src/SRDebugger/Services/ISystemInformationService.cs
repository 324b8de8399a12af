using System.Collections.Generic;
using SRDebugger.Internal;
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that controls the data provided into the system information tab.
    /// </summary>
    public interface ISystemInformationService
    {
        /// <summary>
        /// Gets all available categories (sorted alphabetically).
        /// </summary>
        IEnumerable<string> GetCategories();

        /// <summary>
        /// Gets all information entries in the specified category.
        /// </summary>
        /// <param name="category">Category.</param>
        IList<InfoEntry> GetInfo(string category);

        /// <summary>
        /// Adds a new entry to the system information.
        /// </summary>
        /// <param name="info">Info to be added.</param>
        /// <param name="category">Category.</param>
        void Add(InfoEntry info, string category = "Default");

        /// <summary>
        /// Creates a report of the current system information state.
        /// </summary>
        /// <param name="includePrivate">Whether to include private entries.</param>
        Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false);
    }
}
