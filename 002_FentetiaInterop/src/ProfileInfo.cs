namespace Fentetia.Interop
{
    /// <summary>
    /// Custom profile infromation.
    /// </summary>
    public struct ProfileInfo
    {
        /// <summary>
        /// Profile ID.
        /// </summary>
        public int Id;

        /// <summary>
        /// Profile name.
        /// </summary>
        public string Name;
    }
}
