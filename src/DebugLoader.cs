/*
 * Instantiates its debug prefabs and marketing prefabs under its own transform the first time
 * debug content is toggled. Awake stores a static instance, so the static ToggleDebugContent and
 * Show can reach it. Each toggle flips the show flag and activates or deactivates the debug
 * instances only; marketing instances are created at the same time but never toggled.
 */
using UnityEngine;

public class DebugLoader : MonoBehaviour
{
    public GameObject[] prefabsToLoad;
    public GameObject[] marketingPrefabs;

    bool _started;
    bool _instantiated;

    static DebugLoader _instance;

    GameObject[] _prefabInstances;
    bool _show;
    bool _waitingForStaleTouch = true;

    public static bool Show
    {
        get
        {
            return _instance._show;
        }
    }

    void Awake()
    {
        // A second instance logs an error but still replaces the static reference, so the most
        // recently awakened one is used.
        if (_instance != null && _instance != this)
        {
            Debug.LogErrorFormat("More than one DebugLoader instance!");
        }

        _instance = this;
    }

    public static void ToggleDebugContent()
    {
        _instance.ToggleDebugContentPrivate();
    }

    void InstantiateMarketingPrefabs()
    {
        for (int i = 0; i < marketingPrefabs.Length; i++)
        {
            InstantiateAndParent(marketingPrefabs[i]);
        }
    }

    void ToggleDebugContentPrivate()
    {
        // Instantiation waits for the first toggle and happens once; later toggles only change
        // visibility.
        if (!_instantiated)
        {
            _instantiated = true;
            InstantiateDebugObjects();
            InstantiateMarketingPrefabs();
        }

        _show = !_show;
        for (int i = 0; i < _prefabInstances.Length; ++i)
        {
            _prefabInstances[i].SetActive(_show);
        }
    }

    void InstantiateDebugObjects()
    {
        _prefabInstances = new GameObject[prefabsToLoad.Length];
        for (int i = 0; i < prefabsToLoad.Length; i++)
        {
            _prefabInstances[i] = InstantiateAndParent(prefabsToLoad[i]);
        }
    }

    GameObject InstantiateAndParent(GameObject prefab)
    {
        GameObject prefabInstance = GameObject.Instantiate(prefab);
        prefabInstance.transform.parent = transform;
        return prefabInstance;
    }
}
