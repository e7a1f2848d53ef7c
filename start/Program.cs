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
        "AssetsBundlesManager", "GameManager", "ControladorSofaPc",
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
        Correr(FramesPorLinea * 3);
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

    static void Correr(int frames)
    {
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step();
    }
}
