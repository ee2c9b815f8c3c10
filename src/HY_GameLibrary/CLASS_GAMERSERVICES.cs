/*
 * Holds shared static state for leaderboard writing and network setup; callers set and read it
 * directly, and nothing here enforces any order of state changes.
 */
namespace HY_GameLibrary
{
    public static class CLASS_GAMERSERVICES
    {
        public const int PAGE_SIZE = 10;

        /// <summary>
        /// The setter stores any value without checks.
        /// </summary>
        public static LEADERBOARD_STATE LeaderboardWriteState
        {
            get { return m_leaderboardWriteState; }
            set { m_leaderboardWriteState = value; }
        }

        //statics
        private static LEADERBOARD_STATE m_leaderboardWriteState = LEADERBOARD_STATE.NONE;

        public static int m_leaderboardSize = 0;
        public static int m_currentPageOffset = 0;

        public enum LEADERBOARD_STATE
        {
            NONE,
            START_CONNECT,
            WAIT_CONNECT,
            START_WRITING,
            WAIT_DISCONNECT,
            NONE_CLOSING,

        }

        public enum NETWORK_STATE
        {
            NotCreated,
            Creating,
            Ready
        }
        /// <summary>
        /// Has no initializer, so it starts at its default value of zero, which is NotCreated.
        /// </summary>
        private static NETWORK_STATE m_networkState;
        public static NETWORK_STATE NetworkState { get { return m_networkState; } set { m_networkState = value; } }
    
    }
}
