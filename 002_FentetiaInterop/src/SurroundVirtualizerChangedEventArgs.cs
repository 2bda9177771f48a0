using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Surround virtualizer changed event arguments.
	/// </summary>
	public class SurroundVirtualizerChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public SurroundVirtualizerChangedEventArgs(float value)
		{
			// Not clamped here, so a caller may pass boosts outside the 0 to 6 surround bounds.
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
