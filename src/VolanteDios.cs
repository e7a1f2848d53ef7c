/*
 * Drives the car, pilot and steering wheel inside the arcade cabinet, in the menu and in a race.
 * Start waits for ManagerMenu or GameManager and takes the head and upgrades references from them.
 * In the menu it also builds the saved car and starts a loop that hides the hands and pilot when
 * the head leaves the wheel. PonerCambiarCocheRecreativa debounces car requests, loads the prefab,
 * refits wheels, accessories and floor height, and points posicionCabeza at the new car. Update
 * turns the menu wheel from steering input; in a race it toggles pause and, in VR, slides the
 * screen texture with head yaw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

public class VolanteDios : MonoBehaviour
{
    public GameObject[] objetosRecreativa;

    public Material renderTextureIRDSTextura;

    public bool volanteEnMenu;

    public GameObject cocheInstanciadoEnMenu;
    public LimbIK limbCabeza;
    public LimbIK limbManoDcha, limbManoIzda;
    public Transform tRefMarioneta;

    public Transform tPivotVolante;

    public Transform posicionCabeza, posicionCoche;
    public Transform suelo;
    public GameObject cocheEnMenuActual;

    public Transform helperManoCuerpo;
    public GameObject chica;
    public ManagerPantallaPause pausaManager;

    public Transform manoMenuD, manoMenuI;

    private PonerDetalleAlVolante ponerDetalleAlVolante;

    private Transform tVolante, tCabeza;
    [HideInInspector]
    public Transform tVolanteQueGira;
    public GestorMejorasTaller gestorMejorasTaller;

    /// <summary>
    /// Cached 0.7 s wait for deferred car changes. Because it is longer than the 0.6 s debounce
    /// window, the deferred call passes the window check unless a newer request arrived.
    /// </summary>
    WaitForSeconds espera = new WaitForSeconds(0.7f);
    /// <summary>
    /// Handle of the pending deferred car change, or null when none is waiting.
    /// </summary>
    Coroutine cambio=null;
    /// <summary>
    /// The car currently shown; it is destroyed when the next one is built.
    /// </summary>
    GameObject cocheAnterior = null;
    public GameObject antiguoCocheRecreativaEnCarPainter;

    /// <summary>
    /// Time of the last accepted or deferred change request. Starting at 0 means that a request in
    /// the first 0.6 s of play time is deferred too.
    /// </summary>
    float tiempoEntreCambiosDeCoches = 0f;
    /// <summary>
    /// The latest requested car; a deferred change applies this one, not the car asked for when the
    /// delay began.
    /// </summary>
    Coches ultimoCocheQueQuiero;
    public Transform pantalla;
    /// <summary>
    /// Direction from the head helper to the screen, flattened onto the horizontal plane; Update
    /// compares the head's facing against it.
    /// </summary>
    Vector3 vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla;
    public GameObject renderVolante, renderDisplay;

    /// <summary>
    /// Seconds since the last pause toggle; the menu button only toggles once this exceeds 1.
    /// </summary>
    float tiempoEsperaCambiarEstadoPausa = 0f;
    GameManager.TipoCamara camaraAnteriorAPausa;

    [HideInInspector]
    public CamaraManager camaraManager;

    /// <summary>
    /// Set by SalirDelCoche and cleared by EntrarEnCoche; ComprobarSiSaleFueraDelCoche reads it to
    /// pick which distance test applies.
    /// </summary>
    [HideInInspector]
    public bool estoyFueraDelCoche = false;
    public Transform pilotoMesh;

    /// <summary>
    /// Handler for GameManager.OnCambioDeEstado, hooked only when no ManagerMenu exists. At the end
    /// of a race it shows chica and, for the listed circuit numbers, sets the cabinet spot light to
    /// 6. numeroActualDeCarrera is 1-based, so race 1 reads circuito[0].
    /// </summary>
    void EncenderChica(GameManager.estadosDelJuego estadoActual)
    {
        if (estadoActual == GameManager.estadosDelJuego.FinDeCarrera)
        {
            if(chica != null)
            {
                chica.SetActive(true);
                if (Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 14 ||
                    Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 8 ||
                    Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 13 ||
                    Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 22 ||
                    Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 18)
                    transform.Find("Pantalla/RecreativaNueva/RecreativaFinal/EfectoLuz/Spot Light").GetComponent<Light>().intensity = 6;
            }
        }
    }

    /// <summary>
    /// Moves the floor along its local z so it sits under the chosen car. Enum values above 19
    /// share one offset of -0.11 and return early. Lower values use the per-car table, and a value
    /// the switch does not list keeps Vector3.zero.
    /// </summary>
    void PonerAlturaDelSueloSegunCoche(Coches cocheActual)
    {
        Vector3 alturaSuelo = Vector3.zero;
        if ((int)cocheActual > 19)
        {
            alturaSuelo = Vector3.forward * -0.11f;
            suelo.localPosition = alturaSuelo;
            return;
        }
        switch (cocheActual)
        {
            case Coches.Bmw:
                alturaSuelo = Vector3.forward * -0.249f;
                break;
            case Coches.AlfaRomeo:
                alturaSuelo = Vector3.forward * -0.218f;
                break;
            case Coches.Bugatti:
                alturaSuelo = Vector3.forward * -0.269f;
                break;
            case Coches.Citroen2Caballos:
                alturaSuelo = Vector3.forward * -0.329f;
                break;
            case Coches.Competicion:
                alturaSuelo = Vector3.forward * -0.232f;
                break;
            case Coches.Delorean:
                alturaSuelo = Vector3.forward * -0.24f;
                break;
            case Coches.Escarabajo:
                alturaSuelo = Vector3.forward * -0.288f;
                break;
            case Coches.Ferrari:
                alturaSuelo = Vector3.forward * -0.256f;
                break;
            case Coches.Furgo:
                alturaSuelo = Vector3.forward * -0.426f;
                break;
            case Coches.JaguarCoupe:
                alturaSuelo = Vector3.forward * -0.207f;
                break;
            case Coches.Kart:
                alturaSuelo = Vector3.forward * -0.284f;
                break;
            case Coches.KartDeRecreativa:
                alturaSuelo = Vector3.forward * -0.21f;
                break;
            case Coches.Lambito:
                alturaSuelo = Vector3.forward * -0.297f;
                break;
            case Coches.MercedesAMG:
                alturaSuelo = Vector3.forward * -0.23f;
                break;
            case Coches.Mini:
                alturaSuelo = Vector3.forward * -0.284f;
                break;
            case Coches.Mustang:
                alturaSuelo = Vector3.forward * -0.282f;
                break;
            case Coches.TestaRossa:
                alturaSuelo = Vector3.forward * -0.261f;
                break;
            case Coches.RenaultCopaTurbo:
                alturaSuelo = Vector3.forward * -0.214f;
                break;
            case Coches.Gullwing:
                alturaSuelo = Vector3.forward * -0.269f;
                break;
            case Coches.KITT:
                alturaSuelo = Vector3.forward * -0.228f;
                break;
            case Coches.McLaren:
                alturaSuelo = Vector3.forward * -0.247f;
                break;
        }
        suelo.localPosition = alturaSuelo;
    }

    /// <summary>
    /// Strips a wheel transform down to an empty holder by removing its own mesh components and
    /// destroying each child not named PuntoLinea. childCount is read once, and GetChild(i) stays
    /// valid through the loop because Unity's Destroy takes effect at the end of the frame, so
    /// siblings do not shift mid-loop.
    /// </summary>
    void DestruirHijos(Transform padre)
    {
        int contadorHijos = padre.childCount;
        Destroy(padre.GetComponent<MeshRenderer>());
        Destroy(padre.GetComponent<MeshFilter>());
        for (int i = 0; i < contadorHijos; i++)
        {
            if (padre.GetChild(i).name != "PuntoLinea")// lo que no quiero destruir..
            {
                Destroy(padre.GetChild(i).gameObject);
            }           
        }
    }
    /// <summary>
    /// Runs as a coroutine so it can wait for the managers; on iOS it only yields once.
    /// </summary>
    IEnumerator Start()
    {      
        if (Config.plataforma != GameManager.PlataformaJuego.Ios)
        {
            if (volanteEnMenu)
            {
                tVolante = transform.Find("pivot");
                tVolanteQueGira = transform.Find("pivot/Volante");

                // Waits frame by frame while ManagerMenu exists without a head. If ManagerMenu is
                // missing, the loop ends at once and GameManager supplies tCabeza.
                while (ManagerMenu.instance && !ManagerMenu.instance.tCabeza)
                {
                    yield return null;
                }
                if (ManagerMenu.instance)
                {
                    tCabeza = ManagerMenu.instance.tCabeza;
                }
                else if (GameManager.instance)
                {
                    tCabeza = GameManager.instance.tCabeza;
                }

                ponerDetalleAlVolante = tVolante.Find("Volante/VolanteMeshHigh").GetComponent<PonerDetalleAlVolante>();
                // The saved CochePersonal value defaults to the first unlocked car; the wheel
                // detail is set from that car's team.
                Coches cocheQueTenemos = (Coches)PersistentDataManager.GetInt("CochePersonal", Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]);
                ponerDetalleAlVolante.PonerDetalle(gestorMejorasTaller.DimeMiEquipo(cocheQueTenemos));
                // Menu hands default to the first two children of the turning wheel: manoMenuD
                // takes child 0 and manoMenuI takes child 1.
                if (!manoMenuD)
                {
                    manoMenuD = tVolanteQueGira.GetChild(0);
                }
                if (!manoMenuI)
                {
                    manoMenuI = tVolanteQueGira.GetChild(1);
                }

                // The out-of-car check is only started in menu mode. The car is built now and
                // again 4 s later by RetrasarPonerNumero; the first call is itself deferred if
                // Time.time is still under 0.6.
                StartCoroutine(ComprobarSiSaleFueraDelCoche());

                PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonal", Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]));
                StartCoroutine(RetrasarPonerNumero());
                yield return null;
            }
            else
            {                
                // Race mode polls every 0.1 s until the local networked car exists, because that
                // car's type picks the wheel detail.
                while (!GameManager.instance.miCochePhoton)
                {
                    yield return WaitsForCorutines.dameEspera(0.1f);
                }

                GameManager.instance.tVolante.Find("pivot/Volante/VolanteMeshHigh").GetComponent<PonerDetalleAlVolante>().PonerDetalle(GameManager.instance.gestorMejoras.DimeMiEquipo(GameManager.instance.miCochePhoton.miTipoDeCoche));
                tVolante = GameManager.instance.tVolante;
                tVolanteQueGira = transform.Find("pivot/Volante");
                tCabeza = GameManager.instance.tCabeza;     
                gestorMejorasTaller = GameManager.instance.gestorMejoras;

                // Without VR the cabinet props are removed. CanvasPause is moved to the screen's
                // parent first so that it survives the screen's destruction, and objetosRecreativa
                // is reset to an empty array.
                if (Config.juegoSinVR)
                {
                    Transform pilotoDeLaRecreativa = transform.Find("Piloto");
                    if (pilotoDeLaRecreativa)
                    {
                        Destroy(pilotoDeLaRecreativa.gameObject);
                    }

                    Transform auxPantalla = transform.Find("Pantalla");
                    auxPantalla.Find("CanvasPause").SetParent(auxPantalla.parent);                    
                    if (auxPantalla)
                    {
                        Destroy(auxPantalla.gameObject);
                    }

                    Transform helperIndicadorPW = transform.Find("helper-indicador");
                    if (helperIndicadorPW)
                    {
                        Destroy(helperIndicadorPW.gameObject);
                    }
                    Transform pwup = transform.Find("helper-pwup-dios");
                    if (pwup)
                    {
                        Destroy(pwup.gameObject);
                    }
                    Transform pwupRecreativa = transform.Find("helper-pwup-recreativa");
                    if (pwupRecreativa)
                    {
                        Destroy(pwupRecreativa.gameObject);
                    }
                    Transform recreativas = transform.Find("Coches");
                    if (recreativas)
                    {
                        Destroy(recreativas.gameObject);
                    }

                    Transform pwupGrande = transform.Find("helper-pwup-diosDerecha");
                    if (pwupGrande)
                    {
                        Destroy(pwupGrande.gameObject);
                    }

                    Transform pwupGrande2 = transform.Find("helper-pwup-diosIzquierda");
                    if (pwupGrande2)
                    {
                        Destroy(pwupGrande2.gameObject);
                    }

                    objetosRecreativa = new GameObject[0];
                }            
            }           

            // At low quality in VR, the cabinet and metal floor get GameManager's low material.
            // The floor is only swapped when SueloMetalico has a MeshRenderer.
            if (!Config.juegoSinVR  && ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja && GameManager.instance)
            {
                Transform recreativa = transform.Find("Pantalla/RecreativaNueva");
                recreativa.Find("RecreativaFinal").GetComponent<MeshRenderer>().material = GameManager.instance.recreativaMatLow;
                if (recreativa.Find("Suelo/SueloMetalico").GetComponent<MeshRenderer>())
                {
                    recreativa.Find("Suelo/SueloMetalico").GetComponent<MeshRenderer>().material = GameManager.instance.recreativaMatLow;
                    recreativa.Find("Suelo/SueloMetalico/Suelo_Recreativa").GetComponent<MeshRenderer>().material = GameManager.instance.recreativaMatLow;
                }
            }

            // Every object under this one goes to the sala layer first, and the VR screen is then
            // set to layer 2. In the opposite order the recursive pass would overwrite the
            // screen's layer.
            Utils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("sala"));

            if (!Config.juegoSinVR)
            {
                Transform aux = transform.Find("Pantalla/PantallaRecreativa");
                if (aux)
                {
                    aux.gameObject.layer = 2;
                }
            }
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Rebuilds the saved car 4 s after startup. By then the 0.6 s window has passed unless another
    /// change arrived, so it normally applies at once.
    /// </summary>
    IEnumerator RetrasarPonerNumero()
    {
        yield return WaitsForCorutines.dameEspera(4f);
        PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonal", Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]));
    }

    /// <summary>
    /// Deferred half of the debounce: after 0.7 s it applies whichever car was requested last.
    /// </summary>
    IEnumerator EsperarACambio()
    {
        yield return espera;
        PonerCambiarCocheRecreativa(ultimoCocheQueQuiero);
        cambio = null;
    }

    /// <summary>
    /// A request less than 0.6 s after the previous one is deferred, and each deferral restarts the
    /// 0.7 s wait. Example: calls at 10.0, 10.3 and 10.5 s build the first car at 10.0 s, then
    /// build once more at 11.2 s with the car asked for at 10.5 s, which passes because 10.5 + 0.6
    /// &lt; 11.2.
    /// </summary>
    public void PonerCambiarCocheRecreativa(Coches nombreCoche)
    {
        ultimoCocheQueQuiero = nombreCoche;
        if(tiempoEntreCambiosDeCoches + 0.6f > Time.time)
        {
            if (cambio != null)
            {
                StopCoroutine(cambio);
                cambio = null;
            }
            tiempoEntreCambiosDeCoches = Time.time;
            cambio = StartCoroutine(EsperarACambio());
            return;
        }
        if (cambio != null)
        {
            StopCoroutine(cambio);
            cambio = null;
        }
        tiempoEntreCambiosDeCoches = Time.time;

        PonerAlturaDelSueloSegunCoche(nombreCoche);

        if (cocheAnterior != null)
        {
            Destroy(cocheAnterior);
        }
        // Loads the enum name plus -VolanteDios from the dinamicas bundle and seats it at
        // posicionCoche with identity local position, rotation and scale.
        GameObject nuevoCoche = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombreCoche.ToString() + "-VolanteDios");
        cocheAnterior = nuevoCoche;
        nuevoCoche.transform.SetParent(posicionCoche);
        nuevoCoche.transform.localPosition = Vector3.zero;
        nuevoCoche.transform.localEulerAngles = Vector3.zero;
        nuevoCoche.transform.localScale = Vector3.one;

        // posicionCabeza now follows the new car's driving helper, so the head-to-screen vector
        // below and in Update is measured from it.
        posicionCabeza = nuevoCoche.transform.Find("Offset/helper-conduccion");

        #region Destruir ruedas para que cambien de material
        // The Delorean keeps its own wheels; every other car has its four tyres emptied and
        // refitted with the equipped wheel. The second PonmeMiRueda argument is true for the _RR
        // and _FR tyres and false for _RL and _FL. The last argument is true for enum values above
        // 19, the same split the floor height uses.
        if (nombreCoche != Coches.Delorean)
        {
            Transform ruedaTraserader = nuevoCoche.transform.Find("Offset/Ruedas/SCTire_RL");
            Transform ruedaTraseraizda = nuevoCoche.transform.Find("Offset/Ruedas/SCTire_RR");
            Transform rueda = nuevoCoche.transform.Find("Offset/Ruedas/SCTire_FL");
            Transform rueda2 = nuevoCoche.transform.Find("Offset/Ruedas/SCTire_FR");

            DestruirHijos(ruedaTraserader);
            DestruirHijos(ruedaTraseraizda);
            DestruirHijos(rueda);
            DestruirHijos(rueda2);

            // a partir  de aquí me pongo la rueda que me he equipado...   
            if(!gestorMejorasTaller)
            {
                gestorMejorasTaller = GameManager.instance.gestorMejoras;
            }
            gestorMejorasTaller.PonmeMiRueda(nombreCoche.ToString(), false, rueda, true, (int)nombreCoche > 19);
            gestorMejorasTaller.PonmeMiRueda(nombreCoche.ToString(), true, ruedaTraseraizda, true, (int)nombreCoche > 19);
            gestorMejorasTaller.PonmeMiRueda(nombreCoche.ToString(), true, rueda2, true, (int)nombreCoche > 19);
            gestorMejorasTaller.PonmeMiRueda(nombreCoche.ToString(), false, ruedaTraserader, true, (int)nombreCoche > 19);
        }       

        #endregion

        if (volanteEnMenu)
        {
            // The wheel detail reference is resolved here from the pivot when Start has not set it
            // yet.
            if(!ponerDetalleAlVolante)
            {
                if(!tVolante)
                {
                    tVolante = transform.Find("pivot");
                }
                ponerDetalleAlVolante = tVolante.Find("Volante/VolanteMeshHigh").GetComponent<PonerDetalleAlVolante>();
            }
            ponerDetalleAlVolante.PonerDetalle(gestorMejorasTaller.DimeMiEquipo(nombreCoche));

            MeshRenderer[] mr = nuevoCoche.transform.Find("Offset/Carroceria").GetComponentsInChildren<MeshRenderer>();

            // The loop expects at least childCount + 1 renderers under Carroceria, such as one on
            // Carroceria itself plus one per child. With 3 children it retags mr[0] to mr[3]; any
            // renderers beyond that keep their layer.
            for (int i = 0; i < nuevoCoche.transform.Find("Offset/Carroceria").childCount + 1; i++)
            {
                mr[i].gameObject.layer = LayerMask.NameToLayer("UI");
            }

            // The kart also has line renderers under Offset/Lines, and they are moved to the UI
            // layer as well.
            if (nombreCoche == Coches.Kart)
            {
                LineRenderer[] lr = nuevoCoche.transform.Find("Offset/Lines").GetComponentsInChildren<LineRenderer>();
                foreach (LineRenderer linea in lr)
                {
                    linea.gameObject.layer = LayerMask.NameToLayer("UI");
                }
            }

            // Wheel renderers are moved to UI for every car except the Delorean.
            if (nombreCoche != Coches.Delorean)
            {
                // ruedas            
                MeshRenderer[] ruedas = nuevoCoche.transform.Find("Offset/Ruedas").GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer r in ruedas)
                {
                    r.gameObject.layer = LayerMask.NameToLayer("UI");
                }
            }            

            cocheInstanciadoEnMenu = nuevoCoche;

            cocheEnMenuActual = nuevoCoche;

            // variación para el calibrado del menú
            Vector3 pvote = Vector3.zero;
            // Bmw, AlfaRomeo, Citroen2Caballos and Competicion shift the whole car, while Mini and
            // Gullwing shift only Carroceria. Every other car stays at the zero local position set
            // above.
            switch (nombreCoche)
            {
                case Coches.Bmw:
                    pvote = new Vector3(0, 0, -0.026f);
                    nuevoCoche.transform.localPosition = pvote;
                    break;
                case Coches.AlfaRomeo:
                    pvote = new Vector3(0, 0, -0.023f);
                    nuevoCoche.transform.localPosition = pvote;
                    break;
                case Coches.Mini:
                    pvote = new Vector3(0, 0.062f, -0.022f);
                    nuevoCoche.transform.Find("Offset/Carroceria").localPosition = pvote;
                    break;
                case Coches.Citroen2Caballos:
                    pvote = new Vector3(0, 0.0f, -0.024f);
                    nuevoCoche.transform.localPosition = pvote;
                    break;
                case Coches.Competicion:
                    pvote = new Vector3(0, 0, -0.033f);
                    nuevoCoche.transform.localPosition = pvote;
                    break;
                case Coches.Gullwing:
                    pvote = new Vector3(0, 0.728f, -0.193f);
                    nuevoCoche.transform.Find("Offset/Carroceria").localPosition = pvote;
                    break;
            } 
        }

        if (!tCabeza)
        {
            // Falls back to whichever manager exists when Start has not filled tCabeza.
            tCabeza = ManagerMenu.instance ? ManagerMenu.instance.tCabeza : GameManager.instance.tCabeza;
        }

        // Flattening onto the horizontal plane drops height differences, so only the horizontal
        // direction from head helper to screen remains.
        vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla = pantalla.position - posicionCabeza.position;
        vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla = Vector3.ProjectOnPlane(vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla, Vector3.up);

        if (!ManagerMenu.instance)
        {
            GameManager.OnCambioDeEstado += EncenderChica;
        }

        camaraManager = FindObjectOfType<CamaraManager>();

        PintorDeCoche p = nuevoCoche.transform.GetComponent<PintorDeCoche>();
        ColocarAccesoriosDelCocheEnRecreativa(nuevoCoche);

        // The team material for pilot and hands is applied only in the menu scene, since it writes
        // to the menu hand references.
        if (volanteEnMenu && ManagerMenu.instance)
        {
            PonerMaterialEquipo(nombreCoche);
        }
    }

    /// <summary>
    /// Builds five accessory flags for the car's PintorDeCoche type, applies them, and then
    /// optionally repaints. Slot i maps to accessory id carNumber * 100 + i + 1, so car 3 slot 0
    /// checks 301. forzarEsteAccesorioAunqueNoLoTengas turns one slot on regardless, and -1 forces
    /// none. A null car returns at once.
    /// </summary>
    public void ColocarAccesoriosDelCocheEnRecreativa(GameObject cocheVisual, bool pintar=true, bool forzarPintado=false, int forzarEsteAccesorioAunqueNoLoTengas=-1)
    {
        if (!cocheVisual)
        {
            return;
        }
        PintorDeCoche p = cocheVisual.transform.GetComponent<PintorDeCoche>();

        bool[] accesorios = new bool[5];

        int numeroCoche = Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(p.miTipoDeCoche.ToString());

        for (int i = 0; i < 5; i++)
        {
            if (forzarEsteAccesorioAunqueNoLoTengas != -1 && forzarEsteAccesorioAunqueNoLoTengas == i)
            {
                accesorios[i] = true;
            }
            else
            {
                int numAccesorio = (numeroCoche * 100) + (i + 1);
                if (Progreso.DataController.instance.AccesorioMontadoPorDefecto(numAccesorio))
                {
                    accesorios[i] = true;
                }
                else
                {
                    accesorios[i] = false;
                }
            }
        }
        // Resolves the upgrades manager lazily: GameManager's in a race, otherwise the component
        // on ManagerMenu.
        if (!gestorMejorasTaller)
        {
            if (GameManager.instance)
            {
                gestorMejorasTaller = GameManager.instance.gestorMejoras;
            }
            else if (ManagerMenu.instance)
            {
                gestorMejorasTaller = ManagerMenu.instance.GetComponent<GestorMejorasTaller>();
            }
        }
        gestorMejorasTaller.personalizarAccesoriosCoche(cocheVisual, accesorios[0], accesorios[1], accesorios[2], accesorios[3], accesorios[4], true);


        if (pintar)
        {
            // Painting uses the same flags plus the player's rank, and forzarPintado is passed
            // through.
            p.PonerMaterialConNumero(accesorios, Progreso.PlayerProgreso.instance.GetRango(), true, forzarPintado);
        }
    }

    /// <summary>
    /// Assigns the team material to the pilot body's LOD0 and to the skinned mesh on the first
    /// child of each menu hand. Using sharedMaterial swaps the renderer's material without creating
    /// a per-renderer instance.
    /// </summary>
    public void PonerMaterialEquipo(Coches nombreCoche)
    {
        Material mat = gestorMejorasTaller.DameMaterialDeMiEquipo(gestorMejorasTaller.DimeMiEquipo(nombreCoche));
        pilotoMesh.Find("MeshCuerpo/LOD0").GetComponent<SkinnedMeshRenderer>().sharedMaterial = mat;
        manoMenuD.GetChild(0).GetComponent<SkinnedMeshRenderer>().sharedMaterial = mat;
        manoMenuI.GetChild(0).GetComponent<SkinnedMeshRenderer>().sharedMaterial = mat;
    }

    /// <summary>
    /// Cached 0.5 s wait, reused by every pass of the out-of-car loop.
    /// </summary>
    WaitForSeconds esperaSalirCoche = WaitsForCorutines.dameEspera(0.5f);
    /// <summary>
    /// Polls the head-to-wheel distance every 0.5 s for as long as this component runs. Leaving
    /// needs more than 1 unit and re-entering needs less than 0.9, so a head at 0.95 keeps
    /// whichever state it had and does not flicker at the edge.
    /// </summary>
    IEnumerator ComprobarSiSaleFueraDelCoche()
    {
        while(true)
        {
            float distancia = Vector3.Distance(tCabeza.position, tVolanteQueGira.position);
            if (!estoyFueraDelCoche)
            {
                if(distancia > 1)
                {
                    SalirDelCoche();
                }
                
            }
            else
            {
                if(distancia < 0.9f)
                {
                    EntrarEnCoche();
                }
            }
            yield return esperaSalirCoche;
        }
    }

    void Update()
    {
        if (volanteEnMenu)
        {
            // Steering input in [-1, 1] is mapped to [0, 1] and lerps the wheel's z angle from 90
            // to -90: input 0 gives 0° and input 1 gives -90°. Vector3.Lerp clamps t, so input
            // past ±1 stays at the end stops.
            tPivotVolante.transform.localEulerAngles = Vector3.Lerp(Vector3.forward * 90f, Vector3.forward * (-90f), (AccionesJugador.instance.giroHorizontal + 1f) / 2);
        }
        else
        {
            if (ManagerMenu.instance)
                return;
            bool pausaCambiada = false;
            // Pause toggles when the headset-removal flag is set, or on the menu button once more
            // than 1 s has passed since the last toggle. It only happens during a race, a pause or
            // the pre-race wait, and both branches clear the headset flag after toggling.
            if (AccionesJugador.instance.pausaPorQuitarseLasGafas ||(AccionesJugador.instance.menu && tiempoEsperaCambiarEstadoPausa>1f))
            {
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
                GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause
                || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                {                   
                    tiempoEsperaCambiarEstadoPausa = 0f;
                    pausaCambiada = true;
                    if (pausaManager.pausado)
                    {
                        pausaManager.DesactivarPause();
                        AccionesJugador.instance.pausaPorQuitarseLasGafas = false;
                    }
                    else
                    {
                        pausaManager.ActivarPause();
                        AccionesJugador.instance.pausaPorQuitarseLasGafas = false;
                    }
                }
            }
            // The timer only grows in frames without a toggle, so it restarts from 0 after each
            // one.
            if (!pausaCambiada)
                tiempoEsperaCambiarEstadoPausa += Time.deltaTime;

            if (Config.juegoSinVR)
            {
                return;
            }

            // calculamos un vector entre la camara y la pantalla y sacamos el angulode giro para dar los frames correctos...
            // Para Vr

            if (tCabeza == null || GameManager.instance.tipoCamara != GameManager.TipoCamara.recreativa)
                return;

            // Only VR with the recreativa camera reaches this point. The signed yaw between the
            // flattened head forward and the head-to-screen direction picks the horizontal texture
            // offset.
            Vector3 direccionCabeza = Vector3.ProjectOnPlane(tCabeza.forward, Vector3.up);
            
            if (!pantalla || !posicionCabeza)
                return;
            vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla = pantalla.position - posicionCabeza.position;
            vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla = Vector3.ProjectOnPlane(vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla, Vector3.up);
            float anguloGiroSignado = Vector3.SignedAngle(vectorDeLaPosicionDeLaCabezaAlCentroDeLaPantalla, direccionCabeza, Vector3.up);
            // Yaw maps linearly to offset x = yaw * 0.00625 + 0.25, clamped at ±40°: 20° gives
            // 0.375, -40° gives 0, and anything beyond 40° stays at 0.5.
            if (anguloGiroSignado > 40)
            {
                offset.x = 0.5f;

            }
            else if (anguloGiroSignado < -40)
            {
                offset.x = 0;
            }
            else
            {
                offset.x = ((anguloGiroSignado * 0.00625f) + 0.25f);
            }

            if (renderTextureIRDSTextura != null)
            {
                Vector2 offsetPasado = renderTextureIRDSTextura.GetTextureOffset("_MainTex");
                float xActual = offsetPasado.x;
                // Eases toward the target by a deltaTime fraction each frame, about one sixtieth
                // of the gap at 60 fps, and resets the y offset to 0.
                xActual = Mathf.Lerp(xActual, offset.x, Time.deltaTime);
                renderTextureIRDSTextura.SetTextureOffset("_MainTex", new Vector2(xActual, 0f));                
            }
        }                    
    }

    /// <summary>
    /// Only x is used, as the target texture offset computed in Update.
    /// </summary>
    private Vector2 offset = Vector2.zero;

    /// <summary>
    /// Active state of the race hands, saved on leaving the car so EntrarEnCoche can restore it;
    /// both start false.
    /// </summary>
    bool der, izq;
    /// <summary>
    /// Race mode saves the GameManager hands' active state and then hides them, while menu mode
    /// hides the menu hands; the pilot mesh is hidden in both modes.
    /// </summary>
    public void SalirDelCoche()
    {
        estoyFueraDelCoche = true;

        if (!volanteEnMenu)
        {
            der = GameManager.instance.movimientoManos.manoRaymanDcha.gameObject.activeSelf;
            izq = GameManager.instance.movimientoManos.manoRaymanIzda.gameObject.activeSelf;

            GameManager.instance.movimientoManos.manoRaymanDcha.gameObject.SetActive(false);
            GameManager.instance.movimientoManos.manoRaymanIzda.gameObject.SetActive(false);            
        }
        else
        {
            manoMenuD.gameObject.SetActive(false);
            manoMenuI.gameObject.SetActive(false);
        }
        pilotoMesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses SalirDelCoche. In a race, the right hand's grab animation follows its state: it
    /// grabs while driving, and when free it turns off the power-up grab animations and releases.
    /// The left hand always grabs.
    /// </summary>
    public void EntrarEnCoche()
    {
        estoyFueraDelCoche = false;

        if(!volanteEnMenu)
        {
            GameManager.instance.movimientoManos.manoRaymanDcha.gameObject.SetActive(der);
            GameManager.instance.movimientoManos.manoRaymanIzda.gameObject.SetActive(izq);

            if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.conduce)
            {
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
            }
            else if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.libre)
            {
                GameManager.instance.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", false);
            }
            GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", true);

        }
        else
        {
            manoMenuI.gameObject.SetActive(true);
            manoMenuD.gameObject.SetActive(true);
        }
        pilotoMesh.gameObject.SetActive(true);
    }

    public void DesactivarIKs()
    {
    }
}
