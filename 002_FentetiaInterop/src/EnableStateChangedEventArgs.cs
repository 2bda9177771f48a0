using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Enable state changed event arguments.
	/// </summary>
	public class EnableStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="value">the value</param>
		public EnableStateChangedEventArgs(bool value)
		{
			// The flag is fixed when the event is raised, and handlers read it only through Value.
			this.value = value;
		}

		/// <summary>
		/// enable state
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
