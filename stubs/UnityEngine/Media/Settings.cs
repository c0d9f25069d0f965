// Stand-in for the Unity engine (not Unity's code): QualitySettings, Gizmos, Cursor and GUIUtility.
// Settings are kept in memory; Gizmos draw nothing.
namespace UnityEngine
{
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class QualitySettings
    {
        // The level names the example's quality dropdown lists; the index is into these.
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int current;

        static QualitySettings() => ResetToDefaults();

        // Host side: back to the last level (Ultra) and the settings the game reads at its first start.
        public static void ResetToDefaults()
        {
            current = levelNames.Length - 1;
            antiAliasing = 4;
            shadowResolution = ShadowResolution.High;
            globalTextureMipmapLimit = 0;
        }

        public static string[] names => (string[])levelNames.Clone();

        public static int GetQualityLevel() => current;

        // Only the index changes; the settings below are kept as last set, not per level.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0 || index >= levelNames.Length)
            {
                Debug.LogWarning($"Quality level {index} does not exist.");
                return;
            }
            current = index;
        }

        public static int antiAliasing { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static int globalTextureMipmapLimit { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    public static class GUIUtility
    {
        // The clipboard, kept in memory.
        public static string systemCopyBuffer { get; set; } = "";
    }
}
