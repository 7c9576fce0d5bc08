// Stand-in for the game's Google Play Games sign-in and leaderboard service (RENNOTIA.Social), not
// the real service: nothing goes over the network; the posted score is kept for the host to read.
namespace RENNOTIA.Social
{
    public static class GoogleGamesManager
    {
        /// <summary>Host side: the last score posted to the leaderboard, or -1 if none.</summary>
        public static long s_lastPostedScore = -1;

        public static void PostLeaderboardScore(long score)
        {
            s_lastPostedScore = score;
        }
    }
}
