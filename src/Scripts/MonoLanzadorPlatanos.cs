/*
 * Flies an object from a launching car to a target car and then applies one of several effects to
 * the target. Start folds the powerup type into a few internal variants and picks which model to
 * show. Update first flies the object to a point ahead of the launcher, then to an approach point
 * at the target, and after arrival keeps it parked at a type-specific offset around the target.
 * Arrival starts Aparicion, which plays a grow-in and then starts the type's coroutine: banana
 * throwing, hammering, hypnosis or anti-gravity. Endings go through Destruir, and OnDisable undoes
 * lasting effects on the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonoLanzadorPlatanos : MonoBehaviour
{
    public Transform target;
    [HideInInspector]
    public int idLanzador;
    public Animator anim;
    /// <summary>
    /// Index of the next projectile in platanosDer or platanosIzq; when it reaches the array
    /// length, the launcher starts Destruir.
    /// </summary>
    int contDer;
    int contIzq;
    /// <summary>
    /// haSalido turns true within 1 unit of the exit point ahead of the launcher, and haLlegado
    /// within 1 unit of the approach point at the target; Update's follow logic runs only after
    /// haLlegado.
    /// </summary>
    bool haSalido;
    bool haLlegado;
    public ParticleSystem particulaAparicion;
    public GameObject efectoHipnosis;
    public GameObject[] platanosDer;
    public GameObject[] platanosIzq;
    public GameObject modeloMono;
    public Powerup.TipoPowerup tipo;
    public GameObject[] martillos;
    public GameObject modeloOvni;
    GameObject luzOvni;
    public SphereCollider sphere;
    /// <summary>
    /// Only its y is used, as the hover height for the hammer types; Aparicion seeds it at target
    /// height + 2 and RegularY then keeps it at ground + 2.
    /// </summary>
    Vector3 posPlatanoMartillo;
    public ColisionesCoche colisionesCocheLanzador;
    public CochePhoton cochePhotonCocheTarget;
    public Transform cocheLanzador;
    CochePhoton cochePhotonLanzador;
    public GameObject platano;
    public GameObject martillo;
    public GameObject hipnosis;
    public GameObject objetoSeleccionado;
    public GameObject MonoModelo;
    public HaloMonoGigante halo;
    /// <summary>
    /// Assigned in Start only for platanoEscudo and escudoPlatanoPocionmini; the banana launchers
    /// read its velocity, so they rely on those types.
    /// </summary>
    Rigidbody rigidCocheTarget;

    /// <summary>
    /// If either car reference is missing, the object destroys itself before anything else runs.
    /// The plain and platano-prefixed variants of each effect are folded into the platano-prefixed
    /// one, so later code checks only those. The chosen effect object is shown and MonoModelo
    /// hidden until Aparicion swaps them back.
    /// </summary>
    void Start()
    {
        haLlegado = false;
        haSalido = false;

        if (!cocheLanzador)
        {
            Destroy(gameObject);
            return;
        }
        cochePhotonLanzador = cocheLanzador.GetComponent<CochePhoton>();
        posIni = cochePhotonLanzador.piloto.tHuesoManoDcha.position;

        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        cochePhotonCocheTarget = target.transform.GetComponent<CochePhoton>();

        // The spawn position, which Update's orbit logic later compares against.
        posAnterior = transform.position;

        switch (tipo)
        {
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.platanoEscudo:
                objetoSeleccionado = platano;
                
                
                tipo = Powerup.TipoPowerup.platanoEscudo;
                if (target)
                {
                    rigidCocheTarget = target.GetComponent<Rigidbody>();
                }
                objetoSeleccionado.SetActive(true);
                MonoModelo.SetActive(false);
                // Marks the target as under attack; OnDisable clears this again for the banana
                // types.
                cochePhotonCocheTarget.soyAtacadoPorMonoNube = true;
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.platanoHielo:
                objetoSeleccionado = hipnosis;
                tipo = Powerup.TipoPowerup.platanoHielo;
                objetoSeleccionado.SetActive(true);
                MonoModelo.SetActive(false);
                break;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.platanoMartillo:
                objetoSeleccionado = martillo;
                tipo = Powerup.TipoPowerup.platanoMartillo;
                objetoSeleccionado.SetActive(true);
                MonoModelo.SetActive(false);
                break;
            // This variant skips the exit leg (haSalido is already true) and flies straight to the
            // point 5 units above the target; luzOvni stays off until AntiGravedad lights it.
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                tipo = Powerup.TipoPowerup.escudoBrireroPocionmini;
                haSalido = true;
                luzOvni = modeloOvni.transform.GetChild(0).gameObject;
                luzOvni.SetActive(false);
                break;

            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                tipo = Powerup.TipoPowerup.escudoPocionMaxiPocionMini;

                haSalido = true;
                // When modeloOvni isn't assigned, it falls back to the first child's first child;
                // if there is still none, the object is removed after Destruir's delays.
                if (!modeloOvni)
                {
                    Transform aux = transform.GetChild(0);
                    if (aux)
                    {
                        aux = aux.GetChild(0);
                    }
                    if (aux)
                    {
                        modeloOvni = aux.gameObject;
                    }
                }

                if(!modeloOvni)
                {
                    StartCoroutine(Destruir(false));
                    return;
                }
                luzOvni = modeloOvni.transform.GetChild(0).gameObject;
                luzOvni.SetActive(false);
                // The root starts at 16x scale, which Aparicion takes as escalaFinal, so its start
                // scale is 16/30, about 0.53.
                transform.localScale = Vector3.one * 16;
                luzOvni.transform.localScale = new Vector3(1, 1, .6f);
                
                halo.cocheMio = cochePhotonLanzador;
                // This variant never uses Update's flight: actualizar = false pauses Update while
                // Aparicion moves the object itself, and Aparicion starts here instead of on
                // arrival.
                actualizar = false;
                StartCoroutine(Aparicion());

                break;
            // Keeps its tipo and turns on no effect object; it flies in with the default offsets
            // and, after Aparicion, throws bananas like platanoEscudo.
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:     
                rigidCocheTarget = target.GetComponent<Rigidbody>();
                cochePhotonCocheTarget.soyAtacadoPorMonoNube = true;
                break;
            // Nothing is set for these; bazoka and escudoHieloPocionmini match none of Aparicion's
            // effect branches, while escudoMartilloPocionmini still takes the hammer branch.
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// A cached 0.1 s wait, so RegularY doesn't allocate a new one on every poll.
    /// </summary>
    WaitForSeconds esperarRaycast = new WaitForSeconds(0.1f);

    /// <summary>
    /// Polls every 0.1 s with a downward ray of up to 10 units on layerRaycast and holds
    /// posPlatanoMartillo.y at 2 above the hit, so a hit at y = 3 gives a hover height of 5. On the
    /// first miss, or once estaEnSubida is set, it sets estaEnSubida and stops; from then on,
    /// Update pins the height to target y + 2.
    /// </summary>
    IEnumerator RegularY()
    {
        while (true)
        {
            Ray ray = new Ray(transform.position, -Vector3.up);
            RaycastHit hit;
            if (!estaEnSubida && Physics.Raycast(ray, out hit, 10, layerRaycast))
            {
                posPlatanoMartillo.y = hit.point.y + 2;
            }
            else
            {
                estaEnSubida = true;
                yield break;
            }
            yield return esperarRaycast;
        }
    }


    IEnumerator Aparicion()
    {
        if (objetoSeleccionado)
        {
            // Hides the effect object so that MonoModelo is what grows in.
            objetoSeleccionado.SetActive(false);
            MonoModelo.SetActive(true);
        }

        posPlatanoMartillo.y = target.position.y + 2;

        float t = 0;
        Vector3 escalaFinal = transform.localScale;
        Vector3 escalaInicial = escalaFinal / (15f);
        // In the default path, scale goes from escalaFinal/15 to escalaFinal over 1 s, because t
        // advances by deltaTime.
        if (tipo == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
        {
            escalaInicial = escalaFinal / (30f);
        }
        particulaAparicion.Play();

        if (cochePhotonCocheTarget)
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonCocheTarget.canalDefault, "MonoNubeAparece", 1, 0, false);
        }
        if (tipo != Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
        {
            while (t < 1)
            {
                transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
                t += Time.deltaTime * 1;
                // Clamping t makes the last frame land exactly on the final value before the loop
                // exits.
                if (t > 1)
                {
                    t = 1;
                }
                yield return null;
            }
        }
        else
        {
            // The first leg takes about 2.5 s (rate 0.4). It moves from the launcher pilot's right
            // hand to 4 ahead of and 2.5 above the target, scales to 1 and faces opposite the
            // launcher's yaw.
            while(t < 1)
            {
                transform.localScale = Vector3.Lerp(escalaInicial, Vector3.one, t);
                transform.position = Vector3.Lerp(cochePhotonLanzador.piloto.tHuesoManoDcha.position, target.position + target.forward * 4 + Vector3.up * 2.5f, t);
                transform.eulerAngles = new Vector3(0, cocheLanzador.eulerAngles.y - 180f, 0);
                t += Time.deltaTime * .4f;
                if (t > 1)
                {
                    t = 1;
                }
                yield return null;
            }

            t = 0;

            // The second leg takes about 1.25 s (rate 0.8). It rises from 5 ahead of the target to
            // 40 above it while scaling from 1 to 16, which matches the follow height Update uses
            // for this type.
            while (t < 1)
            {
                transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 16, t);
                Vector3 posSube = Vector3.up * 40;
                transform.position = Vector3.Lerp(target.position + target.forward * 5 + Vector3.up * 2, target.position + posSube, t);
                t += Time.deltaTime * .8f;
                if (t > 1)
                {
                    t = 1;
                }
                yield return null;
            }
        }
        // Turns Update back on; it was off only for escudoPocionMaxiPocionMini.
        actualizar = true;
        if (tipo == Powerup.TipoPowerup.platanoEscudo || tipo == Powerup.TipoPowerup.escudoPlatanoPocionmini)
        {
            // Before any banana is thrown, each pre-placed banana's child ColliderAtaquePowerup
            // gets the launcher id and is marked as coming from this object.
            foreach (GameObject aux in platanosDer)
            {
                ColliderAtaquePowerup aux2 = aux.transform.GetChild(0).GetComponent<ColliderAtaquePowerup>();
                aux2.idPhotonLanzador = idLanzador;
                aux2.esDeMonoLanzaplatanos = true;
            }
            foreach (GameObject aux in platanosIzq)
            {
                ColliderAtaquePowerup aux2 = aux.transform.GetChild(0).GetComponent<ColliderAtaquePowerup>();
                aux2.idPhotonLanzador = idLanzador;
                aux2.esDeMonoLanzaplatanos = true;
            }
            StartCoroutine(LanzarPlatanos());
        }
        else if (tipo == Powerup.TipoPowerup.platanoMartillo || tipo == Powerup.TipoPowerup.escudoMartilloPocionmini)
        {
            // Needs martillos to hold at least two entries.
            martillos[0].SetActive(true);
            martillos[1].SetActive(true);
            StartCoroutine(AmartillarSuelo());
            StartCoroutine(RegularY());
        }
        else if (tipo == Powerup.TipoPowerup.platanoHielo)
        {
            StartCoroutine(Hipnosis());
        }
        else if (tipo == Powerup.TipoPowerup.escudoBrireroPocionmini)
        {
            luzOvni.SetActive(false);
            StartCoroutine(AntiGravedad());
        }
        else if (tipo == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
        {
            luzOvni.SetActive(false);
            StartCoroutine(AntiGravedadArea());
            // The area variant leaves here, so it skips the buff report below.
            yield break;
        }

        // Reports the hit to the launcher's ColisionesCoche with the target pilot's nick, found
        // through the PhotonView on the target's root.
        if (colisionesCocheLanzador)
        {
            colisionesCocheLanzador.ActualizarBuffPorPunteria(target.position, true, RadioManager.EventoRadio.MonoNubeAtaca,colisionesCocheLanzador.m_cochePhoton.soyJugador,PartidaSync.instance.DameNickPiloto(target.root.GetComponent<PhotonView>().viewID));
        }
    }

    /// <summary>
    /// Seconds spent in follow mode; OnTriggerEnter compares it between two of these objects on the
    /// same target.
    /// </summary>
    public float tiempoActivado;
    public LayerMask layerRaycast;
    private Vector3 posIni;
    /// <summary>
    /// Once true, the height follows target y + 2 instead of the ground raycast.
    /// </summary>
    bool estaEnSubida;
    bool RecolocandoTrasGolpe;
    /// <summary>
    /// Orbit angle in degrees around the target in follow mode. The horizontal position is reset to
    /// posFinal before RotateAround on every frame, so this is an absolute offset, not a per-frame
    /// step: acum = 90 puts the object a quarter turn around the target from its usual spot.
    /// </summary>
    float acum;
    Vector3 posAnterior;
    float antiguoAngulo;
    bool salgoDeRecolocar;
    float t;
    public GameObject colliderCapsula;

    private void Update()
    {
        if (!actualizar)
        {
            return;
        }

        if (haLlegado)
        {
            Vector3 posFinal;
            tiempoActivado += Time.deltaTime;
            Vector3 aux = target.forward;
            // auxI scales every forward offset. It is 0 during a bomb explosion, which collapses
            // the offsets so the bomb block below can apply its captured offset instead.
            int auxI = 1;
            if(cochePhotonCocheTarget.sufriendoExplosionBomba)
            {
                auxI = 0;
            }
            aux.y = 0;
            aux = aux.normalized;

            // Follow points by type: 5 ahead and 2.7 up for platanoEscudo and platanoHielo; 5 or
            // 40 straight above for the two ovni types, which copy the target's rotation; 8 ahead
            // at the hammer hover height; otherwise 4 ahead and 2 up. For example, a target at the
            // origin facing +z with platanoEscudo gives (0, 2.7, 5).
            if (tipo == Powerup.TipoPowerup.platanoEscudo)
            {
                float distancia = 5;
                posFinal = target.position + Vector3.up * 2.7f + aux * distancia * auxI;
                transform.LookAt(target, Vector3.up);
            }
            else if(tipo == Powerup.TipoPowerup.platanoHielo)
            {
                float distancia = 5;
                posFinal = target.position + Vector3.up * 2.7f  + aux * distancia * auxI;
                transform.LookAt(target, Vector3.up);
            }
            else if(tipo == Powerup.TipoPowerup.escudoBrireroPocionmini)
            {
                float distancia = 0;
                posFinal = target.position + Vector3.up * 5;
                transform.rotation = target.rotation;
            }
            else if(tipo == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
            {
                float distancia = 0;
                posFinal = target.position + Vector3.up * 40;
                transform.rotation = target.rotation;
            }
            else if(tipo == Powerup.TipoPowerup.platanoMartillo || tipo == Powerup.TipoPowerup.escudoMartilloPocionmini)
            {
                float distancia = 8;
                Vector3 auxT = target.position;
                auxT.y = posPlatanoMartillo.y;
                posFinal = auxT + aux * distancia * auxI;
                transform.LookAt(target, Vector3.up);
            }
            else
            {
                float distancia = 4;
                posFinal = target.position + Vector3.up * 2 + aux * distancia * auxI;
                transform.LookAt(target, Vector3.up);
            }

            // For the non-ovni types, a target in a maxi state pushes the point 4 units further
            // ahead.
            if(tipo != Powerup.TipoPowerup.escudoBrireroPocionmini && tipo != Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
            {
                if((cochePhotonCocheTarget && cochePhotonCocheTarget.estadoCocheActual == ColisionesCoche.EstadoVehiculo.maxi) || (cochePhotonCocheTarget.estadoCocheActual == ColisionesCoche.EstadoVehiculo.maxiInvencible))
                {
                    posFinal += aux * 4 * auxI;
                }
            }            

            // Once ground tracking has ended, the height snaps to target + 2 every frame.
            if(estaEnSubida)
            {
                posPlatanoMartillo.y = target.position.y + 2;
                transform.position = new Vector3(transform.position.x, posPlatanoMartillo.y, transform.position.z);
            }

            // The first bomb frame captures the current horizontal offset from the target, and
            // that offset is added for as long as the explosion lasts. This keeps the object's
            // relative place while the forward offset is zeroed.
            if (cochePhotonCocheTarget.sufriendoExplosionBomba)
            {
                if (primeraVezEnBomba)
                {
                    vectorMientrasBomba = transform.position - target.position;
                    vectorMientrasBomba.y = 0;
                    primeraVezEnBomba = false;
                }
                posFinal += vectorMientrasBomba;
            }
            else
            {
                primeraVezEnBomba = true;
            }

            // aux keeps the full posFinal, height included, while posFinal takes the current
            // height. The horizontal position therefore snaps, and the height eases toward aux at
            // 2 × deltaTime.
            aux = posFinal;
            aux.x = posFinal.x;
            aux.z = posFinal.z;
            posFinal.y = transform.position.y;
            if (modeloOvni)
            {
                transform.position = posFinal;
                transform.position = Vector3.Lerp(transform.position, aux, Time.deltaTime * 2);
                Vector3 aux2 = transform.eulerAngles;
                // Pitch is zeroed so the object stays level.
                aux2.x = 0;
                transform.eulerAngles = aux2;
            }
            else
            {
                // While the target is being repositioned after a hit, the object isn't moved. acum
                // stores how far the target's forward has turned since the first such frame,
                // negative when the object is on the target's left or straight ahead, and
                // salgoDeRecolocar is raised.
                if(cochePhotonCocheTarget.forwardAPuntoRecolocarTrasGolpe != Vector3.zero)
                {
                    
                    if(primerFw == Vector3.zero)
                    {
                        primerFw = target.forward;
                    }

                    Vector3 aux3 = target.forward;
                    aux3.y = primerFw.y;
                    
                    antiguoAngulo = Vector3.Angle(primerFw, aux3);

                    float deLado = target.transform.InverseTransformPoint(transform.position).x;

                    if(deLado <= 0)
                    {
                        antiguoAngulo = -antiguoAngulo;
                    }

                    acum = antiguoAngulo;
                    salgoDeRecolocar = true;
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, aux, Time.deltaTime * 2);
                    Vector3 aux3 = posFinal;
                    aux3.y = target.position.y;
                    // After repositioning, acum changes by 60°/s, rising when the object is on the
                    // left or ahead and falling on the right, until it lies inside ±10°. Then
                    // primerFw is cleared for the next hit.
                    if (salgoDeRecolocar)
                    {

                        float deLado2 = target.transform.InverseTransformPoint(transform.position).x;
                        if (deLado2 <= 0)
                        {
                            acum += Time.deltaTime * 60f;
                        }
                        else
                        {
                            acum -= Time.deltaTime * 60f;
                        }
                        if (acum > -10 && acum < 10)
                        {
                            primerFw = Vector3.zero;
                            salgoDeRecolocar = false;
                        }
                    }
                    else if (Vector3.Distance(target.position, transform.position) + .8f < Vector3.Distance(target.position, aux3) && acum < 180)// algo mueve el coche
                    {
                        acum += Time.deltaTime * 20;
                    }
                    else if (Vector3.Distance(posAnterior, transform.position) + .8f > Vector3.Distance(target.position, aux3) && acum > 1)
                    {
                        acum -= Time.deltaTime * 20;
                    }
                    else if (acum < -1)
                    {
                        acum += Time.deltaTime * 20;
                    }
                    // RotateAround also spins the transform, and the LookAt below restores its
                    // facing.
                    transform.position = new Vector3(posFinal.x, transform.position.y, posFinal.z);
                    transform.RotateAround(cochePhotonCocheTarget.transform.position, Vector3.up, acum);
                }
                
                transform.LookAt(target.position, Vector3.up);
            }

            return;
        }

        // Travel phase: first to 5 ahead of and 5 above the launcher, then to a type-specific
        // approach point at the target.
        Vector3 posMover;
        if (!haSalido)
        {
            posMover = cocheLanzador.position + cocheLanzador.forward * 5 + Vector3.up * 5;

            if (Vector3.Distance(transform.position, posMover) < 1)
            {
                haSalido = true;
            }
        }
        else
        {
            if (tipo == Powerup.TipoPowerup.platanoEscudo)
            {
                posMover = target.position + Vector3.up * 3 + target.forward * 5;
            }
            else if(tipo == Powerup.TipoPowerup.platanoHielo)
            {
                posMover = target.position + Vector3.up * 2.3f + target.forward * 5;
            }
            else if(tipo == Powerup.TipoPowerup.escudoBrireroPocionmini)
            {
                posMover = target.position + Vector3.up * 5;
            }
            else if(tipo == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
            {
                posMover = target.position + Vector3.up * 40;
            }
            else
            {
                posMover = target.position + Vector3.up * 1.5f + target.forward * 5;
            }
            if (Vector3.Distance(transform.position, posMover) < 1)
            {
                haLlegado = true;
                // The area variant already ran Aparicion from Start.
                if(tipo != Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
                {
                    StartCoroutine(Aparicion());
                }
            }
        }

        // Moves at a fixed 65 units/s toward posMover while copying the target's rotation.
        Vector3 direction = (posMover - transform.position).normalized;
        transform.rotation = target.rotation;
        transform.position += direction * Time.deltaTime * 65;
    }

    /// <summary>
    /// The target's forward at the first repositioning frame; Vector3.zero means none has been
    /// recorded.
    /// </summary>
    Vector3 primerFw = Vector3.zero;

    WaitForSeconds esperaLanzamiento = new WaitForSeconds(3);
    
    /// <summary>
    /// Gates all of Update.
    /// </summary>
    bool actualizar = true;

    /// <summary>
    /// Only arms the animator after 1 s; the actual throws happen in LanzarPlatanoDer and
    /// LanzarPlatanoIzq.
    /// </summary>
    IEnumerator LanzarPlatanos()
    {
        yield return new WaitForSeconds(1);
        anim.SetBool("Lanzar", true);
    }

    /// <summary>
    /// After 1 s, unless Destruir has begun, hypnotizes the target for 4 s with the effect shown.
    /// enHipnosis marks this window so that a trigger hit or OnDisable can release the target
    /// early.
    /// </summary>
    IEnumerator Hipnosis()
    {
        ColisionesCoche colCo = target.GetComponent<ColisionesCoche>();
        yield return new WaitForSeconds(1);
        if(destruyendose)
        {
            yield break;
        }
        anim.SetBool("Hipnosis", true);
        enHipnosis = true;
        if (colCo)
        {
            colCo.AplicarHipnosis(true);
        }
        efectoHipnosis.SetActive(true);
        yield return new WaitForSeconds(4);
        efectoHipnosis.SetActive(false);

        if (colCo)
        {
            colCo.AplicarHipnosis(false);
        }
        enHipnosis = false;
    }

    IEnumerator AmartillarSuelo()
    {
        yield return new WaitForSeconds(1);
        anim.SetBool("Amartillar", true);
    }

    AudioSource audioSOvni;

    /// <summary>
    /// After 1 s, restarts the ovni sound, lights luzOvni and gives the target anti-gravity for 4
    /// s, then reverses it and ends through Terminar. enHipnosis serves here as the effect-active
    /// flag.
    /// </summary>
    IEnumerator AntiGravedad()
    {
        yield return new WaitForSeconds(1);
        if(audioSOvni)
        {            
            audioSOvni.Stop();
        }
        audioSOvni = ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonLanzador.canalDefault, "sonidoOvni", 1, 0, false, cochePhotonLanzador.soyJugador);
        anim.SetBool("Gravedad", true);
        luzOvni.SetActive(true);
        enHipnosis = true;
        if(target.GetComponent<ColisionesCoche>())
        {
            target.GetComponent<ColisionesCoche>().AplicarAntiGravedad(true);
        }
        yield return new WaitForSeconds(4);
        if(audioSOvni)
        {
            audioSOvni.Stop();
        }
        luzOvni.SetActive(false);
        if(target.GetComponent<ColisionesCoche>())
        {
            target.GetComponent<ColisionesCoche>().AplicarAntiGravedad(false);
        }
        enHipnosis = false;
        Terminar();
    }

    /// <summary>
    /// Same flow as AntiGravedad, but it enables colliderCapsula and lasts 8 s, and it touches the
    /// target directly neither before nor after.
    /// </summary>
    IEnumerator AntiGravedadArea()
    {
        yield return new WaitForSeconds(1);
        if(audioSOvni)
        {
            audioSOvni.Stop();
        }
        audioSOvni = ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonLanzador.canalDefault, "sonidoOvni", 1, 0, false, cochePhotonLanzador.soyJugador);        
        anim.SetBool("Gravedad", true);
        luzOvni.SetActive(true);
        enHipnosis = true;
        colliderCapsula.SetActive(true);
        yield return new WaitForSeconds(8);
        if(audioSOvni)
        {
            audioSOvni.Stop();
        }
        colliderCapsula.SetActive(true);
        luzOvni.SetActive(false);
        enHipnosis = false;
        Terminar();
    }

    /// <summary>
    /// Plays the hammer-hit sound on the target and asks its ColisionesCoche for a 5000 jump if
    /// grounded.
    /// </summary>
    public void HacerSaltar()
    {
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonCocheTarget.canalDefault, "sonidoGolpeadoPorMartillo01", 1, 0, false);
        ColisionesCoche col = target.GetComponent<ColisionesCoche>();
        if (col)
        {
            col.AplicarSaltoSiEstoyEnSuelo(5000);
        }
    }

    public void Terminar()
    {
        // The hielo type releases hypnosis before the delayed Destruir.
        if (tipo == Powerup.TipoPowerup.platanoHielo)
        {
            ColisionesCoche col = target.GetComponent<ColisionesCoche>();
            if (col)
            {
                col.AplicarHipnosis(false);
            }
        }
        StartCoroutine(Destruir(false));
        
    }

    /// <summary>
    /// Each call fires the next right-side banana: unparented, made dynamic and pushed with 4500.
    /// The forward weight 2 − speed/40 shrinks as the target speeds up (speed 0 → 2, 20 → 1.5, 40 →
    /// 1), so faster targets get a steeper downward throw against the −1.8 up term.
    /// </summary>
    public void LanzarPlatanoDer()
    {        
        platanosDer[contDer].SetActive(true);
        platanosDer[contDer].transform.SetParent(null);
        Rigidbody rigidPlatano = platanosDer[contDer].transform.GetComponent<Rigidbody>();
        rigidPlatano.isKinematic = false;
        
        float coefVelocidad = rigidCocheTarget.velocity.magnitude;
        coefVelocidad = 1 - (coefVelocidad / 40) + 1;
        Vector3 direccion = (transform.forward * coefVelocidad - transform.up * 1.8f).normalized;
        rigidPlatano.AddForce(direccion * 4500);
        // The slot is cleared and the counter advanced; once the last one is thrown, Destruir
        // starts.
        platanosDer[contDer] = null;

        contDer++;

        if (platanosDer.Length <= contDer)
        {
            StartCoroutine(Destruir(false));
        }        
    }

    /// <summary>
    /// Mirrors the right side with a 7500 push; whichever side empties first starts Destruir.
    /// </summary>
    public void LanzarPlatanoIzq()
    {        
        platanosIzq[contIzq].SetActive(true);
        platanosIzq[contIzq].transform.SetParent(null);
        Rigidbody rigidPlatano = platanosIzq[contIzq].transform.GetComponent<Rigidbody>();
        rigidPlatano.isKinematic = false;
        float coefVelocidad = rigidCocheTarget.velocity.magnitude;
        coefVelocidad = 1 - (coefVelocidad / 40) + 1;
        Vector3 direccion = (transform.forward * coefVelocidad - transform.up * 1.8f).normalized;
        rigidPlatano.AddForce(direccion * 7500);
        platanosIzq[contIzq] = null;
        contIzq++;
        if (platanosIzq.Length <= contIzq)
        {
            StartCoroutine(Destruir(false));
        }
    }

    bool primeraVezEnBomba = true;
    Vector3 vectorMientrasBomba = Vector3.zero;

    /// <summary>
    /// The area variant reacts only to other instances of this component. Missiles, objects on the
    /// "powerups" layer and obstacle-layer "PowerUp" objects destroy this object, and their root is
    /// destroyed too unless it carries CochePhoton.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        MonoLanzadorPlatanos aux = other.GetComponent<MonoLanzadorPlatanos>();
        if(tipo == Powerup.TipoPowerup.escudoPocionMaxiPocionMini && !aux)
        {
            return;
        }
        bool destruir = false;

        if (other.CompareTag("Misil") || other.gameObject.layer == LayerMask.NameToLayer("powerups") || (other.gameObject.layer == LayerMask.NameToLayer("obstacle") && other.CompareTag("PowerUp")))
        {
            destruir = true;
            if (!other.transform.root.GetComponent<CochePhoton>())
            {
                Destroy(other.transform.root.gameObject);
            }
        }
        else if(other.CompareTag("ColliderTriggerMartillo") || other.CompareTag("Pollo") || other.CompareTag("MonoNube") && aux.target == target && aux.tiempoActivado < tiempoActivado)
        {
            destruir = true;
        }

        // The hit path disables the sphere so it can't trigger again, and it skips Destruir's
        // first 1 s wait.
        if (destruir)
        {
            sphere.enabled = false;
            destruyendose = true;

            if(cochePhotonCocheTarget)
            {
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonCocheTarget.canalDefault, "SonidoMonoNubeGolpeado", 1, 0, false);
            }


            ColisionesCoche colCo = target.GetComponent<ColisionesCoche>();
            if(enHipnosis && colCo)
            {
                colCo.AplicarHipnosis(false);
            }
            StartCoroutine(Destruir(true));
        }        
    }

    bool enHipnosis;

    /// <summary>
    /// Set on the way out; Hipnosis checks it before applying its effect.
    /// </summary>
    bool destruyendose = false;

    /// <summary>
    /// Unity also calls this on destroy. It stops the ovni sound and releases hypnosis if active.
    /// For the banana types it clears soyAtacadoPorMonoNube, first calling the pilot's
    /// ApagarEncenderPlatanosCabeza(true) if the target's restore coroutine is running, its tire
    /// friction is 0 and the flag is still set.
    /// </summary>
    private void OnDisable()
    {
        if(audioSOvni)
        {
            audioSOvni.Stop();
        }
        if (enHipnosis && target)
        {
            ColisionesCoche colCo = target.GetComponent<ColisionesCoche>();
            if (colCo)
            {
                colCo.AplicarHipnosis(false);
            }
        }
        if(tipo == Powerup.TipoPowerup.platanoEscudo || tipo == Powerup.TipoPowerup.escudoPlatanoPocionmini)
        {
            if(target)
            {
                ColisionesCoche col = target.GetComponent<ColisionesCoche>();
                if(col && col.corutinaRestaurarPlatano != null && col.m_VehicelCtl.tireFriction == 0 && cochePhotonCocheTarget.soyAtacadoPorMonoNube)
                {
                    col.configKart.piloto.ApagarEncenderPlatanosCabeza(true);
                }
            }
            if(cochePhotonCocheTarget)
            {
                cochePhotonCocheTarget.soyAtacadoPorMonoNube = false;
            }
            
        }
    }

    /// <summary>
    /// Clears the animator bools, marks destruyendose, optionally waits 1 s, plays the appearance
    /// particles and hides modeloMono and efectoHipnosis. After 1.5 s more it stops the sound and
    /// destroys the object: 2.5 s in total, or 1.5 s with sinTiempo.
    /// </summary>
    IEnumerator Destruir(bool sinTiempo = false)
    {
        anim.SetBool("Lanzar", false);
        anim.SetBool("Amartillar", false);
        anim.SetBool("Hipnosis", false);
        destruyendose = true;

        if (!sinTiempo)
        {
            yield return new WaitForSeconds(1);
        }
        if(particulaAparicion)
        {
            particulaAparicion.Play();
        }
        if (modeloMono)
        {
            modeloMono.SetActive(false);
        }
        if (efectoHipnosis)
        {
            efectoHipnosis.SetActive(false);
        }
        yield return new WaitForSeconds(1.5f);
        if(audioSOvni)
        {
            audioSOvni.Stop();
        }
        Destroy(gameObject);
    }
}
