/*
 * On start, enlarges the UI on dense screens: when the reported DPI exceeds the threshold, the
 * sibling CanvasScaler switches to constant pixel size, its scale factor is multiplied by the
 * retina scale, and pixel-perfect rendering can be turned off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
	[RequireComponent(typeof(CanvasScaler))]
	[AddComponentMenu("SRF/UI/Retina Scaler")]
	public class SRRetinaScaler : SRMonoBehaviour
	{
		[SerializeField]
		private bool _disablePixelPerfect;

		[SerializeField]
		private float _retinaScale = 2f;

		[SerializeField]
		private int _thresholdDpi = 250;

		public int ThresholdDpi
		{
			get
			{
				return _thresholdDpi;
			}
		}

		public float RetinaScale
		{
			get
			{
				return _retinaScale;
			}
		}

		private void Start()
		{
			float dpi = Screen.dpi;
			// Screen.dpi is 0 when unknown, so such devices keep their scaling; with the defaults
			// a 326 DPI screen passes 250 and a scale factor of 1 becomes 2.
			if (!(dpi <= 0f) && dpi > ThresholdDpi)
			{
				CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
				canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
				canvasScaler.scaleFactor *= RetinaScale;
				if (_disablePixelPerfect)
				{
					GetComponent<Canvas>().pixelPerfect = false;
				}
			}
		}
	}
}
