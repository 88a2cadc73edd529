/*
 * Persistent scene loader. A single tagged instance survives scene changes and loads scenes in the
 * background while LoadingAnim is shown. Requests made while a load is running are ignored. The
 * named Load methods all go through LoadSceneAsync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneLoader : MonoBehaviour 
{
    public string[] levelNames;
    Dictionary<string, string> gameScenes;

    // Singleton for SceneManager for having an access anywhere
    public static SceneLoader instance = null;

    private bool sceneLoading = false;

	/// <summary>
	/// Awake() - Initialization method.
	/// </summary>
    void Awake()
    {
        // The count includes this object, so more than one means another loader already exists. In
        // that case this copy destroys itself before touching instance.
        if (GameObject.FindGameObjectsWithTag("SceneLoader").Length > 1)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(this.gameObject);

        // Initialize Game Scenes
        gameScenes = new Dictionary<string, string>();
        // Each level name maps to itself; a repeated name in levelNames makes Add throw.
        foreach(string id in levelNames)
            gameScenes.Add(id, id);
    }

    /// <summary>
    /// Cleaning up singleton reference  
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    //-----------------------------------------------------------------------------------------
    // PUBLIC METHODS
    //-----------------------------------------------------------------------------------------

    /// <summary>
    /// Starts loading the given scene asynchronously.
    /// </summary>
    public void LoadSceneAsync(string sceneName)
    {
        if(!sceneLoading)
            StartCoroutine(LoadScene(sceneName));
    }

    public void LoadMainScreen()
    {
        LoadSceneAsync("MainScreen");
    }

    public void LoadAvatarCustomization()
    {
        LoadSceneAsync("AvatarCustomization");
    }

    public void LoadStore()
    {
        LoadSceneAsync("Store");
    }

    //-----------------------------------------------------------------------------------------
    // PRIVATE METHODS
    //-----------------------------------------------------------------------------------------

    private IEnumerator LoadScene(string sceneName)
    {
        sceneLoading = true;

        LoadingAnim.instance.Show();

        AsyncOperation asyncOp = Application.LoadLevelAsync(sceneName);
        // While activation is held back, Unity stops progress at 0.9, so the loop waits for that
        // point before letting the scene switch.
        asyncOp.allowSceneActivation = false;

        while (asyncOp.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }

        asyncOp.allowSceneActivation = true;
        
        // The flag is cleared and the animation hidden right after activation is allowed, without
        // waiting for the new scene to finish switching in.
        sceneLoading = false;

        LoadingAnim.instance.Hide();
    }

}
