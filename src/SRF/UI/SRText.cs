/*
 * A Text component that, after the normal layout invalidation, raises LayoutDirty with itself each
 * time its layout is marked dirty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
	[AddComponentMenu("SRF/UI/SRText")]
	public class SRText : Text
	{
		public event Action<SRText> LayoutDirty;

		public override void SetLayoutDirty()
		{
			base.SetLayoutDirty();
			if (this.LayoutDirty != null)
			{
				this.LayoutDirty(this);
			}
		}
	}
}
