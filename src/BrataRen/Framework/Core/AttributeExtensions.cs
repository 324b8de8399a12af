/*
 * Reads a value from the first attribute of a given kind on a type, searching inherited attributes
 * too; with none found it returns default(TValue), such as null or 0.
 */
using System;
using System.Linq;

namespace BrataRen.Framework.Core
{
	public static class AttributeExtensions
	{
		public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
		{
			var att = type.GetCustomAttributes(typeof(TAttribute), true)
						  .FirstOrDefault() as TAttribute;
			if (att != null)
			{
				return valueSelector(att);
			}

			return default(TValue);
		}
	}
}
