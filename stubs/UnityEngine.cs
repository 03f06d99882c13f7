// Stand-in for the Unity engine: only the colour and the clock that the mod uses.
namespace UnityEngine
{
    public struct Color
    {
        public Color(float r, float g, float b) { }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
    }

    public static class Time
    {
        // Seconds unaffected by time scale; the host advances it.
        public static float unscaledTime;
    }
}
