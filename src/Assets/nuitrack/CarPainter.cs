/*
 * Keeps one painter for the scene that clears a car's ink canvas, lets matching HelperPainter
 * components paint it with the chosen accessory flags, and returns the car renderer's shared
 * material. Number textures for each side are loaded from Resources by team and digit, and the
 * team is chosen from the car's name. DameNumero reads numeroAPintar, which
 * DameMiMaterialConNumero stores from its argument. In editor mode, children stay active and a GUI
 * button resets every InkCanvas in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarPainter : MonoBehaviour
{
    public struct CochesYaInstanciadosPorCarPainter
    {
        public GameObject coche;
        public bool[] accesorios;
    }

    
    [Space(10)]
    [Header("Modo Editor")]
    [Space(2)]
    public bool modoEditor;
    public int numeroAPintar = 0;
    public int procesandoCoches;
    public int numCochesAProcesar;
    public int cochesProcesados;

    public Material materialResultado;
    /// <summary>
    /// Holds 30 slots, each starting with a null car and null flags.
    /// </summary>
    public CochesYaInstanciadosPorCarPainter[] cochesYaPintados = new CochesYaInstanciadosPorCarPainter[30];

    private List<HelperPainter> puntosPintura = new List<HelperPainter>();


    /// <summary>
    /// Set in Awake to the first CarPainter that wakes, so other code can reach the painter without
    /// a reference.
    /// </summary>
    public static CarPainter intance;

    void Awake()
    {
        // A later duplicate destroys its whole GameObject and returns early, so the first painter
        // is kept.
        if (intance != null && intance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        intance = this;
    }

    /// <summary>
    /// The right side shows the units digit and the left side shows the tens digit, capped at 9.
    /// For 47, the right side loads 7 and the left loads 4. For 5, the left loads 0. For 123, the
    /// right loads 3 and the left gets 12, which is capped to 9. Returns null if no Texture exists
    /// at the built path.
    /// </summary>
    public Texture DameNumero(bool derecha, string miCoche)
    {
        
        Equipos miEquipo = DimeMiEquipo(miCoche);
        int miNumero = 0;
        string mideposdcho = "";
        if (derecha)
        {
            miNumero = numeroAPintar % 10;
            mideposdcho = "/Derecha/";
        }
        else
        {
            mideposdcho = "/Izquierda/";
            if (numeroAPintar >= 10)
            {
                miNumero = numeroAPintar / 10;
                if (miNumero > 9) { miNumero = 9; }
            }
        }

        // The enum value is concatenated by name, so the folder path is NumerosCoches/<team
        // name>/Derecha/ or /Izquierda/, followed by the digit.
        return Resources.Load("NumerosCoches/"+ miEquipo + mideposdcho + miNumero) as Texture;
    }
    // Start is called before the first frame update
    void Start()
    {
        // The list is filled before the editor-mode return, so it is populated in both modes.
        foreach (HelperPainter hp in transform.GetComponentsInChildren<HelperPainter>())
        {
            puntosPintura.Add(hp);
        }
        if(modoEditor) { return; }
        // Only direct children are hidden here; a car is shown again when DameMiMaterialConNumero
        // activates it.
        for(int i=0;i<transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnGUI()
    {
        if (modoEditor)
        {
            // GUILayout.Button returns true only on the frame the button is clicked.
            if (GUILayout.Button("Reset"))
            {
                foreach (Es.InkPainter.InkCanvas ic in FindObjectsOfType<Es.InkPainter.InkCanvas>())
                {
                    ic.ResetPaint();
                }
            }
        }
    }

    private Equipos DimeMiEquipo(string miCoche)
    {
        // Names that match no case keep this default team.
        Equipos equipo = Equipos.GallusTeam;

        // Matching is exact and case-sensitive against the car's name string.
        switch (miCoche)
        {
            case "AlfaRomeo":
                equipo = Equipos.SnakeTeam;
                break;
            case "Bmw":
                equipo = Equipos.SnakeTeam;
                break;
            case "Bugatti":
                equipo = Equipos.OliveTeam;
                break;
            case "JaguarCoupe":
                equipo = Equipos.OliveTeam;
                break;
            case "KITT":
                equipo = Equipos.GrandToro;
                break;
            case "Lambito":
                equipo = Equipos.GrandToro;
                break;
            case "Escarabajo":
                equipo = Equipos.MiniToro;
                break;
            case "Furgo":
                equipo = Equipos.MiniToro;
                break;
            case "Competicion":
                equipo = Equipos.GallusTeam;
                break;
            case "RenaultCopaTurbo":
                equipo = Equipos.GallusTeam;
                break;
            case "Delorean":
                equipo = Equipos.MCAlien;
                break;
            case "McLaren":
                equipo = Equipos.MCAlien;
                break;
            case "Ferrari":
                equipo = Equipos.CaballinoTeam;
                break;
            case "TestaRossa":
                equipo = Equipos.CaballinoTeam;
                break;
            case "Gullwing":
                equipo = Equipos.GermanTeam;
                break;
            case "MercedesAMG":
                equipo = Equipos.GermanTeam;
                break;
            case "Kart":
                equipo = Equipos.EagleTeam;
                break;
            case "Mustang":
                equipo = Equipos.EagleTeam;
                break;

            case "KartDeRecreativa":
                equipo = Equipos.EagleTeam;
                break;
            case "Mini":
                equipo = Equipos.CamelTeam;
                break;
            case "Citroen2Caballos":
                equipo = Equipos.CamelTeam;
                break;
            case "F1_Eagle":
                equipo = Equipos.EagleTeam;
                break;
            case "F1_Caballino":
                equipo = Equipos.CaballinoTeam;
                break;
            case "F1_Gallus":
                equipo = Equipos.GallusTeam;
                break;
            case "F1_Camel":
                equipo = Equipos.CamelTeam;
                break;
            case "F1_McAlien":
                equipo = Equipos.MCAlien;
                break;
            case "F1_MiniToro":
                equipo = Equipos.MiniToro;
                break;
            case "F1_GrandToro":
                equipo = Equipos.GrandToro;
                break;
            case "F1_Snake":
                equipo = Equipos.SnakeTeam;
                break;
            case "F1_Olive":
                equipo = Equipos.OliveTeam;
                break;
            case "F1_German":
                equipo = Equipos.GermanTeam;
                break;
        }

        return equipo;
    }

    public Material DameMiMaterialConNumero(GameObject cocheAPintar, int numero, string miCoche, bool[] accesorios)
    {
        // Stored so that DameNumero, called later, paints this number.
        numeroAPintar = numero;
        Transform miTransformAModificado = cocheAPintar.transform;

        cocheAPintar.SetActive(true);
        if (!miTransformAModificado)
        {
            return null;
        }
        // Clears earlier paint so numbers from a previous car don't remain. The car itself must
        // carry an InkCanvas component.
        cocheAPintar.GetComponent<Es.InkPainter.InkCanvas>().ResetPaint();
        Material mMaterial = null;
        MeshRenderer mRendderer = cocheAPintar.GetComponent<MeshRenderer>() ;
        cocheAPintar.SetActive(true);
        // Only active children are found by default, which is why the car is activated first.
        foreach (HelperPainter hp in miTransformAModificado.GetComponentsInChildren<HelperPainter>())
        {
            // Paints only when the helper's grandparent has the car's name, so helpers must sit
            // two levels below that object.
            if(hp.transform.parent.parent.name == miCoche)
                hp.Pintar(accesorios);
        }
        // The renderer's shared material is kept in materialResultado and also returned to the
        // caller.
        materialResultado = mRendderer.sharedMaterial;
        return materialResultado;
    }

    IEnumerator EsperaParaPintar()
    {
       

        yield return null;

        
    }
}
