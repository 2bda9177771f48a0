/*
 * One graphic equalizer band: a frequency paired with its gain.
 */
namespace Fentetia.Interop
{
    public struct EqualizerValue
    {
        public float Frequency;
        public float Gain;
    }
}
