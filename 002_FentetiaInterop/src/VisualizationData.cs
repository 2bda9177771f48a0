/*
 * Carries gains and excitations arrays for visualization, each created with 20 floats on first
 * read. Because it is a struct, reads through a copy allocate arrays the original never keeps.
 */
namespace Fentetia.Interop
{
    public struct VisualizationData
    {
        public float[] Gains
        {
            get
            {
                return this.gains ?? (this.gains = new float[20]);
            }
        }
        public float[] Excitations
        {
            get
            {
                return this.excitations ?? (this.excitations = new float[20]);
            }
        }

        private float[] gains;
        private float[] excitations;

        public static VisualizationData Empty()
        {
            return default(VisualizationData);
        }
    }
}
