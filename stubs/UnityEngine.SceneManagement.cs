// Stand-in for Unity's scene loading, not the engine: the host builds each scene on sceneLoaded.
using System;

namespace UnityEngine.SceneManagement;

public static class SceneManager {
    public static event Action<string> sceneLoaded;
    static AsyncOperation loading;
    static string loadingName;

    public static AsyncOperation LoadSceneAsync(string sceneName) {
        loadingName = sceneName;
        return loading = new AsyncOperation();
    }

    // Progress rises to 0.9 over three frames; activation drops the scene and lets the host build the next.
    internal static void Tick() {
        if(loading == null)
            return;
        if(loading.progress < 0.9f || !loading.allowSceneActivation) {
            loading.progress = Math.Min(loading.progress + 0.3f, 0.9f);
            return;
        }
        loading = null;
        Engine.DropScene();
        sceneLoaded?.Invoke(loadingName);
    }
}
