// Stand-in for UnityEngine.Application (Unity engine): a running player, plain.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static void Quit()
        {
            EngineHost.Quit();
            EngineHost.QuitRequested = true;
        }
    }
}
