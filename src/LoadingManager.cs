/*
 * Drives the loading scene by running each RegistryLoader prefab one at a time, in shuffled order,
 * while scene 1 loads in the background. Each loader's OnAssetsLoaded clears a flag that the
 * coroutine polls every frame. After the last loader and the scene load both finish, the scene is
 * allowed to activate.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
    public RegistryLoader[] loaders;
    public UILabel label;

    private AsyncOperation levelLoad;
    private bool waitForCompletion;

    private void Start()
    {
        Registry.Poke();

        StartCoroutine(LoadAsset());

        // -1 is SleepTimeout.NeverSleep, which keeps the screen awake while loading.
        Screen.sleepTimeout = -1;
    }

    IEnumerator LoadAsset()
    {
        // Guards against starting a second load.
        if (levelLoad != null)
        {
            yield break;
        }

        // Shuffles the loaders by a random key each, so each start loads content in a different
        // order.
        loaders = loaders.OrderBy(l => UnityEngine.Random.value).ToArray();
        levelLoad = Application.LoadLevelAsync(1);
        // With activation held back, Unity stops the reported progress at 0.9, which the wait
        // below checks for.
        levelLoad.allowSceneActivation = false;

        foreach (var loader in loaders)
        {
            var loaderInstance = Instantiate(loader as UnityEngine.Object) as RegistryLoader;

            if (label != null)
            {
                label.text = LocalizationService.GetString(loaderInstance.loadMessage).ToUpper();
            }

            loaderInstance.OnAssetsLoaded += HandleLoaderComplete;

            // Set before Load so that a loader finishing inside Load still clears it.
            waitForCompletion = true;

            loaderInstance.Load();

            while (waitForCompletion)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (label != null)
        {
            label.text = LocalizationService.GetString("loaderCompleting").ToUpper();
        }

        while (levelLoad.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }

        levelLoad.allowSceneActivation = true;
    }

    private void HandleLoaderComplete()
    {
        waitForCompletion = false;
    }
}
