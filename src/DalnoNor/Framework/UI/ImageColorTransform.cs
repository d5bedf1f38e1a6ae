using UnityEngine;
using UnityEngine.UI;

namespace DalnoNor.Framework.UI
{
	/// <summary>
	/// An Image whose colour can be washed out: Saturation 1 draws the full colour, 0 draws its
	/// grey (same brightness), values between blend the two.
	/// </summary>
	public class ImageColorTransform : Image
	{
		[SerializeField, Range(0f, 1f)]
		private float saturation = 1f;

		public float Saturation
		{
			get { return saturation; }
			set
			{
				saturation = Mathf.Clamp01(value);
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// The colour the image is drawn with.
		/// </summary>
		public Color SaturatedColor
		{
			get
			{
				Color c = color;
				float grey = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
				return Color.Lerp(new Color(grey, grey, grey, c.a), c, saturation);
			}
		}
	}
}
