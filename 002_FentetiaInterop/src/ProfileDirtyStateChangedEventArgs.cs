using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Dirty state changed event for Fentetia profiles.
	/// </summary>
	public class ProfileDirtyStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public ProfileDirtyStateChangedEventArgs(bool value)
		{
			// The flag is fixed when the event is raised; true and false are passed through
			// without any checks.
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
