using UnityEngine;

public static partial class Scenes
{
    static void Splash() { }
    static void Loading() { }
    static void Auth() { }
}
