using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Logger
{
	/// <summary>
	/// Represents the base model of a logging category and it's behaviour and activity.
	/// </summary>
	public class Category
	{
		/// <summary>
		/// The categories name. This value is never to be changed to properly identify a category instance.
		/// </summary>
		private readonly String category;

		/// <summary>
		/// The activity states of every log level.
		/// </summary>
		private Dictionary<LogLevel, Boolean> activityStates = new Dictionary<LogLevel, Boolean>
		{
            { LogLevel.Verbose, false },
            { LogLevel.Debug, true },
            { LogLevel.Info, true },
			{ LogLevel.Warning, true },
			{ LogLevel.Critical, true },
			{ LogLevel.Fatal, true },
            { LogLevel.Custom, true }
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="BrataRen.Framework.Logger.Category"/> class.
		/// </summary>
		/// <param name="i_category">The categories' name.</param>
		public Category(String i_category)
		{
			category = i_category;
		}

		/// <summary>
		/// Gets the name of the category.
		/// </summary>
		/// <returns>The categories' name.</returns>
		public String GetName()
		{
			return category;
		}

		/// <summary>
		/// Indicates if the category is enabled for the given log level.
		/// </summary>
		/// <returns><c>true</c>, if the log level is enabled, <c>false</c> otherwise.</returns>
		/// <param name="i_logLevel">The log level's value, which needs to be checked if it is enabled or not.</param>
		public Boolean IsEnabled(LogLevel i_logLevel)
		{
			return activityStates[i_logLevel];
		}

		/// <summary>
		/// Sets the log level's activity state.
		/// </summary>
		/// <param name="i_logLevel">The log level's value for which it's activity needs to be set.</param>
		/// <param name="i_activityState">Boolean indicating if the log level whether needs to be enabled, or disabled.</param>
		public void SetEnabled(LogLevel i_logLevel, Boolean i_activityState)
		{
			activityStates[i_logLevel] = i_activityState;
		}

		/// <summary>
		/// Applies the given filter to the category.
		/// </summary>
		/// <returns><c>true</c> if the affected log levels can be determined, <c>false</c> otherwise.</returns>
		/// <param name="i_rule">The filter rule in String format.</param>
		public Boolean SetFilterRule(String i_rule)
		{
			Dictionary<LogLevel, Boolean> affectedLogLevels = LoggerRuleProcessor.GetAffectedLogLevelsByRule(i_rule, category);

			int len = affectedLogLevels.Count;
			if(len > 0) { 
				for(int i = 0; i < len; i++ ) { 
					SetEnabled(affectedLogLevels.ElementAt(i).Key, affectedLogLevels.ElementAt(i).Value);					
					UnityEngine.Debug.Log("[Category] Setting Log Level: " + affectedLogLevels.ElementAt(i).Key.ToString() + " -> " + (affectedLogLevels.ElementAt(i).Value ? "YES" : "NO"));
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Converts the instance to its string representation.
		/// </summary>
		/// <returns>The string representation of the instance.</returns>
		public override String ToString()
		{
			return category;
		}
	}
}
