using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Active Fentetia profile changed event argument.
	/// </summary>
	public class ActiveProfileChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public ActiveProfileChangedEventArgs(int value)
		{
			// Keeps the profile number as an int, with no check that a matching profile exists.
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
