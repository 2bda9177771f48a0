using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Intelligent equalizer changed event arguments.
	/// </summary>
	public class IntelligentEqualizerChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public IntelligentEqualizerChangedEventArgs(int value)
		{
			// Holds the equalizer selection as a plain int exactly as it was raised, with no range
			// check.
			this.value = value;
		}

		/// <summary>
		/// value
		/// </summary>
		public int Value
		{
			get
			{
				return value;
			}
		}
		int value;
	}
}
