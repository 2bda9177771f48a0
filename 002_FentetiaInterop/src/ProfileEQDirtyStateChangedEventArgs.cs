using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Equalizer dirty state changed event for Fentetia profiles.
	/// </summary>
	public class ProfileEQDirtyStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public ProfileEQDirtyStateChangedEventArgs(bool value)
		{
			// Covers only the equalizer part of the profile; the flag is stored exactly as it is
			// passed in.
			this.value = value;
		}

		/// <summary>
		/// value
		/// </summary>
		public bool Value
		{
			get
			{
				return value;
			}
		}
		bool value;
	}
}
