/*
 * Drives a chicken projectile that, once launched, runs along the ground in a fixed horizontal
 * direction while it grows, and removes itself ten seconds after it spawns in any case. Atacar
 * starts the run, either when another script calls it or on the first physics collision, and it
 * removes the Rigidbody and collider so that Update moves the transform directly. While attacking,
 * Update ramps the scale and feather particles over tiempoScale seconds, snaps the height to the
 * ground with a downward raycast once every seventeen frames, and moves forward at a speed scaled
 * by the mutation and car factors. A mutation flag can start a coroutine that drops bananas, bombs
 * or ice blocks behind it, and CambiarDireccion lets a new launcher turn it around.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GallinaLoca : MonoBehaviour
{
    /// <summary>
    /// Base scale that the interpolated growth factor multiplies; Start sets it to one.
    /// </summary>
    Vector3 escalaInicial;
    /// <summary>
    /// Seconds the growth ramp lasts, because pasitoScale is elapsed time divided by this value;
    /// with 0.5, a chicken 0.25 s into its attack is at pasitoScale 0.5.
    /// </summary>
    public float tiempoScale = 0.5f;
    float tiempoInicial;
    [HideInInspector]
    public Vector3 direccionAtaque;
    /// <summary>
    /// Orientation captured when the attack begins or the direction changes; Update reapplies it
    /// every frame so the chicken's rotation stays locked.
    /// </summary>
    Vector3 eulersAtacando = Vector3.zero;

    public Rigidbody rb;
    public Collider miCollider;


    [HideInInspector]
    public float multiplicadorEscalaMutacion = 1;
    [HideInInspector]
    public float multiplicadorVelocidadMutacion = 1;
    [HideInInspector]
    public float FactorVelocidadDelCoche = 1;
    /// <summary>
    /// Starts above 15 so the first attacking frame raycasts at once; after that ticks resets to 0
    /// and counts up to 16, so the raycast runs one frame in seventeen.
    /// </summary>
    int ticks = 31;

    int layerMaskSueloFondo;
    /// <summary>
    /// Gate for all movement in Update; Atacar sets it and OnCollisionEnter checks it so a second
    /// collision does not restart the attack.
    /// </summary>
    bool atacar;

    public Animator miAnimator;
    public ParticleSystem particulasPlumas;

    public enum ObjetoAInstanciar
    {
        ninguno,
        platanos,
        bombas,
        hielos

    }
    //al ser murci y hyper es un valor distinto por lo que no pongo tooltips
    [HideInInspector]
    public bool instanciarObjetosPorMutacion;
    /// <summary>
    /// Counts loop passes rather than objects and is never reset, which together with the flag
    /// being cleared in Update keeps the spawning to a single run.
    /// </summary>
    int numObjetosInstanciados;

    [HideInInspector]
    public float escalaInicio = 1f;

    [HideInInspector]
    public ObjetoAInstanciar objetoAInstanciar;


    /// <summary>
    /// One cached half-second wait reused between every spawn.
    /// </summary>
    WaitForSeconds esperar = WaitsForCorutines.dameEspera(0.5f);


    public bool animacionMartillo;

    /// <summary>
    /// Found in Start; its idPhotonLanzador selects the growth target and is copied onto the
    /// bananas and ice blocks so they share the same launcher.
    /// </summary>
    ColliderAtaquePowerup colliderAtaqueMio;
    [HideInInspector]
    public Collider colliderDelLanzador;

    MutacionGallina mutacionGallina;
    ParticleSystem particulasAgua;

    /// <summary>
    /// Set on the first successful ground hit; only after it is set does a missed raycast trigger
    /// the explosion, and clearing it afterwards makes that explosion happen once.
    /// </summary>
    bool heTocadoSuelo;
    float pasitoScale;
    float tiempoUltimoTerremoto;

    /// <summary>
    /// Begins the run: it flattens the stored direction onto the horizontal plane and faces along
    /// it, then removes the physics body so the collider can no longer raise OnCollisionEnter.
    /// </summary>
    public void Atacar()
    {
        atacar = true;
        tiempoInicial = Time.time;
        // Flattening drops the vertical part before normalizing, e.g. (3, 5, 4) becomes (0.6, 0,
        // 0.8).
        direccionAtaque = new Vector3(direccionAtaque.x, 0, direccionAtaque.z).normalized;
        // A purely vertical or zero direction flattens to zero, so it falls back to the chicken's
        // own forward vector, flattened the same way.
        if (direccionAtaque == Vector3.zero)
        {
            direccionAtaque = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
        }
        transform.forward = direccionAtaque;
        eulersAtacando = transform.eulerAngles;
        Destroy(rb);
        rb = null;
        Destroy(miCollider);
        miCollider = null;

    }

    void Start()
    {
        layerMaskSueloFondo = LayerMask.GetMask("suelo", "fondo");
        escalaInicial = Vector3.one * 1;
        if (animacionMartillo)
        {
            miAnimator.SetBool("CorrerMartillo", true);
        }
        else
        {
            miAnimator.SetBool("Correr", true);
        }

        // The ten-second lifetime counts from spawn, not from the moment the attack starts.
        StartCoroutine(DestruirPasadoUnTiempo());

        colliderAtaqueMio = transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>();

        mutacionGallina = GetComponent<MutacionGallina>();

        particulasAgua = transform.Find("ParticulasAgua").GetComponent<ParticleSystem>();
    }

    public void AnimacionCorrerConMartillo()
    {
        miAnimator.SetBool("CorrerMartillo", true);
    }



    /// <summary>
    /// Maps the growth progress onto particle size, speed and emitter radius; Mathf.Lerp clamps t
    /// to 0..1, so at 0.5 the size is 0.8, the speed 2.25 and the radius 2.1.
    /// </summary>
    void CambiarEscalaParticulasPlumas(float escala)
    {
        //esto es demasiado rebuscado y muy super optimizable pero no me importa nada

        var main = particulasPlumas.main;
        main.startSize = Mathf.Lerp(0.1f, 1.5f, escala);
        main.startSpeed = Mathf.Lerp(0.5f, 4f, escala);

        var shape = particulasPlumas.shape;
        shape.radius = Mathf.Lerp(0.2f, 4f, escala);

    }

    void Update()
    {
        if (atacar)
        {
            // The flag is cleared before the coroutine starts so it starts only once, even though
            // this branch runs every frame.
            if (instanciarObjetosPorMutacion)
            {
                instanciarObjetosPorMutacion = false;
                StartCoroutine(InstanciarObjetos());
            }
            transform.eulerAngles = eulersAtacando;

            // Growth stops once progress reaches 0.99; the last step can reach or pass 1, and Lerp
            // clamps that to the target scale, which the chicken then keeps.
            if (pasitoScale < 0.99f)
            {
                pasitoScale = (Time.time - tiempoInicial) / tiempoScale;
                //La escala inicial es distinta si es gallina normal o gallina que ha hecho dash(no pondrá platanos)

                float escalaAIr = 0;

                // A launcher id of -20 grows toward 8.1 and any other id toward 18, both times the
                // mutation multiplier; from escalaInicio 1 at progress 0.5 that gives 4.55 or 9.5.
                if (colliderAtaqueMio.idPhotonLanzador == -20)
                {
                    escalaAIr = Mathf.Lerp(escalaInicio, 8.1f * multiplicadorEscalaMutacion, pasitoScale);
                }
                else
                {
                    escalaAIr = Mathf.Lerp(escalaInicio, 18 * multiplicadorEscalaMutacion, pasitoScale);
                }



                transform.localScale = escalaInicial * escalaAIr;

                CambiarEscalaParticulasPlumas(pasitoScale);
            }


            // The height is replaced only on raycast frames; on every other frame the current y is
            // kept, so a downward direction keeps sinking between raycasts.
            Vector3 posiMiqui = transform.position;

            if (ticks > 15)
            {
                ticks = 0;
                //raycast de alturas


                RaycastHit hitAltura;
                Vector3 pos = transform.position + Vector3.up * 10;

                // The ray starts 10 units above the chicken and finds the ground or background
                // below it; origin height minus hit distance is the ground height, e.g. y 2 with a
                // hit at distance 11 gives y 1.
                if (Physics.Raycast(transform.position + Vector3.up * 10, -Vector3.up, out hitAltura, Mathf.Infinity, layerMaskSueloFondo))
                {
                    if (!heTocadoSuelo)
                    {

                        heTocadoSuelo = true;
                    }
                    posiMiqui.y = pos.y - hitAltura.distance;
                }
                else if (heTocadoSuelo && mutacionGallina != null && mutacionGallina.tipo != Powerup.TipoPowerup.gallinaEscudo)
                {//si estoy en el aire trato de explotar ya que significara que he sido una gallina muy saltarina
                 //no me desvanezco si no que exploto

                    particulasPlumas.transform.SetParent(null);
                    // The feathers and water are detached first so they outlive the chicken and
                    // are no longer stretched by its grown scale, then reset to unit scale.
                    particulasPlumas.transform.localScale = Vector3.one;
                    // Continuous emission stops and a single burst of 30 feathers stands in for
                    // the explosion.
                    particulasPlumas.Stop();
                    particulasPlumas.Emit(30);


                    particulasAgua.transform.SetParent(null);
                    particulasAgua.transform.localScale = Vector3.one;
                    particulasAgua.transform.position = transform.position;
                    particulasAgua.Play();
                    // For its last two seconds the chicken heads straight down instead of forward.
                    direccionAtaque = Vector3.down;

                    Destroy(particulasAgua.gameObject, 2);
                    Destroy(particulasPlumas.gameObject, 2);
                    Destroy(this.gameObject, 2);
                    heTocadoSuelo = false;
                }

                //exclusiva para pocion maxi

                if (mutacionGallina != null && mutacionGallina.tipo == Powerup.TipoPowerup.gallinaPocionmaxi)
                {//cada medio segundo genero temblor

                    // Only checked on raycast frames, so the half-second shake interval lands on
                    // the next raycast frame after 0.5 s has passed.
                    if (Time.time - tiempoUltimoTerremoto > 0.5f)
                    {
                        tiempoUltimoTerremoto = Time.time;
                        GameManager.EfectoTemblorEnLosCochesQueTengoCerca(transform.position, 50, 1);
                    }


                }


            }
            else
            {
                ticks++;
            }

            transform.position = posiMiqui;
            // Base speed is 50 units per second; a car factor of 1.5 with mutation 1 gives 75
            // units per second.
            transform.position += direccionAtaque * 50 * multiplicadorVelocidadMutacion * FactorVelocidadDelCoche * Time.deltaTime;
        }
    }

    /// <summary>
    /// Spawns one kind of object every half second for eight passes; bananas and ice also drop a
    /// second copy on passes 0, 2, 4 and 6, which gives 12 of those and 8 bombs.
    /// </summary>
    IEnumerator InstanciarObjetos()
    {
        yield return null;//un frame antes pq sino tmb me da casos igual de los 999ms

        switch (objetoAInstanciar)
        {
            case ObjetoAInstanciar.platanos:
                while (numObjetosInstanciados < 8)
                {
                    yield return esperar;
                    GameObject platano = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "platano");
                    Vector3 puntoInstanciacion = transform.position;
                    puntoInstanciacion.y += 3;
                    // The first banana appears half a unit to the right and 3 up, and is pushed
                    // rightward; the even-pass copy mirrors this to the left.
                    puntoInstanciacion += transform.right / 2;
                    platano.transform.position = puntoInstanciacion;
                    platano.transform.localScale = Vector3.one * 4;
                    platano.GetComponent<Rigidbody>().AddForce(transform.right * 150, ForceMode.Force);
                    Transform ctrigger = platano.transform.Find("collider-trigger");

                    ColliderAtaquePowerup caatrigger = ctrigger.GetComponent<ColliderAtaquePowerup>();

                    // The banana copies the chicken's launcher collision data and id, so it counts
                    // as coming from the same launcher.
                    caatrigger.colisionesCocheDelLanzador = colliderAtaqueMio.colisionesCocheDelLanzador;
                    caatrigger.idPhotonLanzador = colliderAtaqueMio.idPhotonLanzador;

                    Destroy(platano.transform.Find("Recoger").gameObject);

                    // The chicken's own trigger and each spawned object's collider ignore each
                    // other, so the chicken does not hit what it drops.
                    Physics.IgnoreCollision(transform.Find("collider-trigger").GetComponent<Collider>(), ctrigger.GetComponent<Collider>());

                    if (numObjetosInstanciados % 2 == 0)
                    {
                        GameObject platano2 = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "platano");
                        puntoInstanciacion = transform.position;
                        puntoInstanciacion.y += 3;
                        puntoInstanciacion -= transform.right / 2;
                        platano2.transform.position = puntoInstanciacion;
                        platano2.transform.localScale = Vector3.one * 4;
                        platano2.GetComponent<Rigidbody>().AddForce(-transform.right * 150, ForceMode.Force);
                        ctrigger = platano2.transform.Find("collider-trigger");

                        ColliderAtaquePowerup ca2trigger = ctrigger.GetComponent<ColliderAtaquePowerup>();
                        ca2trigger.colisionesCocheDelLanzador = colliderAtaqueMio.colisionesCocheDelLanzador;
                        ca2trigger.idPhotonLanzador = colliderAtaqueMio.idPhotonLanzador;

                        Destroy(platano2.transform.Find("Recoger").gameObject);

                        Physics.IgnoreCollision(transform.Find("collider-trigger").GetComponent<CapsuleCollider>(), ctrigger.GetComponent<SphereCollider>());
                    }

                    numObjetosInstanciados++;
                }
                break;
            case ObjetoAInstanciar.bombas:
                while (numObjetosInstanciados < 8)
                {
                    yield return esperar;
                    GameObject bomba = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Bomba");
                    Vector3 puntoInstanciacion = transform.position;
                    puntoInstanciacion.y += 3;
                    bomba.transform.position = puntoInstanciacion;
                    // Bombs get a random tilt on each axis and no launcher data.
                    bomba.transform.eulerAngles = new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), Random.Range(-90f, 90f));
                    bomba.transform.localScale = Vector3.one * 2;

                    Physics.IgnoreCollision(transform.Find("collider-trigger").GetComponent<CapsuleCollider>(), bomba.transform.GetComponent<BoxCollider>());

                    numObjetosInstanciados++;
                }
                break;

            case ObjetoAInstanciar.hielos:
                while (numObjetosInstanciados < 8)
                {
                    yield return esperar;
                    GameObject hielo = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Hielo");
                    Vector3 puntoInstanciacion = transform.position;
                    puntoInstanciacion.y += 3;
                    puntoInstanciacion += transform.right / 2;
                    hielo.transform.position = puntoInstanciacion;
                    hielo.transform.localScale = Vector3.one * 8;
                    // Ice blocks are heavy and lose FrenarseComoPlatano, which would otherwise
                    // zero or damp their velocity on contact and rescale them to 5, so they keep
                    // scale 8.
                    hielo.GetComponent<Rigidbody>().mass = 1000;
                    Destroy(hielo.GetComponent<FrenarseComoPlatano>());


                    Transform ctrigger = hielo.transform.Find("collider-trigger");
                    ColliderAtaquePowerup caatrigger = ctrigger.GetComponent<ColliderAtaquePowerup>();
                    caatrigger.colisionesCocheDelLanzador = colliderAtaqueMio.colisionesCocheDelLanzador;
                    caatrigger.idPhotonLanzador = colliderAtaqueMio.idPhotonLanzador;

                    Destroy(hielo.transform.Find("Recoger").gameObject);
                    Physics.IgnoreCollision(transform.Find("collider-trigger").GetComponent<CapsuleCollider>(), ctrigger.GetComponent<CapsuleCollider>());

                    if (numObjetosInstanciados % 2 == 0)
                    {
                        GameObject hielo2 = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Hielo");
                        puntoInstanciacion = transform.position;
                        puntoInstanciacion.y += 3;
                        puntoInstanciacion -= transform.right / 2;
                        hielo2.transform.position = puntoInstanciacion;
                        hielo2.transform.localScale = Vector3.one * 8;
                        hielo2.GetComponent<Rigidbody>().mass = 1000;
                        Destroy(hielo2.GetComponent<FrenarseComoPlatano>());

                        ctrigger = hielo2.transform.Find("collider-trigger");

                        ColliderAtaquePowerup ca2trigger = ctrigger.GetComponent<ColliderAtaquePowerup>();
                        ca2trigger.colisionesCocheDelLanzador = colliderAtaqueMio.colisionesCocheDelLanzador;
                        ca2trigger.idPhotonLanzador = colliderAtaqueMio.idPhotonLanzador;

                        Destroy(hielo2.transform.Find("Recoger").gameObject);

                        Physics.IgnoreCollision(transform.Find("collider-trigger").GetComponent<CapsuleCollider>(), ctrigger.GetComponent<CapsuleCollider>());
                    }

                    numObjetosInstanciados++;
                }
                break;
        }



    }

    /// <summary>
    /// Any physical collision before the attack starts it; afterwards the Rigidbody and collider
    /// are destroyed, so this only fires before that point.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (!atacar)
        {
            Atacar();
        }
    }
    /// <summary>
    /// Redirects the chicken: it restores collisions with the previous launcher, then ignores the
    /// new one, so each launcher in turn is immune only while it owns the chicken.
    /// </summary>
    public void CambiarDireccion(Vector3 newDir, Collider colliderNuevoLanzador)
    {
        direccionAtaque = new Vector3(newDir.x, 0, newDir.z).normalized;

        transform.LookAt(transform.position + direccionAtaque);
        // The rotation is recaptured because Update overwrites the orientation with this value
        // every frame.
        eulersAtacando = transform.eulerAngles;
        Collider col = transform.Find("collider-trigger").GetComponent<CapsuleCollider>();

        // Unity's boolean check on objects skips null or destroyed colliders.
        if (colliderDelLanzador)
        {
            Physics.IgnoreCollision(colliderDelLanzador, col, false);
        }

        colliderDelLanzador = colliderNuevoLanzador;


        if (colliderDelLanzador)
        {
            Physics.IgnoreCollision(colliderDelLanzador, col);
        }


    }

    private void OnDisable()
    {//por si tengo escolares normales y el modificador de escala recibido por murci, esto provocaria multiplicar por 0
        // Disabling resets both multipliers to their neutral value of 1.
        multiplicadorVelocidadMutacion = 1;
        multiplicadorEscalaMutacion = 1;
    }

    IEnumerator DestruirPasadoUnTiempo()
    {//a los 10 segundos desaparezco, esto es resiliencia para que los bugs temporales que tenga no me provoquen una explosion de gallinas que hace todo mucho más lento
        yield return WaitsForCorutines.dameEspera(10);
        Destroy(this.gameObject);
    }
}
