// Stand-in for the Unity engine (UnityEngine): the game's version and the base class of a
// script component. The engine itself is not rebuilt: the host program sets the version and
// calls a component's Start.
namespace UnityEngine
{
    public static class Application
    {
        // The game's version, as the game was built with it; the host program sets it.
        public static string version { get; set; }
    }

    // A script component; the engine creates it and calls its Start.
    public class MonoBehaviour
    {
    }
}
