using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite
{
    /**
     * Provides utility methods
     *
     * @since 1.2.0
     */
    public static class Helper
    {
        /// <summary>
        /// Returns <code>expression</code> with a supplied <code>alias</code>
        ///  in the context of a SELECT ... AS <alias>.
        /// </summary>
        public static string ApplyAsAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : expression + " AS " + alias;
        }

        /// <summary>
        /// Returns <code>expression</code> with an alias to the parent table prefixed,
        /// like <code>alias.expression</code>
        /// </summary>
        public static string ApplyFieldAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : alias + "." + expression;
        }

        /// <summary>
        /// Returns <code>expression</code> with a supplied <code>alias</code>,
        /// like <code>expression alias</code>
        /// </summary>
        public static string ApplyTableAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : expression + " " + alias;
        }

        public static string ApplyLiteral<T>(T value)
        {
            if (typeof(T) == typeof(string) || (typeof(T) == typeof(object) && value is string))
            {
                // Use SQL-escaped strings with '
                return "'" + Convert.ToString(value).Replace("'", "''") + "'";
            } else if (typeof(T) == typeof(DateTime) || (typeof(T) == typeof(object) && value is DateTime)) {
                // Datetime are escaped as SQL serialized strings with '
                return "'" + ((DateTime) (object) value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            } else if (typeof(T) == typeof(bool) || (typeof(T) == typeof(object) && value is bool)) {
                // Booleans are sqlite integer 1 and 0
                return ((bool) (object) value) ? "1" : "0";
            }

            // Default behaviour is to cast to string, with a '.' decimal point whatever the device's culture
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string[] ApplyLiteralList<T>(IEnumerable<T> value)
        {
            var list = new List<string>();
            foreach (var item in value)
                list.Add(ApplyLiteral(item));

            return list.ToArray();
        }

        public static string LeftLogicalOprTrim(string token)
        {
            token = token.Trim();

            // Trim left
            var rx = new Regex(@"^(AND|OR)\s+");
            if (rx.Match(token).Success)
            {
                token = rx.Replace(token, string.Empty);
            }

            return token;
        }

        public static object[] ToObjectArray<T>(IEnumerable<T> value)
        {
            var list = new List<object>();
            foreach (var item in value)
                list.Add(item);

            return list.ToArray();
        }
    }
}
