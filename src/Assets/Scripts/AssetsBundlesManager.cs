/*
 * Keeps one persistent manager that loads, caches and releases AssetBundles by name and caches
 * prefabs loaded from Resources. Bundles come in through ObtenerBundle, which reads a file from
 * the path given by PathAssetBundles, or through CachearBundle with a bundle loaded elsewhere.
 * Both store the bundle in bundlesActuales, which ObtenerRecurso, ObtenerRecursoYSubRecursos and
 * RecursosDisponibles read and DescachearBundle empties. Prefabs go through a separate dictionary
 * keyed by resource name, filled in Start and on demand by ObtenerPrefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetsBundlesManager : MonoBehaviour
{
    public static AssetsBundlesManager instance;

    /// <summary>
    /// Loaded bundles keyed by the name they were requested or cached under; a name appears at most
    /// once because every add first checks for it.
    /// </summary>
    public Dictionary<string, AssetBundle> bundlesActuales = new Dictionary<string, AssetBundle>();

    private Dictionary<string, GameObject> diccionarioPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Returns the named asset together with its sub-assets, or null with an error logged when the
    /// bundle is not in bundlesActuales.
    /// </summary>
    public T[] ObtenerRecursoYSubRecursos<T>(string nombreBundle, string nombreRecurso) where T : UnityEngine.Object
    {
        if (bundlesActuales.ContainsKey(nombreBundle))
        {
            T[] recurso = bundlesActuales[nombreBundle].LoadAssetWithSubAssets<T>(nombreRecurso);

            if (recurso == null)
            {
                Debug.LogError("[ERROR] No se ha obtenido el recurso:" + nombreRecurso);
            }
            return recurso;
        }
        else
        {
            Debug.LogError("[ERROR] Bundle no cargado en memoria:" + nombreBundle);
            return null;
        }
    }

    void Awake()
    {
        // Detaching first makes this a root object, since Unity only keeps root objects alive
        // across scene loads with DontDestroyOnLoad.
        transform.SetParent(null);

        // A second copy (for example one placed in a later scene) destroys its own GameObject, so
        // instance keeps pointing at the first.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(this);
    }

    public const string kNombreBundleDinamicas = "dinamicas";    

    public GameObject ObtenerPrefab(string nombreBundle, string nombreRecurso)
    {        
        GameObject prefab = null;

        // The lookup uses nombreRecurso alone, and the prefab comes from Resources, not from any
        // entry in bundlesActuales.
        if (!diccionarioPrefabs.TryGetValue(nombreRecurso, out prefab))
        {
            diccionarioPrefabs.Add(nombreRecurso, Resources.Load(nombreRecurso) as GameObject);

            diccionarioPrefabs.TryGetValue(nombreRecurso, out prefab);
        }
        
        // Each call returns a new instance; the cached prefab itself is never handed out.
        return Instantiate(prefab);        
    }

    public void AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar(string nombreRecurso)
    {
        // Names already cached are skipped, so calling this repeatedly for the same name costs one
        // Resources.Load at most.
        if (!diccionarioPrefabs.ContainsKey(nombreRecurso))
        {
            diccionarioPrefabs.Add(nombreRecurso, Resources.Load(nombreRecurso) as GameObject);            
        }
    }

    void Start()
    {
        // Preloading these names means the first ObtenerPrefab call for each of them does not have
        // to load from Resources.
        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("martillo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MisilPlatano");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("Misil");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("gallina");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("Explosion_V2");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("iceCube");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("Bomba");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("Hielo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("platano");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MonoHieloEscudo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MonoMartilloEscudo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MonoPlatanoEscudo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MonoPlatilloEscudo");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("MonoPlatilloEscudoConPhoton");

        AñadirRecursosImportantesAlDiccionarioAntesDeInstanciar("BombaSoyLaBomba");
    }  

    public T ObtenerRecurso<T>(string nombreBundle, string nombreRecurso) where T : UnityEngine.Object
    {
        if (bundlesActuales.ContainsKey(nombreBundle))
        {
            T recurso = bundlesActuales[nombreBundle].LoadAsset<T>(nombreRecurso);

            if (recurso == null)
            {
                Debug.LogError("[ERROR] No se ha obtenido el recurso:" + nombreRecurso);
            }

            return recurso;
        }
        else
        {
            Debug.LogError("[ERROR] Bundle no cargado en memoria:" + nombreBundle);
            return null;
        }
    }  
    
    public void CachearBundle(string nombreBundle, AssetBundle myLoadedAssetBundle)
    {
        // If the name is already cached, the existing bundle is kept and the new one is not added.
        if (bundlesActuales.ContainsKey(nombreBundle))
        {
            Debug.LogError("[ERROR] Ya está cacheado el bundle: " + nombreBundle);
            return;
        }

        if (myLoadedAssetBundle == null)
        {
            Debug.LogError("[ERROR] Bundle por parámetro es null ?!: " + nombreBundle);
            return;
        }
        bundlesActuales.Add(nombreBundle, myLoadedAssetBundle);
    }

    public string PathAssetBundles()
    {
        string assetBundlesPath = "";

        assetBundlesPath = System.IO.Path.Combine("Assets/StreamingAssets/AssetBundles_x64/");

        // The returned path ends in a slash because ObtenerBundle appends the bundle name directly
        // to it.
        assetBundlesPath = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles_switch/");        

        assetBundlesPath = assetBundlesPath.Replace("/rom:/", "rom:/");

        Debug.Log("Path AssetBundles: " + assetBundlesPath);

        return assetBundlesPath;
    }

    public bool RecursosDisponibles(string nombreBundle)
    {
        if (bundlesActuales.ContainsKey(nombreBundle))
        {
            return true;
        }
        return false;
    }

    public void ObtenerBundle(string nombreBundle, bool cachear = true)
    {
        if (bundlesActuales.ContainsKey(nombreBundle))
        {
            Debug.LogWarning("[ERROR] Ya está cacheado el bundle: " + nombreBundle);            
            return;
        }

        AssetBundle myLoadedAssetBundle;

        myLoadedAssetBundle = AssetBundle.LoadFromFile(PathAssetBundles() + nombreBundle);

        if (myLoadedAssetBundle == null)
        {
            Debug.LogError("[ERROR] No se ha encontrado el bundle: " + nombreBundle);            
            return;
        }
        // With cachear false the bundle is loaded and unloaded at once with false, so nothing is
        // kept in bundlesActuales.
        if (cachear)
        {
            bundlesActuales.Add(nombreBundle, myLoadedAssetBundle);
        }
        else
        {
            myLoadedAssetBundle.Unload(false);
        }
    }

    public void DescachearBundle(string nombreBundle, bool unloadAllLoadedObjects = false)
    {
        if (!bundlesActuales.ContainsKey(nombreBundle))
        {
            Debug.LogWarning("[ERROR] NO tenemos cacheado el bundle: " + nombreBundle);
            return;
        }

        // Passing true also destroys objects already loaded from this bundle; false leaves them in
        // memory.
        bundlesActuales[nombreBundle].Unload(unloadAllLoadedObjects);
        bundlesActuales.Remove(nombreBundle);        
    }
}
