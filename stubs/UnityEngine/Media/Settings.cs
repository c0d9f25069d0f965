// Stand-in for the Unity engine (not Unity's code): QualitySettings, Gizmos, Cursor and GUIUtility.
// Settings are kept in memory; Gizmos draw nothing.
namespace UnityEngine
{
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class QualitySettings
    {
        private sealed class Level
        {
            public string name;
            public int antiAliasing;
            public ShadowResolution shadowResolution;
            public int textureMipmapLimit;
        }

        private static Level[] levels;
        private static int current;

        static QualitySettings() => ResetToDefaults();

        // Host side: back to the six default levels with the last one (Ultra) active.
        public static void ResetToDefaults()
        {
            levels = new[]
            {
                new Level { name = "Very Low", antiAliasing = 0, shadowResolution = ShadowResolution.Low, textureMipmapLimit = 1 },
                new Level { name = "Low", antiAliasing = 0, shadowResolution = ShadowResolution.Low, textureMipmapLimit = 0 },
                new Level { name = "Medium", antiAliasing = 0, shadowResolution = ShadowResolution.Low, textureMipmapLimit = 0 },
                new Level { name = "High", antiAliasing = 2, shadowResolution = ShadowResolution.Medium, textureMipmapLimit = 0 },
                new Level { name = "Very High", antiAliasing = 4, shadowResolution = ShadowResolution.High, textureMipmapLimit = 0 },
                new Level { name = "Ultra", antiAliasing = 4, shadowResolution = ShadowResolution.High, textureMipmapLimit = 0 },
            };
            current = levels.Length - 1;
        }

        public static string[] names
        {
            get
            {
                var result = new string[levels.Length];
                for (int i = 0; i < levels.Length; i++) result[i] = levels[i].name;
                return result;
            }
        }

        public static int GetQualityLevel() => current;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        // Switching level brings in that level's settings; changes made below belong to the active level.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0 || index >= levels.Length)
            {
                Debug.LogWarning($"Quality level {index} does not exist.");
                return;
            }
            current = index;
        }

        public static int antiAliasing
        {
            get => levels[current].antiAliasing;
            set => levels[current].antiAliasing = value;
        }

        public static ShadowResolution shadowResolution
        {
            get => levels[current].shadowResolution;
            set => levels[current].shadowResolution = value;
        }

        public static int globalTextureMipmapLimit
        {
            get => levels[current].textureMipmapLimit;
            set => levels[current].textureMipmapLimit = value;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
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
