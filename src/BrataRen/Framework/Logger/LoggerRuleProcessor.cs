using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrataRen.Framework.Logger {
    public static class LoggerRuleProcessor {
        /// <summary>
        /// Maps each LogLevel to it's string counterpart.
        /// </summary>
        private static readonly Dictionary<LogLevel, string> logLevelStringMap = new Dictionary<LogLevel, string> () {
            {LogLevel.Verbose,  LogLevel.Verbose.ToString().ToLower()},
            {LogLevel.Debug,    LogLevel.Debug.ToString().ToLower()},
            {LogLevel.Info,     LogLevel.Info.ToString().ToLower()},
            {LogLevel.Warning,  LogLevel.Warning.ToString().ToLower()},
            {LogLevel.Critical, LogLevel.Critical.ToString().ToLower()},
            {LogLevel.Fatal,    LogLevel.Fatal.ToString().ToLower()},
            {LogLevel.Custom,   LogLevel.Custom.ToString().ToLower()}
        };
        
        /// <summary>
        /// Explodes given <paramref name="i_rule"/> and creates a dictionary of LogLevels that exists
        /// in rule and their enable/disable status.
        /// </summary>
        /// <returns>Dictionary of LogLevels in rule and true/false for enable/disable status</returns>
        /// <param name="i_rule">
        /// Rule we want to process for the level of log levels it affects. An example rule is:
        /// <c>game.navigation.page.*.*=false</c>.
        /// </param>
        /// <param name="i_category">Category That should Match the Rule</param>
        public static Dictionary<LogLevel, bool> GetAffectedLogLevelsByRule (string i_rule, string i_category) {
            i_rule = i_rule.Trim();
            Dictionary<LogLevel, bool> result = new Dictionary<LogLevel, bool>();

            // A rule is "<selector>=<value>", where value is 0, false, 1 or true.
            string ruleRegex = @"^([^=]+)=(0|false|1|true)$";
            Match ruleMatches = Regex.Match(i_rule, ruleRegex);
            
            // Did we fail regex validation?
            if (!ruleMatches.Success) {
                throw new Exception("Invalid Rule. For example: category.subcategory=true");
            }
            
            // Build rule back up from regex capture groups.
            i_rule = ruleMatches.Groups[1].Value;
            string ruleValueString = ruleMatches.Groups[2].Value;
            bool ruleValue = ruleValueString == "0" || ruleValueString == "false" ? false : true;
            string match = null;
            bool hardMatch = false;
            
            // Determine if this rule affects any of our subcategories
            int wildcardPos = i_rule.IndexOf ("*.", StringComparison.Ordinal);
            if (wildcardPos > 0) {
                // E.G "para" in "para.*" for i_category = "paragraph"
                string preWildcardString = i_rule.Substring (0, wildcardPos);
                
                if (preWildcardString.Length < i_category.Length && i_category.Substring (0, preWildcardString.Length) == preWildcardString) {
                    // Everything that follows the soft match is our remaining and important bits "*.*" for i_category = "paragraph"
                    match = i_rule.Substring (wildcardPos);
                }
            } else if (wildcardPos == 0) {
                match = i_rule;
            } else if (i_rule.Length > i_category.Length && i_rule.Substring (0, i_category.Length + 1) == i_category + ".") {
                // we have something like game.my_component.debug=false
                match = i_rule.Substring (i_category.Length);
                hardMatch = true;
            }
            
            if (!string.IsNullOrEmpty (match)) {
                match = match.TrimStart (new char[] {'*', '.'});

                if (string.IsNullOrEmpty (match) && hardMatch) {
                    throw new Exception ("Invalid rule for Logger. You should also enter a log level at the end of rule. For Example: logcategory.debug|info|verbose");
                } else if (string.IsNullOrEmpty (match)) {
                    result.Add (LogLevel.Verbose, ruleValue);
                    result.Add (LogLevel.Debug, ruleValue);
                    result.Add (LogLevel.Info, ruleValue);
                    result.Add (LogLevel.Warning, ruleValue);
                    result.Add (LogLevel.Critical, ruleValue);
                    result.Add (LogLevel.Fatal, ruleValue);
                    result.Add (LogLevel.Custom, ruleValue);
                } else {
                    bool containsOr = match.IndexOf ("|", StringComparison.Ordinal) > -1;
                    var rules = containsOr ? match.Split(new char[]{'|'}) : new []{match};
                    var ruleslen = rules.Length;
                    
                    for (var i = 0; i < ruleslen; i++) {
                        // is valid rule?
                        if (logLevelStringMap.Values.Contains(rules[i])) {
                            result.Add(logLevelStringMap.FirstOrDefault(x => x.Value == rules[i]).Key, ruleValue);
                        }
                    }
                }
            }
            
            return result;
        }
    }
}
