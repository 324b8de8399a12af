/*
 * Stops a UI object from staying selected: OnSelect only sets a flag, and the next Update clears
 * the event system's selection if this object still holds it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SRF.UI
{
	[AddComponentMenu("SRF/UI/Unselectable")]
	public sealed class Unselectable : SRMonoBehaviour, ISelectHandler
	{
		private bool _suspectedSelected;

		public void OnSelect(BaseEventData eventData)
		{
			_suspectedSelected = true;
		}

		private void Update()
		{
			if (_suspectedSelected)
			{
				if (EventSystem.current.currentSelectedGameObject == CachedGameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				_suspectedSelected = false;
			}
		}
	}
}
