// Part of the Unity engine stand-in: UnityEngine.Assertions (the game imports the namespace but calls nothing in it).
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
