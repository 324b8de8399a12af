/*
 * The games service (leaderboard and achievements): posts the best score, posts the progress of
 * the score achievements and shows the leaderboard.
 */
namespace BrataRen.Framework.Services
{
    public interface IGameService : IProvider
    {
        void postScore(long score);

        void PostProgress(long score);

        void showLeaderboard();
    }
}
