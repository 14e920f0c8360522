// Stand-in of the Unity engine written for this project: scene loading through the builders registered with Host.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
