using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Fentetia volume leveler changed event arguments.
	/// </summary>
	public class VolumeLevelerChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public VolumeLevelerChangedEventArgs(int value)
		{
			// Not clamped here, so a caller may pass amounts outside the 0 to 10 leveler bounds.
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
