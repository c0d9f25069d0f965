// The example host's scenes: each builder is registered by name with the engine stand-in and
// makes what Unity would load from the scene file (objects, components, Inspector values).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    /// <summary>The game server's base URL; it becomes ApiConfig's baseUrl.</summary>
    public static string ServerUrl;
    /// <summary>The one GameData asset every scene shares.</summary>
    public static GameData Data;
    /// <summary>The ItemAssetMapping asset; its entries match the server's item_object_id values 1-9.</summary>
    public static ItemAssetMapping Items;

    /// <summary>Launches the game: fresh engine, PlayerPrefs from the file, scenes registered, Splash loaded.</summary>
    public static void Start(string serverUrl, string prefsFile)
    {
        EngineHost.Reset();
        QualitySettings.ResetToDefaults();
        PlayerPrefs.FilePath = prefsFile;
        ServerUrl = serverUrl;
        Data = ScriptableObject.CreateInstance<GameData>();
        Data.name = "PlayerData";
        EngineHost.Build(() => Items = ItemMapping());

        EngineHost.RegisterScene("Splash", Splash);
        EngineHost.RegisterScene("Loading", Loading);
        EngineHost.RegisterScene("Auth", Auth);
        EngineHost.RegisterScene("MainMenu", MainMenu);
        EngineHost.RegisterScene("Shop", Shop);
        EngineHost.RegisterScene("GamePlay", GamePlay);
        EngineHost.RegisterScene("StoryMode", StoryMode);
        SceneManager.LoadScene("Splash");
        EngineHost.Step();
    }

    static ItemAssetMapping ItemMapping()
    {
        var mapping = ScriptableObject.CreateInstance<ItemAssetMapping>();
        mapping.name = "ItemAssetMapping";
        for (int id = 1; id <= 9; id++)
        {
            GameObject model = Kit.Obj("Model_" + id);
            model.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("ModelMaterial_" + id) };
            EngineHost.MakePrefab(model);
            mapping.mappings.Add(new ItemAssetMapping.ItemMapping
            {
                itemObjectId = id,
                item3DPrefab = model,
                skinMaterial = new Material("Skin_" + id),
                itemSprite = Kit.Sprite("ItemSprite_" + id),
            });
        }
        return mapping;
    }
}
