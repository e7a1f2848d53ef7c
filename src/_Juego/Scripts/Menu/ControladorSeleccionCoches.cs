/*
 * Lets the player slide a camera sideways along a row of car platforms found among this object's
 * children, then settles it on one car. Start waits briefly, collects and resets the platforms,
 * and hooks swipes. While `activo` is set, Update reads the horizontal UI axis,
 * `direccionMovimiento` or a pending swipe to push the camera. Once input stops, it picks a
 * platform and eases the camera toward it. SetPlataformaActual is where the current platform
 * changes: it swaps helmets, raises the new platform and fires EventoFocusOnCoche. An editor
 * context-menu action fills card sprites from the Cartas list, removing each sprite as it is
 * matched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;
using Progreso;
using UnityEngine.UI;

using System.Linq;
using TMPro;

public class ControladorSeleccionCoches : MonoBehaviour
{
    float cooldownCambio = 0.1f;
    public float velocidadMovimiento = 5;
    /// <summary>
    /// False while the camera moves freely. It is set true once a platform has been chosen, so the
    /// snap in Update runs once per movement.
    /// </summary>
    private bool enPlataforma;
    public Transform tCamara;
    /// <summary>
    /// Index into plataformasCoches; the step branch of BuscarPlataformaMasCercana clamps it to
    /// 0..Length-1.
    /// </summary>
    int indexPlataformaActual;
    /// <summary>
    /// Only x is rewritten in SetPlataformaActual; y and z keep the camera position read in Start.
    /// </summary>
    Vector3 posicionDeseada;
    /// <summary>
    /// Identity, or a -20 degree yaw when the car is owned and quick-race mode is off.
    /// </summary>
    Quaternion rotacionDeseada;

    [SerializeField]
    private Sprite[] spritesNombresEquipos;

    float ultimaVezQueCambie;
    /// <summary>
    /// Grows by deltaTime on every frame without horizontal input; the snap waits until it passes
    /// 0.5 s.
    /// </summary>
    float tiempoParado;

    [Space(10)]
    [Header("EDITOR")]
    public List<Sprite> Cartas = new List<Sprite>();

    public ControladorPlataformaSeleccionCoche[] plataformasCoches;
    [HideInInspector]
    public GestorMejorasTaller gestorMejoras;

    [HideInInspector]
    public UnityEvent EventoFocusOnCoche;

    public UnityEvent onPlataformasCargadas;

    public ControladorPlataformaSeleccionCoche plataformaActual;

    public bool modoCarreraRapida;

    public bool activo;
    public int direccionMovimiento;

    public SwipeManager swipeManager;

    public GameObject[] CascosEspeciales;

    /// <summary>
    /// Waits 0.1 s before reading ManagerMenu.instance and the child platforms. At least one child
    /// platform is required, because plataformaActual is taken from index 0.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        posicionDeseada = tCamara.position;
        gestorMejoras = ManagerMenu.instance.gestorMejorasTaller;

        plataformasCoches = GetComponentsInChildren<ControladorPlataformaSeleccionCoche>();
        for (int i = 0; i < plataformasCoches.Length; i++)
        {
            plataformasCoches[i].InicializarPlataforma();
            plataformasCoches[i].SubirBajarPlataforma(false);
            // In the ArcadeVR monetization mode every car counts as bought.
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
                plataformasCoches[i].cocheComprado = true;

        }

        // Lowers every platform again and leaves the selector inactive until someone calls
        // ActivarDesactivarSelector(true).
        ActivarDesactivarSelector(false);
        plataformaActual = plataformasCoches[0];

        swipeManager = GetComponent<SwipeManager>();
        if (swipeManager != null)
            swipeManager.onSwipeCompletado.AddListener(MovimientoPorSwipe);

        // Invoked last, so listeners see initialized platforms and a set plataformaActual.
        onPlataformasCargadas.Invoke();
    }

    private void Update()
    {
        if (activo)
        {
            UpdateMovimientoDirecto();
        }
    }
    public bool movimientoSwipe;
    /// <summary>
    /// Filled by MovimientoCamara. A hold shorter than 0.2 s at snap time counts as a tap that
    /// steps one platform.
    /// </summary>
    float tiempoPresionandoBoton;

    /// <summary>
    /// Direction of the last camera push, used by the tap step.
    /// </summary>
    bool voyDerecha;
    public ControladorMenuConBotones controladorMenuConBotones;
    public ControladorMenuTaller controladorMenuTaller;
    public BotonBase botonSeleccionarCoche;
    public bool moviendome;
    private void UpdateMovimientoDirecto()
    {
        // No camera movement while an accessory is being placed on the current car.
        if (plataformaActual.estadoActualPlataforma == ControladorPlataformaSeleccionCoche.EstadosPlataforma.colocandoAccesorio)
            return;

        // Because && binds tighter than ||, the focused-button check applies only to the axis
        // term. A forced direccionMovimiento of 1 moves the camera regardless. Both are limited by
        // local x below 88.
        if ((AccionesJugador.instance.movimientoEnUI.x > 0.7f && controladorMenuConBotones.GetBotonActual() == botonSeleccionarCoche || direccionMovimiento == 1) && tCamara.localPosition.x < 88)
        {
            MovimientoCamara(true);
            moviendome = true;
            if (controladorMenuTaller)
            {
                controladorMenuTaller.ApagarPanelesPorMovimientoDeCoche();
            }
        }
        else if ((AccionesJugador.instance.movimientoEnUI.x < -0.7f && controladorMenuConBotones.GetBotonActual() == botonSeleccionarCoche || direccionMovimiento == -1) && tCamara.localPosition.x > -88)
        {
            MovimientoCamara(false);
            moviendome = true;
            if (controladorMenuTaller)
            {
                controladorMenuTaller.ApagarPanelesPorMovimientoDeCoche();
            }
        }
        else
        {
            // Idle branch: once enough still time has built up and the camera is not parked, it
            // picks a platform. It then lerps position and rotation toward the targets at
            // deltaTime * velocidadMovimiento per frame.
            moviendome = false;
            tiempoParado += Time.deltaTime;
            if (tiempoParado > 0.5f && !enPlataforma)
            {
                BuscarPlataformaMasCercana(tiempoPresionandoBoton < 0.2f);
                tiempoPresionandoBoton = 0;
                enPlataforma = true;
            }

            tCamara.position = Vector3.Lerp(tCamara.position, posicionDeseada, Time.deltaTime * velocidadMovimiento);
            if (tCamara.rotation != rotacionDeseada)
            {
                tCamara.rotation = Quaternion.Lerp(tCamara.rotation, rotacionDeseada, Time.deltaTime * velocidadMovimiento);
            }
        }

        // Consumes the flag set by MovimientoPorSwipe, so each swipe is handled once on the
        // following active frame.
        if (movimientoSwipe)
        {
            movimientoSwipe = false;
            if (swipeManager.direction == SwipeManager.Swipes.Left)
            {
                // Steps come from horizontal finger travel truncated, then integer-divided by 100.
                // For example, 350.7 px gives 350 / 100 = 3 calls to MovimientoCamara, each moving
                // the camera only 30 * deltaTime. A left swipe pushes the camera right.
                int cantidadPlataformasSiguientes = (int)Mathf.Abs(swipeManager.fingerStart[swipeManager.numSwipe].x - swipeManager.fingerEnd[swipeManager.numSwipe].x) / 100;
                for (int i = 0; i < cantidadPlataformasSiguientes; i++)
                {
                    // The guard reads indexPlataformaActual as it stood before the loop; only
                    // BuscarPlataformaMasCercana changes it.
                    if (indexPlataformaActual < plataformasCoches.Length - 1)
                    {
                        MovimientoCamara(true);
                        moviendome = true;
                        if (controladorMenuTaller)
                        {
                            controladorMenuTaller.ApagarPanelesPorMovimientoDeCoche();
                        }
                        moviendome = false;
                        tiempoParado += Time.deltaTime;
                        if (tiempoParado > 0.5f && !enPlataforma)
                        {
                            BuscarPlataformaMasCercana(tiempoPresionandoBoton < 0.2f);
                            tiempoPresionandoBoton = 0;
                            enPlataforma = true;
                        }

                        tCamara.position = Vector3.Lerp(tCamara.position, posicionDeseada, Time.deltaTime * velocidadMovimiento);
                        if (tCamara.rotation != rotacionDeseada)
                        {
                            tCamara.rotation = Quaternion.Lerp(tCamara.rotation, rotacionDeseada, Time.deltaTime * velocidadMovimiento);
                        }

                    }
                }

            }
            else if (swipeManager.direction == SwipeManager.Swipes.Right)
            {
                // A right swipe mirrors the left case: it moves the camera left and is guarded at
                // index 0.
                int cantidadPlataformasSiguientes = (int)Mathf.Abs(swipeManager.fingerStart[swipeManager.numSwipe].x - swipeManager.fingerEnd[swipeManager.numSwipe].x) / 100;
                for (int i = 0; i < cantidadPlataformasSiguientes; i++)
                {
                    if (indexPlataformaActual != 0)
                    {
                        MovimientoCamara(false);
                        moviendome = true;
                        if (controladorMenuTaller)
                        {
                            controladorMenuTaller.ApagarPanelesPorMovimientoDeCoche();
                        }
                        moviendome = false;
                        tiempoParado += Time.deltaTime;
                        if (tiempoParado > 0.5f && !enPlataforma)
                        {
                            BuscarPlataformaMasCercana(tiempoPresionandoBoton < 0.2f);
                            tiempoPresionandoBoton = 0;
                            enPlataforma = true;
                        }

                        tCamara.position = Vector3.Lerp(tCamara.position, posicionDeseada, Time.deltaTime * velocidadMovimiento);
                        if (tCamara.rotation != rotacionDeseada)
                        {
                            tCamara.rotation = Quaternion.Lerp(tCamara.rotation, rotacionDeseada, Time.deltaTime * velocidadMovimiento);
                        }

                    }
                }
            }

        }
    }

    /// <summary>
    /// Registered on the swipe event in Start. It only sets a flag, so the swipe is processed in
    /// Update and only while activo.
    /// </summary>
    void MovimientoPorSwipe()
    {
        movimientoSwipe = true;
    }
    /// <summary>
    /// A tap steps one platform in the last direction, clamped at both ends; for example, index 0
    /// moving left stays 0. Otherwise it picks the platform nearest in world x. Since cercania
    /// starts at 99, index 0 is chosen when none lies within 99 units.
    /// </summary>
    private void BuscarPlataformaMasCercana(bool presionadoRapido)
    {
        if (presionadoRapido)
        {
            if (voyDerecha)
            {
                indexPlataformaActual++;
                indexPlataformaActual = Mathf.Min(plataformasCoches.Length - 1, indexPlataformaActual);
            }
            else
            {
                indexPlataformaActual--;
                indexPlataformaActual = Mathf.Max(0, indexPlataformaActual);
            }
        }
        else
        {
            Vector3 posObjetivo = tCamara.position;
            float cercania = 99;
            int indexAuxiliar = 0;

            for (int i = 0; i < plataformasCoches.Length; i++)
            {
                float comparacion = tCamara.position.x - plataformasCoches[i].transform.position.x;
                comparacion = Mathf.Abs(comparacion);
                if (comparacion < cercania)
                {
                    cercania = comparacion;
                    indexAuxiliar = i;
                }
            }
            indexPlataformaActual = indexAuxiliar;
        }

        SetPlataformaActual(false);
    }

    /// <summary>
    /// Lowers the current platform and clears enPlataforma so a later snap can happen. It moves the
    /// camera 30 units/s in world x, bounded by the first and last platform x, and eases rotation
    /// to identity three times faster than the idle lerp.
    /// </summary>
    private void MovimientoCamara(bool derecha)
    {
        plataformaActual.SubirBajarPlataforma(false);

        enPlataforma = false;
        voyDerecha = derecha;

        tiempoPresionandoBoton += Time.deltaTime;
        if (derecha)
        {
            if (tCamara.position.x < plataformasCoches[plataformasCoches.Length - 1].transform.position.x)
                tCamara.position += Vector3.right * Time.deltaTime * 30;
        }
        else
        {
            if (tCamara.position.x > plataformasCoches[0].transform.position.x)
                tCamara.position -= Vector3.right * Time.deltaTime * 30;
        }

        tCamara.rotation = Quaternion.Lerp(tCamara.rotation, Quaternion.identity, Time.deltaTime * velocidadMovimiento * 3);
    }

    /// <summary>
    /// Halves valor and moves by 0.1 * valor per second. For example, valor 200 becomes 100, giving
    /// 10 units/s, with the same platform bounds as MovimientoCamara.
    /// </summary>
    private void MovimientoCamaraSwipe(bool derecha, float valor)
    {
        plataformaActual.SubirBajarPlataforma(false);

        enPlataforma = false;
        voyDerecha = derecha;

        valor /= 2f;
        Debug.Log(valor);
        if (derecha)
        {
            if (tCamara.position.x < plataformasCoches[plataformasCoches.Length - 1].transform.position.x)
                tCamara.position += new Vector3(0.1f, 0, 0) * Time.deltaTime * valor;
        }
        else
        {
            if (tCamara.position.x > plataformasCoches[0].transform.position.x)
                tCamara.position -= new Vector3(0.1f, 0, 0) * Time.deltaTime * valor;
        }

        tCamara.rotation = Quaternion.Lerp(tCamara.rotation, Quaternion.identity, Time.deltaTime * velocidadMovimiento * 3);
    }
    void SetPlataformaActual(bool ponerYa)
    {
        // The old platform gets its original helmet back before the switch; the new one gets the
        // last mounted helmet.
        plataformaActual.PonerCascoOriginal();
        plataformaActual = plataformasCoches[indexPlataformaActual];
        plataformaActual.CambiarCasco(DataController.instance.GetUltimoCascoMontado());
        posicionDeseada.x = plataformaActual.transform.position.x;
        rotacionDeseada = Quaternion.identity;
        if (!modoCarreraRapida)
            if (plataformaActual.cocheComprado)
            {
                rotacionDeseada = Quaternion.Euler(Vector3.up * -20);
            }
        // ponerYa jumps the camera straight to the target and marks it parked, skipping the eased
        // approach in Update.
        if (ponerYa)
        {
            enPlataforma = true;
            tCamara.position = posicionDeseada;
            tCamara.rotation = rotacionDeseada;
        }
        EventoFocusOnCoche.Invoke();
        plataformaActual.SubirBajarPlataforma(true);

        // The arcade wheel is only told about the car when the game runs with VR.
        if (!Config.juegoSinVR)
            ManagerMenu.instance.volanteDios.PonerCambiarCocheRecreativa(plataformaActual.m_tipoCoche);
    }

    /// <summary>
    /// Applies the owned-car yaw at once, even in quick-race mode, unlike SetPlataformaActual.
    /// </summary>
    public void ComprarCocheActual()
    {
        plataformaActual.cocheComprado = true;
        rotacionDeseada = Quaternion.Euler(Vector3.up * -20);
    }

    /// <summary>
    /// The last platform whose car matches wins; if none match, the index keeps its previous value.
    /// </summary>
    public void PonerCoche(Coches cocheAPoner, bool ponerYa)
    {
        for (int i = 0; i < plataformasCoches.Length; i++)
        {
            if (plataformasCoches[i].m_tipoCoche == cocheAPoner)
                indexPlataformaActual = i;
        }
        SetPlataformaActual(ponerYa);
    }

    public void CerrarPantallaSeleccionCoche()
    {
        for (int i = 0; i < plataformasCoches.Length; i++)
        {
            plataformasCoches[i].SubirBajarPlataforma(false);
        }
    }

    public Sprite DameSpriteDeMiEquipo()
    {
        // Indexes by the team enum's numeric value, so spritesNombresEquipos must follow that
        // enum's order.
        return spritesNombresEquipos[(int)gestorMejoras.DimeMiEquipo(plataformaActual.m_tipoCoche)];
    }

    /// <summary>
    /// Deactivating lowers every platform; activating raises none, leaving that to the next
    /// SetPlataformaActual.
    /// </summary>
    public void ActivarDesactivarSelector(bool activar)
    {
        activo = activar;
        if (!activar)
            CerrarPantallaSeleccionCoche();
    }

    public void ActualizarEstadoCoches()
    {
        for (int i = 0; i < plataformasCoches.Length; i++)
        {
            plataformasCoches[i].ActualizarEstadoCoche();
        }

    }

    /// <summary>
    /// Only car enum values below 20 are processed. Each needs at least five infoAccesorios, and
    /// names follow patterns such as "Tarjeta_BMW_Coche" and "Tarjeta_BMW_Acc1".
    /// </summary>
    [ContextMenu("AHORA")]
    public void LlenarCartas()
    {
        Debug.Log("asddasdasdasdsadsadasdasasd");
        plataformasCoches = GetComponentsInChildren<ControladorPlataformaSeleccionCoche>();
        for (int i = 0; i < plataformasCoches.Length; i++)
        {
            if ((int)plataformasCoches[i].m_tipoCoche < 20)
            {
                plataformasCoches[i].spriteCartaCoche = BuscameYQuitaEste("Tarjeta_" + DameNombreDeCocheEnTarjeta(plataformasCoches[i].m_tipoCoche) + "_Coche");

                for (int j = 0; j < 5; j++)
                {
                    plataformasCoches[i].infoAccesorios[j].spriteCartaAccesorio = BuscameYQuitaEste("Tarjeta_" + DameNombreDeCocheEnTarjeta(plataformasCoches[i].m_tipoCoche) + "_Acc" + (j + 1));

                }
            }
        }
    }

    /// <summary>
    /// Maps some car types to the short names used on card sprites; every other type uses its enum
    /// name.
    /// </summary>
    private string DameNombreDeCocheEnTarjeta(Coches tipo)
    {
        if (tipo == Coches.MercedesAMG)
        {
            return "AMG";
        }
        else if (tipo == Coches.Bmw)
        {
            return "BMW";
        }
        else if (tipo == Coches.Furgo)
        {
            return "Caravana";
        }
        else if (tipo == Coches.RenaultCopaTurbo)
        {
            return "Renault";
        }
        else if (tipo == Coches.JaguarCoupe)
        {
            return "Jaguar";
        }
        else
            return tipo.ToString();

    }
    /// <summary>
    /// Returns the first sprite whose name matches exactly and removes it from Cartas, so a second
    /// lookup with the same name returns null. The break is required because removing during
    /// foreach would throw on the next iteration. A miss is logged and returns null.
    /// </summary>
    Sprite BuscameYQuitaEste(string nombreSprite)
    {
        Sprite bug = null;
        foreach (Sprite item in Cartas)
        {
            if (item.name == nombreSprite)
            {
                bug = item;
                Cartas.Remove(bug);
                break;
            }
        }
        if (bug == null)
            Debug.Log("Di nada Al nombre: " + nombreSprite);

        return bug;
    }
}
