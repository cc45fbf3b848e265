// Stand-in for FMOD Studio's Unity integration, not FMOD itself: there is no sound device here, so an
// event instance only prints its event's path when it is started. An instance that was never created,
// or that was released, starts nothing.
namespace FMOD.Studio
{
    public struct EventInstance
    {
        internal string path;

        public void start()
        {
            if (path != null) System.Console.WriteLine("FMOD start " + path);
        }

        public void release()
        {
            path = null;
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance { path = path };
        }
    }
}
