/*
 * Releases the track's special enemies one after another during an online race. When the
 * first-placed car passes through this trigger on a lap that has not yet had its enemy, and no
 * enemy is active, that car is asked to send a network event. SacaSiguienteBichoRaro takes the
 * next entry from PartidaSync's shared list and starts a coroutine that waits the enemy's delay,
 * registers this trigger as the enemy's activador and activates it. hayUnoActivo blocks further
 * triggers until the enemy clears it, and bichosRarosQueHanSalido tracks how far through the list
 * the race is.
 */
using UnityEngine;
using System.Collections;

public class TrampasPistas : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; with several instances, the last one to wake is kept.
    /// </summary>
    public static TrampasPistas instace;
    public CosacoTetris ruso;
    public KingKong kong;
    public AtAt atat;
    public NaveXwing nave;
    public Meteoritos meteoritos;
    public DestrozarCarretera destrozar;
    public EnemigoEspecial enemigoEspecial;

    public float tiempoSalidaRuso;
    public float tiempoSalidaKong;
    public float tiempoSalidaAtat;
    public float tiempoSalidaNave;
    public float tiempoSalidaMeteoritos;
    public float tiempoSalidaMonoDestrozador;
    public float tiempoSalidaEspecial;


    [HideInInspector]
    public bool hayUnoActivo = false;

    /// <summary>
    /// Index of the next entry in PartidaSync.instance.randomsBichosRarosVueltas, incremented at
    /// the end of ActivarBicho.
    /// </summary>
    int bichosRarosQueHanSalido = 0;

    /// <summary>
    /// The enemy Aplicar last chose; ActivarBicho compares against it to tell a scheduled especial
    /// from one started as a companion.
    /// </summary>
    public Especiales enemigoASalir;


    public int vueltaEnLaQueApareceElEspecial = -1;

    public enum Especiales
    {
        Ruso,
        KongBarriles,
        Atat,
        Nave,
        Meteoritos,
        Destrozado,
        KongPlatanos,
        KongRuedas,
        KongGallinas,
        KongHielo,
        KongBolasBillar,
        especial,
        turboBox,
        minaTurbo,
        minaOpositeCountermeasures,
        ninguno,
        COUNT
    }

    void Awake() {
        instace = this;

        // Without the 2019 circuit pack, the special enemy object is destroyed at load, so
        // dimeSiEsteBichoEsta(especial) later reports it missing.
        if(GameManager.instance.PackMejoraCircuitos2019Activado == false && enemigoEspecial != null) {
            Destroy(enemigoEspecial.gameObject);
        }
    }

    void Update() {

    }

    /// <summary>
    /// Reports whether the scene reference behind an enemy type is still set. Every Kong variant
    /// shares the single kong reference, and any other value, such as ninguno, turboBox or the
    /// mines, returns false.
    /// </summary>
    public bool dimeSiEsteBichoEsta(Especiales bicho) {
        switch (bicho) {
            case Especiales.Atat:
                return (atat != null);
            case Especiales.Destrozado:
                return (destrozar != null);
            case Especiales.KongBarriles:
                return (kong != null);
            case Especiales.KongPlatanos:
                return (kong != null);
            case Especiales.KongRuedas:
                return (kong != null);
            case Especiales.KongGallinas:
                return (kong != null);
            case Especiales.KongHielo:
                return (kong != null);
            case Especiales.KongBolasBillar:
                return (kong != null);
            case Especiales.Meteoritos:
                return (meteoritos != null);
            case Especiales.Nave:
                return (nave != null);
            case Especiales.Ruso:
                return (ruso != null);
            case Especiales.especial:
                return (enemigoEspecial != null);
            default:
                return false;
        }
    }

    void OnTriggerEnter(Collider collision) {
        if(hayUnoActivo == false) {
            if(collision.gameObject.layer == 9) {//Player
                if(bichosRarosQueHanSalido < PartidaSync.instance.randomsBichosRarosVueltas.Length) {
                    // The CochePhoton is looked up two levels above the collider that entered, so
                    // this relies on that car hierarchy depth.
                    CochePhoton cochePhotonAux = collision.transform.parent.parent.GetComponent<CochePhoton>();
                    if(cochePhotonAux) {
                        if(cochePhotonAux.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.jugador || cochePhotonAux.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.IA) {
                            PartidaSync.DatosOnlineKart datos = PartidaSync.instance.datosCoches[cochePhotonAux.photonView.viewID];
                            // numeroActualDeCarrera is used as a 1-based index here; a lap count
                            // of -1 falls back to the length of the enemy list.
                            int vueltasTotales = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
                            if (vueltasTotales == -1) {
                                vueltasTotales = PartidaSync.instance.randomsBichosRarosVueltas.Length;
                            }
                            // Fires only for the leader, only when its completed laps are at least
                            // the number of enemies released, and never on the final lap. Example:
                            // with 3 laps and none released, the leader on lap 1 qualifies (0 >=
                            // 0, 1 < 3); after one release lap 2 is needed; on lap 3 nothing
                            // fires.
                            if (datos.posicion == 1 && datos.vueltaActual-1 >= bichosRarosQueHanSalido && datos.vueltaActual < vueltasTotales) {
                                cochePhotonAux.EnviarEventoActivarTriggerBichoRaro();
                            }
                        }
                    }
                }
            }
        }
    }

    public void SacaSiguienteBichoRaro() {
        Aplicar();
    }

    /// <summary>
    /// Each case waits its configured delay. It then gives up without counting if the enemy object
    /// was destroyed meanwhile. If the enemy is already active, activation is skipped but the
    /// counter still increments. Kong variants all use tiempoSalidaKong and the barrel radio event,
    /// differing only in the TipoDeMono passed to Activar.
    /// </summary>
    IEnumerator ActivarBicho(Especiales enemigoASalir) {
        switch (enemigoASalir) {
            case Especiales.Ruso:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaRuso);
                if (ruso == null)
                    yield break;
                if (!ruso.activo) {
                    // The thrower uses activador to clear hayUnoActivo and enemigoASalir when it
                    // finishes hiding.
                    ruso.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoTetrisSale);
                    ruso.Salir();
                }
                break;
            case Especiales.KongBarriles:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.Barriles);
                }
                break;
            case Especiales.KongPlatanos:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.Platanos);
                }
                break;
            case Especiales.KongRuedas:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.Ruedas);
                }
                break;
            case Especiales.KongGallinas:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.Gallinas);
                }
                break;
            case Especiales.KongHielo:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.Hielo);
                }
                break;
            case Especiales.KongBolasBillar:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaKong);
                if (kong == null)
                    yield break;
                if (!kong.activo) {
                    kong.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoBarrilesSale);
                    kong.Activar(KingKong.TipoDeMono.bolasBillar);
                }
                break;
            case Especiales.Atat:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaAtat);
                if (atat == null)
                    yield break;
                if (!atat.activo) {
                    atat.activador = this;
                    hayUnoActivo = true;
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoPerroSale);
                    atat.Activar();
                }
                break;
            case Especiales.Nave:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaNave);
                if (nave == null)
                    yield break;
                if (!nave.activo) {
                    nave.activador = this;
                    hayUnoActivo = true;
                    nave.Activar();
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoNaveSale);
                }
                break;
            case Especiales.Meteoritos:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaMeteoritos);
                if (meteoritos == null)
                    yield break;
                if(!meteoritos.activo) {
                    meteoritos.activador = this;
                    hayUnoActivo = true;
                    meteoritos.Activar();
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.Meteoritos);
                }
                break;
            case Especiales.Destrozado:
                yield return WaitsForCorutines.dameEspera(tiempoSalidaMonoDestrozador);
                if (destrozar == null)
                    yield break;
                if (!destrozar.activo) {
                    destrozar.activador = this;
                    hayUnoActivo = true;
                    destrozar.Activar();
                    GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoRompedorSale);
                }
                break;
            case Especiales.especial:
                // Captured before the wait, since Aplicar may overwrite enemigoASalir meanwhile.
                // When especial was started only as a companion, this is false and the coroutine
                // exits without incrementing, so one list entry is counted once. This case sets
                // neither activador nor hayUnoActivo.
                bool esEnemigoDeVuelta = enemigoASalir == this.enemigoASalir;
                yield return WaitsForCorutines.dameEspera(tiempoSalidaEspecial);
                enemigoEspecial.IniciarAtaque();
                if (!esEnemigoDeVuelta)
                    yield break;
                break;
        }
        // Values with no case, such as ninguno or turboBox, reach this line at once, so such a
        // list entry is counted with no delay and no enemy.
        bichosRarosQueHanSalido++;
    }

    void Aplicar() {
        enemigoASalir = Especiales.ninguno;
        // A debug-forced enemy replaces the list entry and skips the end-of-list check below.
        if (Debugs.kForzarEnemigo != Especiales.ninguno)
            enemigoASalir = Debugs.kForzarEnemigo;
        else {
            // Once every list entry has been released, nothing starts.
            if(PartidaSync.instance.randomsBichosRarosVueltas.Length <= bichosRarosQueHanSalido) {
                return;
            }
            enemigoASalir = PartidaSync.instance.randomsBichosRarosVueltas[bichosRarosQueHanSalido];
        }
        StartCoroutine(ActivarBicho(enemigoASalir));

        // With the 2019 pack on and the special enemy still present, it is started alongside the
        // chosen enemy in its own coroutine; when especial itself was chosen it starts only once.
        if(enemigoASalir != Especiales.especial && GameManager.instance.PackMejoraCircuitos2019Activado && dimeSiEsteBichoEsta(Especiales.especial)) {
            StartCoroutine(ActivarBicho(Especiales.especial));
        }
    }
}
