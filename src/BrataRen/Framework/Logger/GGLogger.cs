using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Logger.Plugin;
using UnityEngine;

namespace BrataRen.Framework.Logger
{	
	/// <summary>
	/// The main entry point of the framework.
	/// </summary>
	/// <description>
	/// Provides a logger instance and manages log categories.
	/// </description>
	public class GGLogger
	{
        public static string DEFAULT_MOCK_LOG_COLOR = "#ff00ffff";

        public static string COLOR__RED = "#ff0000ff";
        public static string COLOR__GREEN = "#00ff00ff";
        public static string COLOR__BLUE = "#0000ffff";
        public static string COLOR__YELLOW = "#ffff00ff";
        public static string COLOR__PINK = "#ff1493ff";
        public static string COLOR__ORANGE = "#ff8c00ff";

		/// <summary>
		/// The singleton instance of the logger.
		/// </summary>
		private static GGLogger instance;

		/// <summary>
		/// Instantiates a new logger object
		/// </summary>		
		private GGLogger(){}

		/// <summary>
		/// Creates a <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given category.
		/// </summary>
		/// <returns>A <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given category.</returns>
		/// <param name="i_category">The category's name, which needs to have a log writer instance created.</param>
		public static LogWriter GetLogWriter(String i_category = "Global")
		{
			return GetInstance().GetWriterInstance(i_category);
		}

        /// <summary>
        /// Creates a <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given type.
        /// </summary>
        /// <returns>A <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given type.</returns>
        /// <param name="i_type">The type, which needs to have a log writer instance created.</param>        
        /// <param name="i_useFullClassname">Defines whether the full classname shall be used (optional arg.)</param>
        public static LogWriter GetLogWriter(Type i_type, Boolean i_useFullClassname = false)
        {
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(i_type.FullName);
            }
            else
            {
                return GetInstance().GetWriterInstance(i_type.Name);
            }
        }

        /// <summary>
        /// Creates a <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given type.
        /// </summary>
        /// <returns>A <see cref="BrataRen.Framework.Logger.LogWriter"/> instance for the given type.</returns>
        /// <param name="T">The type, which needs to have a log writer instance created.</param>
        /// <param name="i_useFullClassname">Defines whether the full classname shall be used (optional arg.)</param>
        public static LogWriter GetLogWriter<T>(Boolean i_useFullClassname = false)
        {
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(typeof(T).FullName);
            }
            else
            {
                return GetInstance().GetWriterInstance(typeof(T).Name);
            }
        }

        /// <summary>
        /// Adds the given rule to the logger and sets every category according to it.
        /// </summary>
        /// <param name="i_rule">The rule which needs to be set to the logger.</param>
        public static void SetFilterRule(String i_rule)
		{
            GetInstance().ApplyFilterRuleToCategories(i_rule);
		}

        public static PluginContainer GetPluginContainer()
        {
            return GetInstance().pluginContainer;
        }

		private LogWriter GetWriterInstance(String i_category)
		{                        
            if (!pluginContainer.HasPlugin())
            {
                pluginContainer.AddPlugin(new PlatformNativeLoggerPlugin());
            }
            return new LogWriter(CreateCategoryInstance(i_category), pluginContainer, configuration);
        }

        private PluginContainer pluginContainer = new PluginContainer();
        private Configuration configuration = new Configuration();
        private List<String> rulesStartedToBegining = new List<String>();
        private Dictionary<String, Category> categories = new Dictionary<String, Category>();

		private Category CreateCategoryInstance(String i_category)
		{
			if (String.IsNullOrEmpty(i_category))
			{
				throw new ArgumentException("Category cannot be empty or null.");
			}

			Category toReturn = null;
			if (!categories.ContainsKey(i_category))
			{
				toReturn = new Category(i_category);
                categories.Add(i_category, toReturn);

                for (int j = rulesStartedToBegining.Count, i = 0; i < j; i++)
                {
                    toReturn.SetFilterRule(rulesStartedToBegining[i]);
                }
			}
			else
			{
				toReturn = categories[i_category];
			}

			return toReturn;
		}

        private void ApplyFilterRuleToCategories(String i_rule)
        {
            rulesStartedToBegining.Add(i_rule);
            for (int j = categories.Count, i = 0; i < j; i++)
            {
                categories.ElementAt(i).Value.SetFilterRule(i_rule);
            }
        }

		private static GGLogger GetInstance()
		{
			if (instance == null)
			{
				instance = new GGLogger();
			}
			return instance;
		}
	}
}
