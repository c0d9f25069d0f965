/*
 * Adds decorative objects under a Looks child of the given root. It configures their
 * random-appearance components with placeholder materials, textures and sprites, then adds a
 * per-layer cull distance to the camera. LooksTextures makes one named 256×256 texture for each
 * variant name.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The looks of GamePlay (job 40), under ROOT/Looks: Buoy (RandomTextureAssigner on _BaseMap),
    /// Hut (RandomMaterialAssigner: Roof on _BaseMap, Wall on _MainTex), Trees/Tree_0..2 (BatchRandomTextureSync
    /// on Trees: Leaves on _BaseMap, Tree_0 the source), Cloud (SpriteRenderer, RandomSpriteGenerator),
    /// Flag (MaterialOrderEnsurer: Trim, Cloth with Trim the target); SetLayerCullDistances on the camera for
    /// layer 8 "3DObject" at 80 m.
    /// </summary>
    static void GamePlayLooks(Transform root, Camera camera)
    {
        Transform looks = Kit.Obj("Looks", root).transform;

        var buoy = Kit.Add<MeshRenderer>("Buoy", looks);
        buoy.sharedMaterials = new[] { new Material("BuoyPaint") };
        buoy.gameObject.AddComponent<RandomTextureAssigner>().textureVariants =
            LooksTextures("Buoy_Red", "Buoy_Yellow", "Buoy_Striped");

        var hut = Kit.Add<MeshRenderer>("Hut", looks);
        hut.sharedMaterials = new[] { new Material("Roof"), new Material("Wall") };
        // Each configuration names one of the hut's two materials and its own texture property.
        hut.gameObject.AddComponent<RandomMaterialAssigner>().configurations = new[]
        {
            new RandomMaterialAssigner.MaterialConfig { targetMaterialName = "Roof", texturePropertyName = "_BaseMap", textureVariants = LooksTextures("Roof_Thatch", "Roof_Tin") },
            new RandomMaterialAssigner.MaterialConfig { targetMaterialName = "Wall", texturePropertyName = "_MainTex", textureVariants = LooksTextures("Wall_Bamboo", "Wall_Plank", "Wall_Brick") },
        };

        Transform trees = Kit.Obj("Trees", looks).transform;
        // All three trees share these two Material instances. The batch component lists every tree
        // as a target.
        Material leaves = new Material("Leaves"), bark = new Material("Bark");
        var batch = trees.gameObject.AddComponent<BatchRandomTextureSync>();
        // The array has three slots, matching the loop that fills them.
        batch.targetObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            var tree = Kit.Add<MeshRenderer>("Tree_" + i, trees);
            tree.sharedMaterials = new[] { leaves, bark };
            batch.targetObjects[i] = tree.gameObject;
        }
        batch.configurations = new[]
        {
            new BatchRandomTextureSync.MaterialConfig { targetMaterialName = "Leaves", texturePropertyName = "_BaseMap", textureVariants = LooksTextures("Leaves_Green", "Leaves_Autumn", "Leaves_Dry") },
        };

        var cloud = Kit.Add<SpriteRenderer>("Cloud", looks);
        cloud.gameObject.AddComponent<RandomSpriteGenerator>().possibleSprites =
            new[] { Kit.Sprite("Cloud_Small"), Kit.Sprite("Cloud_Big"), Kit.Sprite("Cloud_Long") };

        var flag = Kit.Add<MeshRenderer>("Flag", looks);
        Material trim = new Material("Trim");
        // At setup, Trim is element 0 and Cloth is element 1.
        flag.sharedMaterials = new[] { trim, new Material("Cloth") };
        var order = flag.gameObject.AddComponent<MaterialOrderEnsurer>();
        order.targetRenderer = flag;
        order.targetMaterialForElement1 = trim;

        // The project's Tags and Layers: layer 8 is "3DObject".
        LayerMask.SetLayerName(8, "3DObject");
        // Layer 8 is named before this component, which refers to it by name, is added.
        var cull = camera.gameObject.AddComponent<SetLayerCullDistances>();
        cull.targetLayerName = "3DObject";
        cull.cullDistance = 80f;
    }

    /// <summary>
    /// Returns one blank 256×256 texture for each name, in order. With no names, the array is
    /// empty.
    /// </summary>
    static Texture2D[] LooksTextures(params string[] names)
    {
        var textures = new Texture2D[names.Length];
        for (int i = 0; i < names.Length; i++) textures[i] = new Texture2D(256, 256) { name = names[i] };
        return textures;
    }
}
