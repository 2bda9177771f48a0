using System;

namespace Fentetia.Interop
{
	/// <summary>
	/// Graphic equalizer changed event arguments.
	/// </summary>
	public class GraphicEqualizerChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public GraphicEqualizerChangedEventArgs(EqualizerValue[] value)
		{
			// Only the reference is kept, so any change the raiser or a handler makes to the array
			// shows up in Value.
			this.value = value;
		}

		/// <summary>
		/// value
		/// </summary>
		public EqualizerValue[] Value
		{
			get
			{
				return value;
			}
		}
		EqualizerValue[] value;
	}
}
