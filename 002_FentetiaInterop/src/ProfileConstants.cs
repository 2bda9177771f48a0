/*
 * Integer ids and limits for audio profiles: built-in profiles use 0 to 3, custom profiles 4 and
 * 5, demo profiles 224 to 227, and -1 means no profile.
 */
namespace Fentetia.Interop
{
    public static class ProfileConstants
    {
        public const int NoProfile = -1;
        public const int ProfileNameMaxLength = 24;
        public const int MovieProfile = 0;
        public const int MusicProfile = 1;
        public const int GamesProfile = 2;
        public const int VoiceProfile = 3;
        public const int Custom1Profile = 4;
        public const int Custom2Profile = 5;
        public const int DefaultedProfileBound = 6;

        public const int CustomProfileLowerBound = 4;
        /// <summary>
        /// Equal to DefaultedProfileBound and one past Custom2Profile, so the custom ids are 4 and
        /// 5.
        /// </summary>
        public const int CustomProfileUpperBound = 6;

        public const int DefaultActiveProfile = 0;
        public const int DemoMovieProfile = 224;
        public const int DemoMusicProfile = 225;
        public const int DemoGamesProfile = 226;
        public const int DemoVoiceProfile = 227;

        /// <summary>
        /// Six, one for each id from 0 to 5.
        /// </summary>
        internal const int ProfileTableCount = 6;
    }
}
