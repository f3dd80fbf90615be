// Stand-in for Unity Analytics: each event is recorded in Engine.Output and printed; nothing
// reaches a network.
namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void GameStart()
        {
            Engine.Say("analytics: GameStart");
        }

        public static void LevelStart(int levelIndex)
        {
            Engine.Say("analytics: LevelStart " + levelIndex);
        }

        public static void LevelComplete(int levelIndex)
        {
            Engine.Say("analytics: LevelComplete " + levelIndex);
        }

        public static void LevelFail(int levelIndex)
        {
            Engine.Say("analytics: LevelFail " + levelIndex);
        }

        public static void LevelQuit(int levelIndex)
        {
            Engine.Say("analytics: LevelQuit " + levelIndex);
        }
    }
}
