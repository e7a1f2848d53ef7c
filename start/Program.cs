// The start: does what the engine does when the game starts, and no more. It loads the first scene, the input-device
// choice, creating its objects (the scene's managers, then ControladorSofaPc) with blank placeholders for the scene
// references they read, and runs the frame loop. Each line on standard input is a KeyCode name pressed for one frame,
// after which the game runs for a second; an empty line lets a second pass. End of input or Application.Quit ends the run.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const string PrimeraEscena = "EscenaSofa_Pc";

    // The first scene's objects, in the order the scene holds them: the persistent managers first, then the input-device choice.
    static readonly string[] ObjetosEscena =
    {
        "ManagerCalidad", "LoadingCamera", "Progreso.DataController", "InputManager", "ManagerSonidos",
        "AssetsBundlesManager", "IGSteamManager", "Progreso.PlayerProgreso", "GameManager", "ControladorSofaPc",
    };

    const int FramesPorLinea = 50;

    static int Main()
    {
        SceneManager.LoadScene(PrimeraEscena);
        var juego = typeof(WaitsForCorutines).Assembly;
        foreach (var nombre in ObjetosEscena)
        {
            var tipo = juego.GetType(nombre);
            if (tipo == null) { Console.WriteLine("[Start] " + nombre + " is not in the build"); continue; }
            Engine.CreateSceneObject(tipo.Name, tipo);
        }
        ObjetosConNombre();
        Correr(FramesPorLinea * 4); // the scene's own start-up: its fade-in and first device check take about three seconds
        string linea;
        while (!Engine.QuitRequested && (linea = Console.ReadLine()) != null)
        {
            linea = linea.Trim();
            if (linea.Length > 0)
            {
                if (Enum.TryParse(linea, true, out KeyCode tecla)) Engine.PressKey(tecla);
                else Console.WriteLine("[Start] not a KeyCode: " + linea);
            }
            Correr(FramesPorLinea);
        }
        return 0;
    }

    // What the scene file holds besides the scripts: the objects the code finds by name or path, and the panels it keeps hidden until it shows them.
    static void ObjetosConNombre()
    {
        var camara = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
        camara.transform.SetParent(Ruta(null, "EscenaSofa/CamaraSofa"), false);
        Ruta(null, "EscenaSofa/Pilotos");
        var gm = UnityEngine.Object.FindObjectOfType<GameManager>().transform;
        foreach (var ruta in new[] { "helper-conduccion", "helper-rebufo", "helper-volantedios", "helper-offsetindicador", "helper-offsetVolanteDiosEnPuntoAnclajeKart", "puntoCamaraiRDS-Maxi", "puntoCamaraiRDS-Normal", "offset-ik-manovolante-izda", "offset-ik-manovolante-dcha" })
            Ruta(gm, "offsets/" + ruta);
        var sofa = UnityEngine.Object.FindObjectOfType<ControladorSofaPc>();
        sofa.name = "ControladorSofa"; // the name PanelesVolanteSofa finds it by
        sofa.controlesJugadorSofa = null; // added by the code for a VR headset, empty in the scene
        foreach (var panel in new[] { sofa.canvasSeleccionJoystick, sofa.canvasSeleccionRotacion, sofa.panelesVolante, sofa.mensajeAlertaMandos, sofa.mensajeMailNoVR, sofa.mensajeMailVR, sofa.panelArcade, sofa.escenaTracker })
            panel.SetActive(false);
        foreach (var mensaje in new[] { sofa.mensajeMailNoVR, sofa.mensajeMailVR })
        {
            Ruta(mensaje.transform, "Pedir");
            Ruta(mensaje.transform, "Enviado").gameObject.SetActive(false);
        }
    }

    // Finds the path under the parent (or from the scene root), creating the blank objects it lacks.
    static Transform Ruta(Transform padre, string ruta)
    {
        foreach (var nombre in ruta.Split('/'))
        {
            var hijo = padre ? padre.Find(nombre) : GameObject.Find("/" + nombre)?.transform;
            if (!hijo) { hijo = new GameObject(nombre).transform; hijo.SetParent(padre, false); }
            padre = hijo;
        }
        return padre;
    }

    static void Correr(int frames)
    {
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step();
    }
}
