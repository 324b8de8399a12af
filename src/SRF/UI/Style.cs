/*
 * Holds one look for a UI element: a sprite and four state colors, all white by default.
 */
using System;
using UnityEngine;

namespace SRF.UI
{
	[Serializable]
	public class Style
	{
		public Sprite Image;

		public Color ActiveColor = Color.white;

		public Color DisabledColor = Color.white;

		public Color HoverColor = Color.white;

		public Color NormalColor = Color.white;

		public Style Copy()
		{
			Style style = new Style();
			style.CopyFrom(this);
			return style;
		}

		/// <summary>
		/// Colors are structs and are copied by value, while both styles share the same Sprite
		/// reference.
		/// </summary>
		public void CopyFrom(Style style)
		{
			Image = style.Image;
			NormalColor = style.NormalColor;
			HoverColor = style.HoverColor;
			ActiveColor = style.ActiveColor;
			DisabledColor = style.DisabledColor;
		}
	}
}
