using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene in the background on its own hidden object, which survives the load, reports the
/// progress and calls back once the scene is in, then removes itself.
/// </summary>
public class LoadAssetBundle : MonoBehaviour
{
    public static LoadAssetBundle LoadScene(string scene, bool additive, Action<float> progress, Action done)
    {
        GameObject runner = new GameObject("LoadAssetBundle");
        DontDestroyOnLoad(runner);
        LoadAssetBundle loader = runner.AddComponent<LoadAssetBundle>();
        loader.StartCoroutine(loader.loadScene(scene, additive, progress, done));
        return loader;
    }

    IEnumerator loadScene(string scene, bool additive, Action<float> progress, Action done)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);

        while (!operation.isDone)
        {
            if (progress != null)
                progress(operation.progress);
            yield return null;
        }

        if (progress != null)
            progress(1f);
        if (done != null)
            done();

        Destroy(gameObject);
    }
}
