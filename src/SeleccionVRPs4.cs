/*
 * Clears leftover manager objects from earlier scenes, then waits for Return to choose non-VR play
 * and load the next scene. Start turns XR off and destroys each named object it finds, plus the
 * GameManager singleton's object. Update sets the choice on Return, and the cargandoEscena flag
 * lets the loading coroutine start only once. The coroutine yields on the camera call before
 * asking LoadingCamera to load Escenasofa.
 */
using UnityEngine;
using System.Collections;

public class SeleccionVRPs4 : MonoBehaviour
{
    private int[] handles;

    private bool seleccionadoAlgo;
    /// <summary>
    /// Set once loading begins, so later frames where seleccionadoAlgo is still true start no
    /// second coroutine.
    /// </summary>
    private bool cargandoEscena;

    private void Start()
    {
        LoadingCamera.instance.DesactivarCamaraNegraAsync();
        UnityEngine.XR.XRSettings.enabled = false;
        seleccionadoAlgo = false;
        handles = new int[4];
        GameObject _levelLoadObject = GameObject.Find("LevelLoad");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("EventosEspecialesManager");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("PlayerProgreso");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }

        _levelLoadObject = GameObject.Find("ManagerSonidos");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("InputManager");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("AssetBundles");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("DestruirAlIrmeDeLaEscena");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        _levelLoadObject = GameObject.Find("ManagerSonidos");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }

        _levelLoadObject = GameObject.Find("GameManager");
        if (_levelLoadObject)
        {
            Destroy(_levelLoadObject);
        }
        // Also covers a GameManager instance whose object the name lookup above did not find.
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Config.juegoSinVR = true;

            seleccionadoAlgo = true;
        }

        if (seleccionadoAlgo&&!cargandoEscena)
        {
            cargandoEscena = true;
            StartCoroutine(CorrutinaCargarEscena());
        }
    }

    IEnumerator CorrutinaCargarEscena()
    {
        // Yields on what the camera call returns, so the scene load is requested only after that.
        yield return LoadingCamera.instance.DesactivarCamaraNegraAsync();
        LoadingCamera.instance.CargarEscena("Escenasofa", false);
    }
}
