using UnityEngine;

public static partial class Scenes
{
    /// <summary>The looks of GamePlay (job 40): randomised materials, textures, sprites, material order, cull distances.</summary>
    static void GamePlayLooks(Transform root, Camera camera) { }
}
