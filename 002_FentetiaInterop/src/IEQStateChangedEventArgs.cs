using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Intelligent equalizer state changed event arguments.
	/// </summary>
	public class IEQStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public IEQStateChangedEventArgs(int value)
		{
			// Holds the state as a plain int exactly as it was raised, with no range check.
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
