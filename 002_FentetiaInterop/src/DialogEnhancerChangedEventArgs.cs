using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Dialog enhancer changed event arguments.
	/// </summary>
	public class DialogEnhancerChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public DialogEnhancerChangedEventArgs(float value)
		{
			// Not clamped here, so a caller may pass amounts outside the 0 to 1 dialog bounds.
			this.value = value;
		}

		/// <summary>
		/// value
		/// </summary>
		public float Value
		{
			get
			{
				return value;
			}
		}
		float value;
	}
}
