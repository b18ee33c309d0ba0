/*
 * Tracks which scenes are loaded and loads or unloads them through Unity's SceneManager, either at
 * once or in coroutines with an optional delay. A first-time load records the previous and current
 * scene names, and loads raise NextSceneLoaded while unloads raise PreviousSceneUnloaded. Every
 * load or unload also adds or removes the name in a list and sets a flag. Update then rebuilds a
 * '|'-joined string of those names once per frame in SaveScenceInfo. The coroutines run on this
 * singleton, so it must stay active while a load or unload is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController :Singleton<SceneController>{
    [SerializeField]
    private string lastSceneName;
    [SerializeField]
    private string currentSceneName;

    string loadingSceneName;

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without checking for
    /// subscribers.
    /// </summary>
    public event System.EventHandler NextSceneLoaded = delegate
    {
    };

    public event System.EventHandler PreviousSceneUnloaded = delegate
    {
    };

    /// <summary>
    /// The separator used both to split a stored list of names in GetScenceInfo and to join the
    /// names in SaveScenceInfo.
    /// </summary>
    readonly char[] separatorSymbol = new char[] { '|' };
    const string sceneInfoKey = "SceneInfo";

    private bool sceneChangeFlag = false;
    /// <summary>
    /// A name is added on each load request and removed on each unload. A name requested twice
    /// appears twice, and Remove drops only the first match.
    /// </summary>
    List<string> needSceneArray = new List<string>();
    public string CurrentSceneName { get => currentSceneName; }
    public string LastSceneName { get => lastSceneName; }

    // Use this for initialization
    void Start()
    {
        // Both names start as "Scene 1", so asking for that scene first takes the reload branch of
        // LoadScene or LoadSceneAsync.
        lastSceneName = "Scene 1";
        currentSceneName = "Scene 1";
    }
    void Update()
    {
        // Changes from several calls in one frame are written only once, on the next Update.
        if(sceneChangeFlag == true)
        {
            SaveScenceInfo();
            sceneChangeFlag = false;
        }
       
    }
    protected void LoadSceneAdditive(string sceneName)
    {
    }
    public void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        Scene sceneToLoad = SceneManager.GetSceneByName(sceneName);

        Singleton<SceneController>.Instance.addLoadedSceneName(sceneName);

        //load the scene if that scene hasn't been loaded yet
        if (!sceneToLoad.isLoaded && sceneName != currentSceneName)
        {
            // Only a first-time load moves currentSceneName into lastSceneName; the reload branch
            // leaves both names unchanged.
            Singleton<SceneController>.Instance.recordNewScene(sceneName);
            SceneManager.LoadScene(sceneName, mode);
        }
        //if the scene has already been loaded, unload it first then load it again
        else
        {
            // The unload runs through a coroutine with no delay, so its
            // SceneManager.UnloadSceneAsync call is made before the LoadScene call below.
            Singleton<SceneController>.Instance.UnloadSceneAsync(sceneName);
            SceneManager.LoadScene(sceneName, mode);
        }
        // This is raised as soon as the load is requested, although SceneManager.LoadScene
        // finishes the load on a later frame.
        NextSceneLoaded(this, new System.EventArgs());
    }
    public void LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single, UIComponent.FadeCallback cb = null, float delay = 0f)
    {
        Scene sceneToLoad = SceneManager.GetSceneByName(sceneName);

        addLoadedSceneName(sceneName);

        //load the scene if that scene hasn't been loaded yet
        if (!sceneToLoad.isLoaded && sceneName != currentSceneName)
        {
            recordNewScene(sceneName);
            StartCoroutine(loadSceneAsyncCoroutine(sceneName, mode, delay, cb));
        }

        //if the scene has already been loaded, unload it first then load it again
        else
        {
            UnloadSceneAsync(sceneName);
            StartCoroutine(loadSceneAsyncCoroutine(sceneName, mode, delay, cb));
        }
    }

    public void UnloadSceneAsync(string sceneName, float delay = 0f)
    {
        // The unload starts only when the lookup yields a name. The name leaves the list at once,
        // before the unload finishes.
        if (SceneManager.GetSceneByName(sceneName).name != null)//scene that to unload was loaded
        {
            StartCoroutine(unloadSceneAsyncCoroutine(sceneName, delay));
            removeLoadedSceneName(sceneName);
        }
    }
    public void UnloadSceneAsync(int buildIndex, float delay = 0f)
    {
        if (SceneManager.GetSceneByBuildIndex(buildIndex).name != null)
        {
            StartCoroutine(unloadSceneAsyncCoroutine(buildIndex, delay));
            removeLoadedSceneName(SceneManager.GetSceneByBuildIndex(buildIndex).name);
        }
    }

    public void GetScenceInfo()
    {
        // Empty entries are skipped, and each remaining name is loaded additively through
        // LoadSceneAsync.
        string[] names = PlayerPrefs.GetString(sceneInfoKey).Split(separatorSymbol);

        for (int i = 0; i < names.Length; i++)
        {
            if (names[i].CompareTo(System.String.Empty) != 0)
            {
                LoadSceneAsync(names[i], LoadSceneMode.Additive);

            }
        }

    }
    public void UnLoadAllScenes()
    {
        Scene[] allScenes = SceneManager.GetAllScenes();
        for (int i = 0; i < allScenes.Length; i++)
        {
            // Every scene except the one named "Persistent" is unloaded, each in its own coroutine
            // with no delay.
            if (allScenes[i].name.CompareTo("Persistent") != 0)
            {
                StartCoroutine(unloadSceneAsyncCoroutine(allScenes[i].name, 0f));
                removeLoadedSceneName(allScenes[i].name);
            }
        }
    }

    IEnumerator loadSceneAsyncCoroutine(string sceneName, LoadSceneMode mode, float delay, UIComponent.FadeCallback cb = null)
    {
        if (delay != 0f)
            yield return new WaitForSeconds(delay);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, mode);

        // The load is started before the priority is lowered, and the priority stays Low after
        // this coroutine ends.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        while (!asyncLoad.isDone)
        {
            loadingSceneName = sceneName;

            yield return null;
        }

        // The callback runs before NextSceneLoaded is raised and before the loaded scene becomes
        // the active scene.
        if (cb != null)
            cb();

        NextSceneLoaded(this, new System.EventArgs());
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

        loadingSceneName = System.String.Empty;

    }
    IEnumerator loadSceneAsyncCoroutine(int buildIndex, LoadSceneMode mode, float delay)
    {
        if (delay != 0f)
            yield return new WaitForSeconds(delay);

        // The Scene handle is taken from the build index before the load starts, and both
        // loadingSceneName and SetActiveScene use that handle.
        Scene sceneToLoad = SceneManager.GetSceneByBuildIndex(buildIndex);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(buildIndex, mode);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        while (!asyncLoad.isDone)
        {
            loadingSceneName = sceneToLoad.name;

            yield return null;
        }


        NextSceneLoaded(this, new System.EventArgs());
        SceneManager.SetActiveScene(sceneToLoad);

        loadingSceneName = System.String.Empty;

    }
    IEnumerator unloadSceneAsyncCoroutine(string sceneName, float delay)
    {
        if (delay != 0f)
            yield return new WaitForSeconds(delay);

        AsyncOperation asyncUnload = SceneManager.UnloadSceneAsync(sceneName);
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // When Unity returns no operation, the coroutine logs a warning and ends without raising
        // PreviousSceneUnloaded.
        if(asyncUnload == null)
        {
            Debug.LogWarning("unload scene: " + sceneName + " failed");
            yield break;
        }

        while (!asyncUnload.isDone)
        {
            yield return null;
        }

        PreviousSceneUnloaded(this, new System.EventArgs());

    }
    IEnumerator unloadSceneAsyncCoroutine(int buildIndex, float delay)
    {
        if (delay != 0f)
            yield return new WaitForSeconds(delay);

        AsyncOperation asyncUnload = SceneManager.UnloadSceneAsync(buildIndex);
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if(asyncUnload == null)
        {
            Debug.LogWarning("unload scene: " + buildIndex + " failed");
            yield break;
        }

        while (!asyncUnload.isDone)
        {
            yield return null;
        }

        PreviousSceneUnloaded(this, new System.EventArgs());

    }
    /// <summary>
    /// Example: with current "Scene 1", recording "Scene 2" gives last "Scene 1" and current "Scene
    /// 2".
    /// </summary>
    void recordNewScene(string currentSceneName)
    {
        lastSceneName = this.currentSceneName;
        this.currentSceneName = currentSceneName;
    }

    void addLoadedSceneName(string sceneName)
    {
        needSceneArray.Add(sceneName);
        sceneChangeFlag = true;
    }
    void removeLoadedSceneName(string sceneName)
    {
        needSceneArray.Remove(sceneName);
        sceneChangeFlag = true;
    }

    /// <summary>
    /// Joins the list in order with '|', adding the separator only once the string is not empty;
    /// for example, ["A", "B", "A"] gives "A|B|A".
    /// </summary>
    void SaveScenceInfo()
    {
        string keyScene = "";
        for (int i = 0; i < needSceneArray.Count; ++i)
        {
            keyScene += (keyScene.CompareTo(System.String.Empty) == 0 ? "" : "|") + needSceneArray[i];
        }
        PlayerPrefs.SetString(sceneInfoKey, keyScene);

    }
}
