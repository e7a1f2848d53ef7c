/*
 * Runs a barrel bomb's lifecycle: a fuse timer started by Activar, an optional red blink that
 * speeds up until detonation, and a trigger that detonates early when a car touches it.
 * ActivarBomba is the one detonation path for the timer, the car trigger and outside callers such
 * as BombaRompeCarreteras, and haExplotado lets it run only once per arming. Other contacts only
 * play an impact sound and halve the body's speed. After detonating, the object is destroyed, or,
 * when lanzadoPorZepelin is set, reset, disabled and reparented under mono so it can be armed
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Bomba : MonoBehaviour
{
    /// <summary>
    /// Guard that lets ActivarBomba run only once until Resetear clears it; once it is set,
    /// OnTriggerEnter also stops detonating on cars.
    /// </summary>
    private bool haExplotado;
    /// <summary>
    /// Set at detonation; Parpadeo keeps blinking only while this is false.
    /// </summary>
    public bool expandir;
    public float tiempoExplosion = 5;
    public float duracionExplosion = 2;
    public bool esPorDisparo;
    public bool lanzadoPorZepelin;
    [HideInInspector]
    public Transform mono;
    void Start()
    {
        if (esMartilloThor)
        {
            GetComponent<SphereCollider>().enabled = false;
        }
        // Zeppelin bombs are not armed here and stay idle until Activar is called; they only store
        // the starting local pose of each child of the first child.
        if (lanzadoPorZepelin)
        {
            Transform missile = transform.GetChild(0);
            posIniciales = new Vector3[missile.childCount];
            rotIniciales = new Vector3[missile.childCount];
            for (int i = 0; i < missile.childCount; i++)
            {
                posIniciales[i] = missile.GetChild(i).localPosition;
                rotIniciales[i] = missile.GetChild(i).localEulerAngles;
            }
        }
        else
        {
            Activar();
        }
        

    }
    private Vector3[] posIniciales;
    private Vector3[] rotIniciales;
    public void Activar()
    {
        
        StartCoroutine(TiempoExplosion());
        if (!esPorDisparo)
        {
            StartCoroutine(Parpadeo());
        }
    }

    /// <summary>
    /// Car colliders whose collisions with this bomb were turned off on contact; Resetear turns
    /// them back on and empties the list.
    /// </summary>
    private List<Collider> ignorados = new List<Collider>();
    void Update()
    {
      
        

    }

    IEnumerator TiempoExplosion()
    {
        yield return WaitsForCorutines.dameEspera(tiempoExplosion);

        expandir = true;
        StartCoroutine(ActivarBomba());
    }

    IEnumerator Parpadeo()
    {
        // Needs at least one MeshRenderer under the first child, since mesh[0] supplies the red
        // value restored on every other toggle.
        MeshRenderer[] mesh = transform.GetChild(0).GetComponentsInChildren<MeshRenderer>();
        float oldRed = mesh[0].material.color.r;
        bool Original = true;
        // The wait between toggles starts at 0.75 s and drops by 0.02 s before each toggle,
        // clamped to 0..1: the first wait is 0.73 s, the 37th is 0.01 s and from the 38th on it is
        // 0, so the blink speeds up until expandir ends the loop.
        float tiempo = 0.75f;
        while (!expandir)
        {
            tiempo -= 0.02f;
            tiempo = Mathf.Clamp01(tiempo);

            if (Original)
            {
                for (int i = 0; i < mesh.Length; i++)
                {
                    mesh[i].material.color = new Color(oldRed, mesh[i].material.color.g, mesh[i].material.color.b, mesh[i].material.color.a);
                }

                Original = false;
            }
            else
            {
                for (int i = 0; i < mesh.Length; i++)
                {
                    // The blink state writes a red of 20, far past the usual 0..1 range, and
                    // forces alpha to 1.
                    mesh[i].material.color = new Color(20f, mesh[i].material.color.g, mesh[i].material.color.b, 1f);
                }
                Original = true;
            }
            yield return new WaitForSeconds(tiempo);
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        // A car-layer collider with no ColisionesCoche at its root does nothing; other layers, and
        // cars that touch after detonation, take the impact branch below.
        if (collision.gameObject.layer == LayerMask.NameToLayer("coche") && !haExplotado)
        {
            ColisionesCoche coche1 = collision.transform.root.GetComponent<ColisionesCoche>();
            if (coche1 != null)
            {
                // Stops physical contact with that car and remembers the collider so Resetear can
                // restore it.
                Physics.IgnoreCollision(GetComponent<Collider>(), collision, true);
                ignorados.Add(collision);
                StartCoroutine(ActivarBomba());
                expandir = true;
            }

        
        }
        else
        {
            string audio;

            // A randomSonido of -1 means one of three impact clips is picked, because Range's int
            // upper bound is exclusive; otherwise the manager's fixed number is used.
            if (ManagerSonidos.instance.randomSonido == -1)
            {
                audio = "ImpactoBarrilSuelo" + UnityEngine.Random.Range(1, 4);
            }
            else
            {
                audio = "ImpactoBarrilSuelo" + ManagerSonidos.instance.randomSonido;
            }
            ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(audio, transform.position, 1,0,false,false,-1,-1);
            // Each non-car hit halves the current velocity, e.g. (8,0,4) becomes (4,0,2).
            GetComponent<Rigidbody>().velocity =GetComponent<Rigidbody>().velocity / 2;
        }
    }
    public bool esMartilloThor;
    [HideInInspector]
    public MartilloThor martilloThor;
    

    public IEnumerator ActivarBomba()
    {
        if (haExplotado)
        {
            yield break;
        }
        haExplotado = true;
        
       
        if (!esPorDisparo)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        if (!esMartilloThor)
        {
            // Except for the hammer, moves the object returned by the asset manager's Explosion_V2
            // lookup to the bomb; zeppelin bombs also switch on its radius effect.
            GameObject Explot = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Explosion_V2");
            Explot.transform.position = transform.position;
            
            
            if (lanzadoPorZepelin)
            {
                Explot.GetComponent<explosionv2>().efectoRadio = true;
                
            }
        }
       
        // The hammer waits duracionExplosion before the hammer is removed; every other bomb waits
        // one frame before cleanup.
        if (esMartilloThor)
        {
            yield return WaitsForCorutines.dameEspera(duracionExplosion);
        }
        else
        {
            yield return null;
        }
        if (esMartilloThor)
        {
            martilloThor.QuitarMartillo();
        }
        if (!lanzadoPorZepelin)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Resetear();
        }

       
    }

    /// <summary>
    /// Returns a zeppelin bomb to an idle, re-armable state: mesh shown, car collisions restored,
    /// constraints cleared, both flags reset, then disabled and parented under mono. The flags must
    /// be reset, or the guard in ActivarBomba would reject the next detonation.
    /// </summary>
    private void Resetear()
    {
        transform.GetChild(0).gameObject.SetActive(true);
      
        for (int i = 0; i < ignorados.Count; i++)
        {
            Physics.IgnoreCollision(GetComponent<Collider>(), ignorados[i], false);
        }
        ignorados.Clear();
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        haExplotado = false;
        expandir = false;
        gameObject.SetActive(false);
        transform.SetParent(mono);
    }
}
