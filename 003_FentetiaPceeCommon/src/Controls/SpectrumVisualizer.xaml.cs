/*
 * Declares a two-value mode enum whose default, zero, is Compacted.
 */
namespace Fentetia.Pcee.Common.Controls
{
    public enum SpectrumVisualizerMode
    {
        Compacted,
        Normal
    }
}
