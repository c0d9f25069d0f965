/*
 * Tests the scenery components that randomise textures, materials and sprites, reorder a
 * renderer's materials and set camera cull distances. One fact loads the real GamePlay scene and
 * checks what each component left on its objects. The theories and the last fact instead build
 * small scenes with EngineHost.Reset and EngineHost.Build, step a frame so the components run
 * their start-up work, and then read the renderers and camera directly. Logs wraps the work, so
 * warnings and success lines written during start-up can be counted. The class does not derive
 * from GameTest, so exceptions logged during these tests are not collected by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>Job 40 (issue 11): the looks parts as GamePlay carries them, and their rules.</summary>
public class LooksTests
{
    /// <summary>
    /// Reads the texture that the material in one slot of the renderer holds under the given shader
    /// property name, for example slot 1 under _MainTex.
    /// </summary>
    static Texture Tex(Renderer r, int slot, string property) => r.sharedMaterials[slot].GetTexture(property);

    [Fact]
    public void Job40_GamePlayLooksRandomiseAndOrderMaterialsAndCullTheLayer()
    {
        Harness.Launch();
        List<string> logs = Logs(() => Harness.Do("scene GamePlay"));
        // Several objects may be named Looks; the one with a Buoy child is the scenery root that
        // every later relative path starts from. First throws if there is no such object.
        Transform looks = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == "Looks" && t.Find("Buoy") != null);
        GameObject Named(string path) => looks.Find(path).gameObject;
        Renderer R(string path) => Named(path).GetComponent<Renderer>();

        var buoy = Named("Buoy").GetComponent<RandomTextureAssigner>();
        Assert.Contains(Tex(R("Buoy"), 0, "_BaseMap"), buoy.textureVariants);
        // The load must also log some line beginning "Log: SUCCESS"; the test only checks the
        // prefix.
        Assert.Contains(logs, l => l.StartsWith("Log: SUCCESS"));

        // Each configuration is checked against its own slot and property: configuration 0 against
        // slot 0 under _BaseMap, and configuration 1 against slot 1 under _MainTex.
        var hut = Named("Hut").GetComponent<RandomMaterialAssigner>();
        Assert.Contains(Tex(R("Hut"), 0, "_BaseMap"), hut.configurations[0].textureVariants);
        Assert.Contains(Tex(R("Hut"), 1, "_MainTex"), hut.configurations[1].textureVariants);

        // Tree_0's material array is the reference. Tree_1 and Tree_2 must carry equal arrays, so
        // the batch sync picks one texture for the whole group, not one per tree.
        Material[] source = R("Trees/Tree_0").sharedMaterials;
        Assert.Contains(source[0].GetTexture("_BaseMap"), Named("Trees").GetComponent<BatchRandomTextureSync>().configurations[0].textureVariants);
        Assert.Equal(source, R("Trees/Tree_1").sharedMaterials);
        Assert.Equal(source, R("Trees/Tree_2").sharedMaterials);

        var cloud = Named("Cloud");
        Assert.Contains(cloud.GetComponent<SpriteRenderer>().sprite, cloud.GetComponent<RandomSpriteGenerator>().possibleSprites);

        var order = Named("Flag").GetComponent<MaterialOrderEnsurer>();
        // The call command finds the component by the full path that PathOf builds, runs the named
        // method and answers "called". Afterwards the Flag renderer must list Cloth then Trim.
        Assert.Equal("called", Harness.Do("call " + PathOf(order.gameObject) + " MaterialOrderEnsurer.EnsureTargetMaterialIsAtElement1"));
        Assert.Equal(new[] { "Cloth", "Trim" }, R("Flag").sharedMaterials.Select(m => m.name));

        var cull = UnityEngine.Object.FindObjectOfType<SetLayerCullDistances>();
        // The cull array is indexed by layer number, so the layer name is resolved first; the
        // entry there must equal the component's cullDistance.
        Assert.Equal(cull.cullDistance, cull.GetComponent<Camera>().layerCullDistances[LayerMask.NameToLayer(cull.targetLayerName)]);
    }

    /// <summary>
    /// Traced cases: "A" gets the target appended at index 1; "T,A" moves the target from 0 to 1;
    /// "A,T" stays as it is; "A,B" gets the target inserted at 1, pushing B to 2.
    /// </summary>
    [Theory]
    [InlineData("A", "A,T")]
    [InlineData("T,A", "A,T")]
    [InlineData("A,T", "A,T")]
    [InlineData("A,B", "A,T,B")]
    public void EnsurerPutsTargetAtElementOneOnceKeepingTheRestInOrder(string before, string after)
    {
        // Reset empties the engine, so the objects built below are the only ones the component can
        // see.
        EngineHost.Reset();
        var target = new Material("T");
        MaterialOrderEnsurer order = null;
        EngineHost.Build(() =>
        {
            var r = Kit.Add<MeshRenderer>("Flag");
            // RemoveEmptyEntries keeps a one-name string to a single slot. "T" maps to the shared
            // target instance, so Assert.Same below can tell a moved target from a new material
            // that has the same name.
            r.sharedMaterials = before.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => n == "T" ? target : new Material(n)).ToArray();
            order = r.gameObject.AddComponent<MaterialOrderEnsurer>();
            order.targetRenderer = r;
            order.targetMaterialForElement1 = target;
        });
        // Called directly with no frame step, so only this call can have changed the order.
        order.EnsureTargetMaterialIsAtElement1();
        Material[] result = order.targetRenderer.sharedMaterials;
        Assert.Equal(after, string.Join(",", result.Select(m => m.name)));
        Assert.Same(target, result[1]);
    }

    /// <summary>
    /// Case one names layer 8, so only index 8 gets 42 and no warning is logged. Case two uses a
    /// name no layer has, so one warning naming it is expected and every distance stays 0.
    /// </summary>
    [Theory]
    [InlineData("3DObject", 8, 0)]
    [InlineData("NoSuchLayer", -1, 1)]
    public void CullDistanceSetForKnownLayerWarnsForUnknown(string layer, int index, int warnings)
    {
        EngineHost.Reset();
        // Naming layer 8 lets NameToLayer resolve "3DObject" to 8; the unknown name has no match.
        LayerMask.SetLayerName(8, "3DObject");
        Camera cam = null;
        List<string> logs = Logs(() =>
        {
            EngineHost.Build(() =>
            {
                cam = Kit.Add<Camera>("Cam");
                var cull = cam.gameObject.AddComponent<SetLayerCullDistances>();
                cull.targetLayerName = layer;
                cull.cullDistance = 42f;
            });
            // One step lets the component's start-up run inside Logs before the distances are
            // read.
            EngineHost.Step();
        });
        float[] d = cam.layerCullDistances;
        Assert.Equal(warnings, logs.Count(l => l.StartsWith("Warning") && l.Contains(layer)));
        // Counts the non-zero entries: exactly one for the known layer and none for the unknown
        // one.
        Assert.Equal(index < 0 ? 0 : 1, d.Count(x => x != 0f));
        if (index >= 0) Assert.Equal(42f, d[index]);
    }

    [Fact]
    public void AssignersSkipMissingConfigsAndTouchOnlyTheirOwnObjects()
    {
        // The assigners must skip unusable configurations with a warning, change only their own
        // renderer's material instance and leave the shared asset and other renderers as they
        // were.
        EngineHost.Reset();
        var shared = new Material("Roof");
        var variant = new Texture2D(1, 1) { name = "V" };
        MeshRenderer hut = null, other = null, lone = null;
        List<string> logs = Logs(() =>
        {
            EngineHost.Build(() =>
            {
                hut = Kit.Add<MeshRenderer>("Hut");
                hut.sharedMaterials = new[] { shared };
                // Of the three configurations, Wall names a material the renderer lacks and the
                // first Roof one has no variants; the two expected warnings match these, and only
                // the _MainTex configuration should apply.
                hut.gameObject.AddComponent<RandomMaterialAssigner>().configurations = new[]
                {
                    new RandomMaterialAssigner.MaterialConfig { targetMaterialName = "Wall", texturePropertyName = "_BaseMap", textureVariants = new[] { variant } },
                    new RandomMaterialAssigner.MaterialConfig { targetMaterialName = "Roof", texturePropertyName = "_BaseMap", textureVariants = new Texture2D[0] },
                    new RandomMaterialAssigner.MaterialConfig { targetMaterialName = "Roof", texturePropertyName = "_MainTex", textureVariants = new[] { variant } },
                };
                // Other uses the same Roof asset but has no assigner, so it must still hold that
                // exact instance after Hut's assigner has run.
                other = Kit.Add<MeshRenderer>("Other");
                other.sharedMaterials = new[] { shared };
                lone = Kit.Add<MeshRenderer>("Lone");
                lone.sharedMaterials = new[] { new Material("Leaves") };
                var batch = lone.gameObject.AddComponent<BatchRandomTextureSync>();
                // The batch's target list holds only its own object.
                batch.targetObjects = new[] { lone.gameObject };
                batch.configurations = new[] { new BatchRandomTextureSync.MaterialConfig { targetMaterialName = "Leaves", texturePropertyName = "_BaseMap", textureVariants = new[] { variant } } };
            });
            EngineHost.Step();
        });
        // Counts only warnings with that exact prefix, so other log lines don't affect the count.
        Assert.Equal(2, logs.Count(l => l.StartsWith("Warning: Konfigurasi diabaikan")));
        Assert.Same(variant, hut.sharedMaterials[0].GetTexture("_MainTex"));
        // _BaseMap stays unset because the Roof configuration for it had an empty variant list and
        // was skipped.
        Assert.Null(hut.sharedMaterials[0].GetTexture("_BaseMap"));
        Assert.Null(shared.GetTexture("_MainTex"));                  // per-object instance, asset untouched
        Assert.Same(shared, other.sharedMaterials[0]);
        Assert.Same(variant, lone.sharedMaterials[0].GetTexture("_BaseMap")); // a batch of one still applies
    }
}

/// <summary>Job 41 (issue 11): GameData rules and the inventory lookups, as public calls.</summary>
public class GameDataRulesTests
{
    static GameData Fresh(out Func<int> events)
    {
        var data = ScriptableObject.CreateInstance<GameData>();
        int n = 0;
        data.OnDataChanged += () => n++;
        events = () => n;
        return data;
    }

    /// <summary>Harness.Post, asserting that the server answers success.</summary>
    static JsonElement Post(string endpoint, params (string, object)[] fields)
    {
        JsonElement json = Harness.Post(endpoint, fields);
        Assert.True(json.GetProperty("success").GetBoolean(), json.GetRawText());
        return json;
    }

    [Fact]
    public void Job41_RulesOnTheAssetAndLookupsAfterAPurchaseAndFetch()
    {
        GameData data = Fresh(out Func<int> events);
        data.ChangeCoin(-700);
        data.AddXP(40);
        data.UpdateHighScore(900);
        data.SetLevel(3);
        data.ApplyRaceRewards(120, 950);
        data.UpdateDiamondBalance(4);
        data.UpdateUsernameAndEmail("rower", "rower@x.id");
        Assert.Equal((120, 40, 950, 3, 4, "rower", "rower@x.id"), (data.coin, data.xp, data.high_score, data.level, data.diamond, data.username, data.email));
        Assert.Equal(7, events());

        Harness.Launch();
        string name = Harness.NewName();
        Post("register.php", ("username", name), ("email", name + "@x.id"), ("password", "pw123456"));
        int id = Post("login.php", ("username_or_email", name), ("password", "pw123456")).GetProperty("user_id").GetInt32();
        Post("purchase_item.php", ("user_id", id.ToString()), ("item_id", "1"), ("currency", "coin"), ("price", "300"));
        Post("purchase_item.php", ("user_id", id.ToString()), ("item_id", "4"), ("currency", "coin"), ("price", "200"));

        var inv = InventoryDataManager.Instance;
        Assert.False(inv.IsInventoryLoaded());
        Scenes.Data.id_user = id.ToString();
        inv.StartFetchInventory(true);
        for (int i = 0; i < 100 && !inv.IsInventoryLoaded(); i++) Harness.Wait(0.05f);
        Assert.True(inv.IsInventoryLoaded());
        Assert.True(inv.HasItem(1) && inv.HasItem(4) && !inv.HasItem(2));
        Assert.True(GameDataManager.Instance.IsItemInInventory(4));
        Assert.Equal(new[] { 1 }, inv.GetItemsByCategory(1).Select(i => i.item_id));
        Assert.Equal(new[] { 4 }, inv.GetItemsBySkinCategory(2).Select(i => i.item_id));
        Assert.Equal("Jalur Kuantan", inv.GetInventoryItemDetails(1).item_name);
        Assert.Null(inv.GetInventoryItemDetails(2));
        Assert.Contains("\"item_id\":4", PlayerPrefs.GetString("UserInventoryDataCache"));
    }

    [Theory]
    [InlineData(100, -150, 0)]
    [InlineData(100, 25, 125)]
    public void ChangeCoinNeverGoesBelowZeroAndAlwaysNotifies(int start, int amount, int expected)
    {
        GameData data = Fresh(out Func<int> events);
        data.coin = start;
        data.ChangeCoin(amount);
        Assert.Equal(expected, data.coin);
        Assert.Equal(1, events());
    }

    [Fact]
    public void XpHighScoreAndLevelNeverMoveTheWrongWayNorNotifyForNothing()
    {
        GameData data = Fresh(out Func<int> events);
        data.xp = 50; data.high_score = 500; data.level = 2;
        data.AddXP(0); data.AddXP(-10);
        data.UpdateHighScore(499); data.UpdateHighScore(500);
        data.SetLevel(0); data.SetLevel(-1); data.SetLevel(2);
        data.UpdateCoinBalance(data.coin); data.UpdateDiamondBalance(data.diamond);
        data.UpdateUsernameAndEmail("", null); data.UpdateUsernameAndEmail(data.username, data.email);
        Assert.Equal((50, 500, 2), (data.xp, data.high_score, data.level));
        Assert.Equal(0, events());

        data.UpdateUsernameAndEmail("only-name", "");
        Assert.Equal(("only-name", "player@game.com"), (data.username, data.email));
        Assert.Equal(1, events());
    }

    [Theory]
    [InlineData(120, 600, 620, 600, 1)]
    [InlineData(120, 100, 620, 500, 1)]
    [InlineData(0, 600, 500, 600, 1)]
    [InlineData(0, 400, 500, 500, 0)]
    public void ApplyRaceRewardsAddsCoinsRaisesHighScoreAndFiresAtMostOnce(int coin, int score, int expCoin, int expHigh, int expEvents)
    {
        GameData data = Fresh(out Func<int> events);
        data.high_score = 500;
        data.ApplyRaceRewards(coin, score);
        Assert.Equal((expCoin, expHigh, expEvents), (data.coin, data.high_score, events()));
    }

    [Fact]
    public void ResetDataRestoresDefaultsButKeepsIdentity()
    {
        GameData data = Fresh(out Func<int> events);
        (data.id_user, data.username, data.email, data.code_refferal) = ("7", "rower", "r@x.id", "ABC123");
        (data.level, data.xp, data.coin, data.diamond, data.high_score) = (9, 900, 5, 0, 4000);
        data.ResetData();
        Assert.Equal((1, 0, 500, 10, 0), (data.level, data.xp, data.coin, data.diamond, data.high_score));
        Assert.Equal(("7", "rower", "r@x.id", "ABC123"), (data.id_user, data.username, data.email, data.code_refferal));
        Assert.Equal(1, events());
    }

    static string Cache(params (int id, int cat, int skin)[] items) => JsonUtility.ToJson(new InventoryDataContainer(
        items.Select(i => new InventoryItem { item_id = i.id, category_id = i.cat, skin_category_id = i.skin, quantity = 1 }).ToList()));

    [Fact]
    public void CachedInventoryLookupsKeepDuplicatesInTheListButNotInTheIdSet()
    {
        string prefs = NewPrefsFile();
        PlayerPrefs.FilePath = prefs;
        PlayerPrefs.SetString("UserInventoryDataCache", Cache((51, 7, 4), (51, 7, 4), (2, 1, 1)));
        Harness.Launch(prefs);
        var inv = InventoryDataManager.Instance;
        Assert.True(inv.IsInventoryLoaded());
        Assert.Equal(2, inv.userInventoryItemIds.Count);
        Assert.Equal(3, inv.AllItems.Count);
        Assert.Equal(2, inv.GetItemsByCategory(7).Count);
        Assert.Empty(inv.GetItemsBySkinCategory(3));
        Assert.False(inv.HasItem(3));
    }

    [Theory]
    [InlineData("{\"items\":[]}", true)]
    [InlineData("{not json", false)]
    public void EmptyOrBrokenCacheLeavesInventoryUnloadedAndEmpty(string cache, bool keptKey)
    {
        string prefs = NewPrefsFile();
        PlayerPrefs.FilePath = prefs;
        PlayerPrefs.SetString("UserInventoryDataCache", cache);
        Harness.Launch(prefs);
        var inv = InventoryDataManager.Instance;
        Assert.False(inv.IsInventoryLoaded());
        Assert.NotNull(inv.GetItemsByCategory(1));
        Assert.Empty(inv.GetItemsByCategory(1));
        Assert.Equal(keptKey, PlayerPrefs.HasKey("UserInventoryDataCache"));

        List<string> logs = Logs(() => inv.StartFetchInventory(true)); // still DEFAULT_ID: refused
        Assert.Contains(logs, e => e.StartsWith("Error: ") && e.Contains("DEFAULT_ID"));
    }
}
