using System;

namespace Fentetia.Interop
{
    /// <summary>
    /// Master enables.
    /// </summary>
    [Flags]
    public enum MasterEnables : int
    {
        /// <summary>
        /// No technology enabled.
        /// </summary>
        None                    = 0,

        /// <summary>
        /// Audio optimizer technology enable
        /// </summary>
        AudioOptimizer          = 0x0001,

        /// <summary>
        /// audio regulator technology enable
        /// </summary>
        AudioRegulator          = 0x0002,

        /// <summary>
        /// Volume leveler enable
        /// </summary>
        VolumeLeveler           = 0x0004,

        /// <summary>
        /// Volume maximizer enable
        /// </summary>
        VolumeMaximizer         = 0x0008,

        /// <summary>
        /// Graphic equalizer enable
        /// </summary>
        GraphicEqualizer        = 0x0010,

        /// <summary>
        /// intelligent equalizer enable
        /// </summary>
        IntelligentEqualizer    = 0x0020,

        /// <summary>
        /// next generation surround enable
        /// </summary>
        NextGenSurround         = 0x0040,

        /// <summary>
        /// Dialog enhancer enable
        /// </summary>
        DialogEnhancer          = 0x0080,

        /// <summary>
        /// Headphone virtualizer enable
        /// </summary>
        HeadphonesVirtualizer   = 0x0100,

        /// <summary>
        /// Speaker virtualizer enable
        /// </summary>
        SpeakersVirtualizer     = 0x0200,
    }

}
