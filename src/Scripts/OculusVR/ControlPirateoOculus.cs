/*
 * Checks that the current user owns the app on Oculus builds. On every other platform it destroys
 * itself. The object survives scene loads while the asynchronous entitlement check runs. Success
 * marks the login in OculusNetworkManager and stores the user's ids there. Failure, or an
 * exception during start-up, shows canvasParaPirata over a black camera and quits four seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using UnityEngine.SceneManagement;

public class ControlPirateoOculus : MonoBehaviour {

    private void Start() {
        if (Config.plataforma != GameManager.PlataformaJuego.Oculus) {
            Destroy(gameObject);
            return;
        }
        // The object must outlive scene changes, because the entitlement and user callbacks can
        // arrive after a new scene has loaded.
        DontDestroyOnLoad(gameObject);
        try {
            Core.AsyncInitialize();
            Oculus.Platform.Entitlements.IsUserEntitledToApplication().OnComplete(ResultadoEntitlements);
        }
        catch (UnityException) {
            Pirata();
        }
    }

    public GameObject canvasParaPirata;

    IEnumerator SalDelJuegoEnUnRato() {
        yield return new WaitForSeconds(4.0f);
        UnityEngine.Application.Quit();
    }

    void ResultadoEntitlements(Message msg) {
        if (msg.IsError) {
            Pirata();
        }
        else {
            OculusNetworkManager.loginCorrecto = true;
            Debug.Log("You are entitled to use this app.");
            // The user ids are requested only after entitlement succeeds. If this call fails, it
            // only logs and leaves the ids unset.
            Oculus.Platform.Users.GetLoggedInUser().OnComplete(GetLoggedInUserCallback);
        }        
    }

    private void Pirata() {
        LoadingCamera.instance.negroCamaraGO.SetActive(true);
        LoadingCamera.instance.pararCorrutina = true;
        Debug.LogError("You are NOT entitled to use this app.");
        canvasParaPirata.SetActive(true);
        // Quitting waits four seconds so the canvas is visible first.
        StartCoroutine(SalDelJuegoEnUnRato());
    }

    void GetLoggedInUserCallback(Message<Oculus.Platform.Models.User> msg) {
        if (msg.IsError) {
            Debug.LogError("*** Login Oculus incorrecto... WTF?!");
            return;
        }
        OculusNetworkManager.m_myOculusID = msg.GetUser().OculusID;
        OculusNetworkManager.m_myID = msg.GetUser().ID;
    }
}
