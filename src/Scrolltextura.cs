/*
 * Scrolls a sign's texture and, when something hits the sign, swaps it for a set of physics pieces
 * and later restores it. Start caches components, finds the sibling "CartelRoto" and
 * "DetectorParaRespawn" objects and records each piece's starting pose. OnCollisionEnter hides the
 * whole sign, blows the pieces apart and starts reposicionarCartel, which waits until the detector
 * reports no cars, puts the pieces back and grows muroDinamico before showing the sign again.
 * yaEstaRoto blocks a second break until that reset finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scrolltextura : MonoBehaviour {
    public GameObject muroDinamico;
    Renderer rend;
    public float scrollSpeed = 1f;
    float valorActual;
    /// <summary>
    /// Only x changes each frame; y stays at 0.01.
    /// </summary>
    Vector2 aux = new Vector2(0, 0.01f);
    
    
    GameObject muroRoto;
    bool yaEstaRoto;
    MeshRenderer meshRenderer;
    BoxCollider boxCollider;
    AudioSource m_audiosource;

    detectorParaRespawn cochesDentro;
    
    List<Vector3> posicionPiezas;
    List<Quaternion> rotacionPiezas;
    public Rigidbody[] rigidsDeLosTrozos;

    /// <summary>
    /// Shared by every instance; the first instance to run Start gets index 0 and is the only one
    /// that scrolls.
    /// </summary>
    public static int contadorIndex = 0;
    public int miIndex = 0;

    /// <summary>
    /// espera1 is yielded once before the car check, espera2 between each later check.
    /// </summary>
    WaitForSeconds espera1 = WaitsForCorutines.dameEspera(4);
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(1);
    
    private const string mainText = "_MainTex";
    
    private void Start() {
        miIndex = contadorIndex;
        contadorIndex++;

        rend = GetComponent<Renderer>();
        valorActual = 0;
        yaEstaRoto = false;
        meshRenderer = GetComponent<MeshRenderer>();
        boxCollider = GetComponent<BoxCollider>();

        m_audiosource = GetComponent<AudioSource>();
        m_audiosource.dopplerLevel = 1f;
        m_audiosource.spread = 90f;
        m_audiosource.rolloffMode = AudioRolloffMode.Linear;
        m_audiosource.minDistance = 1f;
        m_audiosource.maxDistance = 50f;

        // Transform.Find returns null if the parent lacks this child, and reading .gameObject on
        // null throws.
        muroRoto = gameObject.transform.parent.Find("CartelRoto").gameObject;
        posicionPiezas = new List<Vector3>();
        rotacionPiezas = new List<Quaternion>();
        rigidsDeLosTrozos = muroRoto.GetComponentsInChildren<Rigidbody>();

        // Both lists follow the order of rigidsDeLosTrozos, so index i in reposicionarCartel
        // restores piece i.
        foreach(Rigidbody rb in rigidsDeLosTrozos)
        {
            posicionPiezas.Add(rb.transform.position);
            rotacionPiezas.Add(rb.transform.rotation);
        }

        cochesDentro = gameObject.transform.parent.Find("DetectorParaRespawn").gameObject.GetComponent<detectorParaRespawn>();

        // The low-quality material goes on this renderer, on each child piece with a MeshRenderer,
        // and on muroDinamico.
        if(ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja && gameObject.name == "CartelEntero")
        {
            meshRenderer.material = GameManager.instance.cartelcurvaMatLow;
            for(int i = 0; i < muroRoto.transform.childCount;i++)
            {
                if(muroRoto.transform.GetChild(i) && muroRoto.transform.GetChild(i).GetComponent<MeshRenderer>())
                {
                    muroRoto.transform.GetChild(i).GetComponent<MeshRenderer>().material = GameManager.instance.cartelcurvaMatLow;
                    muroDinamico.GetComponent<MeshRenderer>().material = GameManager.instance.cartelcurvaMatLow;
                }
            }
        }
    
    }

    

    // Update is called once per frame
    void Update() {
        if(miIndex == 0){
            // The value keeps falling; with scrollSpeed 1 it drops by 1 per second, one full
            // texture width.
            valorActual -= Time.deltaTime * scrollSpeed;
            aux.x = valorActual;
                
            if(rend.sharedMaterials[0] != null)
            {
                // Setting the offset on a shared material affects every renderer that uses it, so
                // one instance moves them all.
                rend.sharedMaterials[0].SetTextureOffset(mainText, aux);
            }
        }
    }

    private void OnDestroy() {
        // Resetting the counter lets the next set of signs start again at index 0, and zeroing the
        // offset undoes the change to the shared material.
        contadorIndex = 0;
        if(rend.sharedMaterials[0] != null)
        {
            rend.sharedMaterials[0].SetTextureOffset(mainText, Vector3.zero);
        }   
    }

    /// <summary>
    /// Shows the piece, waits, spawns the explosion particles where the piece ended up, then hides
    /// it.
    /// </summary>
    IEnumerator adiosTrozo(GameObject trozo)
    {
        trozo.SetActive(true);
        yield return WaitsForCorutines.dameEspera(2.2f);

        GameObject particulasExplosion = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", GameManager.instance.particulasPowerUps[3].name);
        particulasExplosion.transform.position = trozo.transform.position;
        particulasExplosion.transform.rotation = Quaternion.identity;
        
        trozo.SetActive(false);
    }

    IEnumerator reposicionarCartel(GameObject muroRoto)
    {
        yield return espera1;
        // Restoration is held back while the detector counts any car inside.
        while(cochesDentro.cochesDentro > 0)
        {
            yield return espera2;
        }
        muroRoto.SetActive(false);
        boxCollider.enabled = true;

        StartCoroutine(EscalarMuro());

        int i = 0;
        foreach(Rigidbody rb in rigidsDeLosTrozos)
        {
            rb.velocity = Vector3.zero;
            rb.transform.position = posicionPiezas[i];
            rb.transform.rotation = rotacionPiezas[i];
            i++;
        }
        yaEstaRoto = false;
    }

    /// <summary>
    /// t rises by 2 per second, so the wall grows in about half a second; with a start scale x of
    /// 3, t = 0.25 gives a uniform scale of 0.75.
    /// </summary>
    public IEnumerator EscalarMuro()
    {
        float t = 0;
        float miEscala = muroDinamico.transform.localScale.x;
        muroDinamico.SetActive(true);

        while (t < 1)
        {
            t +=  Time.deltaTime * 2f;
            // On the last step it hides the growing wall and shows the intact sign's mesh.
            if(t > 1)
            {
                t = 1;
                muroDinamico.SetActive(false);
                meshRenderer.enabled = true;
            }
            float easedValue = Mathf.Lerp(0, miEscala, t);
            muroDinamico.transform.localScale = Vector3.one * easedValue;
            yield return null;
        }
        
    }

    private void OnCollisionEnter(Collision item) {
        if(yaEstaRoto)return;

        if(item.contacts.Length > 0)
        {
            yaEstaRoto = true;

            muroRoto.SetActive(true);
            ReproducirSonidoCristal();

            // The force is 200 times the impulse, clamped: impulse 3 gives 600, impulse 1 gives
            // 400, and impulse 10 gives 900.
            float media = Mathf.Clamp(item.impulse.magnitude*200f, 400f, 900f);
            if(media < 400){
                media = 400f;
            }

            foreach(Rigidbody rb in rigidsDeLosTrozos)
            {
                StartCoroutine(adiosTrozo(rb.gameObject));
                // Every piece is pushed from the first contact point, with a radius of 2.5.
                rb.AddExplosionForce(media, item.contacts[0].point, 2.5f);
            }

            // The sign is hidden and stops colliding until reposicionarCartel turns the collider
            // back on.
            meshRenderer.enabled = false;
            boxCollider.enabled = false;
            StartCoroutine(reposicionarCartel(muroRoto));
            
        }
    }

    private void ReproducirSonidoCristal() {
        
        // The integer Range excludes 3, so the result is 0, 1 or 2, one for each case.
        int cristal = UnityEngine.Random.Range(0,3);
        switch(cristal)
        {
            case 0:
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audiosource, "SonidoFlechaDeCristalRompiendose1", 1, 0, false, false);
                break;
            case 1:
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audiosource, "SonidoFlechaDeCristalRompiendose2", 1, 0, false, false);            
                break;
            case 2:
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audiosource, "SonidoFlechaDeCristalRompiendose3", 1, 0, false, false);                
                break;
        }
    }
}
