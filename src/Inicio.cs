/*
 * Boots the game. It seeds the random generator from the current time and registers the Photon
 * custom types. It then loads two asset bundles one after the other and caches each one with
 * AssetsBundlesManager. Next it checks a wheel for force feedback when needed, and sets Photon's
 * offline mode from the configured game mode. Last it starts loading the launcher scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class Inicio : MonoBehaviour
{
    public TipoPartida tipoPartida;

    public static int semilla;

    private AssetBundleCreateRequest requestActual;
    int bundlesCargados;

    WaitForSeconds esperaCacheo = WaitsForCorutines.dameEspera(0.2f);
    WaitForSeconds esperaInitKinect = WaitsForCorutines.dameEspera(0.1f);
    // Use this for initialization
    System.Collections.IEnumerator Start()
    {
        // Waits one frame, so other objects' Awake and Start run before the singletons below are
        // used.
        yield return null;

        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // Seconds since 1970 UTC, cast to int, are kept in the static field so other code can
        // reuse the same seed.
        Inicio.semilla = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

        if(Debugs.logs)
            Debug.Log("***init random <start>" + Inicio.semilla);
        UnityEngine.Random.InitState(Inicio.semilla);

        HelperCustomTypesPhoton.RegistrarTipos();

        if (Config.juegoSinVR)
        {
            XRSettings.enabled = false;
        }

        requestActual = AssetBundle.LoadFromFileAsync(AssetsBundlesManager.instance.PathAssetBundles() + "dinamicas");
        // Yielding the request suspends until the file load finishes, so assetBundle is ready on
        // the next line.
        yield return requestActual;
        AssetsBundlesManager.instance.CachearBundle("dinamicas", requestActual.assetBundle);
        bundlesCargados += 1;
        requestActual = null;

        // A short pause between the two bundle loads.
        yield return esperaCacheo;

        requestActual = AssetBundle.LoadFromFileAsync(AssetsBundlesManager.instance.PathAssetBundles() + "comunescircuitos");
        yield return requestActual;
        AssetsBundlesManager.instance.CachearBundle("comunescircuitos", requestActual.assetBundle);
        bundlesCargados += 1;
        requestActual = null;
        
        // The force-feedback check runs only when the wheel is flagged as lacking it, after both
        // bundles are cached.
        if (InputManager.instance.forceController.casoDeVolanteSinFFB)
        {
            InputManager.instance.forceController.ComprobarSiEsVolanteFFB();
        }


        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            this.tipoPartida = TipoPartida.online;
        }
        else
        {
            this.tipoPartida = TipoPartida.offline;
        }

        // Both cases start the same scene load and differ only in PhotonNetwork.offlineMode, which
        // must be set before the load begins.
        switch (this.tipoPartida)
        {
            case TipoPartida.offline:
                PhotonNetwork.offlineMode = true;
                StartCoroutine(CargarEscena());
                break;
            case TipoPartida.online:
                PhotonNetwork.offlineMode = false;
                StartCoroutine(CargarEscena());
                break;
        }
    }

    System.Collections.IEnumerator CargarEscena()
    {
        // Waits one more frame before asking LoadingCamera to load "Circuito-Launcher".
        yield return null;
        LoadingCamera.instance.CargarEscena("Circuito-Launcher", false);
    }

    public enum TipoPartida
    {
        offline,
        online
    }

}
