using DDPASLF3;

namespace Fentetia.Interop
{
	/// <summary>
	/// Constants
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Runs once, before the first use of any static member; if the gateway cannot be created
		/// or initialized, the type becomes unusable for the rest of the process.
		/// </summary>
		static Constants()
		{
			// The gateway has to be assigned before Initialize, because every equalizer range
			// property below reads from it.
			Constants.gateway = new FentetiaGateway();
			Constants.gateway.Initialize();
		}

		public static void SetSEQRange(int range)
		{
			// A new range changes the gain bounds, tick frequency and large change together, since
			// all of them are derived from GEQRangeMax.
			gateway.GEQRangeMax=range;
		}

		/// <summary>
		/// Major version of the Fentetia ASL COM interface.
		/// </summary>
		public const int Pcee4AslInterfaceMajor = 1;

		/// <summary>
		/// Minor version of the Fentetia ASL COM interface.
		/// </summary>
		public const int Pcee4AslInterfaceMinor = 0;

		/// <summary>
		/// Fentetia volume leveler maximum.
		/// </summary>
		public const int FentetiaVolumeLevelerAmountMax = 10;

		/// <summary>
		/// Fentetia volume leveler minimum.
		/// </summary>
		public const int FentetiaVolumeLevelerAmountMin = 0;

		/// <summary>
		/// Dialog enhancer amount max
		/// </summary>
		public const float DialogEnhancerAmountMax = 1f;

		/// <summary>
		/// Dialog enhancer amount min
		/// </summary>
		public const float DialogEnhancerAmountMin = 0f;

		/// <summary>
		/// Surround compressor boost max.
		/// </summary>
		public const float SurroundCompBoostMax = 6f;

		/// <summary>
		/// Surround compressor boost min.
		/// </summary>
		public const float SurroundCompBoostMin = 0f;

		/// <summary>
		/// Count of the bands in the graphic equalizer.
		/// </summary>
		public const int GraphicEQBandsCount = 10;

		/// <summary>
		/// Gain maximum for the graphic equalizer.
		/// </summary>
		public static float GraphicEQGainMax
		{
			get
			{
				return gateway.GEQRangeMax;
			}
		}

		/// <summary>
		/// Gain minimum for the graphic equalizer.
		/// </summary>
		public static float GraphicEQGainMin
		{
			get
			{
				// The gain range is symmetric around zero: a maximum of 12 gives a minimum of -12.
				return gateway.GEQRangeMax*-1f;
			}
		}


		public static float GraphicEQTickFrequency
		{
			get
			{
				// With a range of 12 the ticks fall every 6, which puts marks at -12, -6, 0, 6 and
				// 12.
				return gateway.GEQRangeMax/2f;
			}
		}

		public static float GraphicEQLargeChange
		{
			get
			{
				// Equal to the tick frequency, so one large change moves the slider by one tick
				// mark.
				return gateway.GEQRangeMax/2f;
			}
		}

		/// <summary>
		/// Volume maximizer maximum gain.
		/// </summary>
		public const float VolumeMaximizerGainMax = 12f;

		/// <summary>
		/// Volume maximizer minimum gain.
		/// </summary>
		public const float VolumeMaximizerGainMin = 0f;

		/// <summary>
		/// Visualization data bound count.
		/// </summary>
		public const int VisualizationDataBound = 20;
		/// <summary>
		/// Shared by every equalizer property, so each read reflects the last value set through
		/// SetSEQRange or the native service.
		/// </summary>
		private static FentetiaGateway gateway;
	}
}
