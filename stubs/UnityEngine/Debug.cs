// Stand-in for the Unity engine's console, Application and Inspector attributes, and the UI Text
// component.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
