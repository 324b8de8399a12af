/*
 * Looks up styles by key in two parallel lists and falls back through a chain of parent sheets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRF.UI
{
	[Serializable]
	public class StyleSheet : ScriptableObject
	{
		[SerializeField]
		public StyleSheet Parent;

		[SerializeField]
		private List<string> _keys = new List<string>();

		[SerializeField]
		private List<Style> _styles = new List<Style>();

		public Style GetStyle(string key, bool searchParent = true)
		{
			// The key's index in _keys selects the style at the same index in _styles; a duplicate
			// key yields its first entry, and a key found nowhere in the chain yields null.
			int index = _keys.IndexOf(key);
			if (index < 0)
			{
				if (searchParent && Parent != null)
				{
					return Parent.GetStyle(key);
				}
				return null;
			}
			return _styles[index];
		}
	}
}
