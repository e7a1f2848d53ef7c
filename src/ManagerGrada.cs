/*
 * Runs a stadium stand: it chooses high or low crowd and LOD setup by quality and platform, sways
 * two randomly chosen flags and lowers crowd audio once on the podium. In Demo builds it also
 * keeps one mix of promotional banners. Start is a coroutine, so the LOD and flag setup happen on
 * its first frame and the banner choice runs after a delay. Update relies on Start having filled
 * banderas and both flag indices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ManagerGrada : MonoBehaviour {
    private GameObject publicoHigh;
    private GameObject publicoLow;
      /// <summary>
      /// Holds each direct child of the Banderas child, in order; the two animated flags are
      /// indexed into this array.
      /// </summary>
      private GameObject[] banderas; //COmplete Solo el padre de las banderas
    private GameObject[] banderasHigh;
    private GameObject[] banderasLow;
    /// <summary>
    /// Extra renderers added to the single LOD level built in low quality.
    /// </summary>
    public Renderer[] objetosLod;
    public float velocidadBanderas1 = 1;
    public GameObject cartelesNuestros;
    public GameObject cartelesAnzu;
    /// <summary>
    /// Position of flag 1 along its swing, kept between 0 and 1; ida1 says whether it is rising.
    /// </summary>
    private float i1;
    bool ida1;
    private Vector3 rotacionBanderas1;
    private AnimationCurve ac;


    private float i2;
    bool ida2;
    private float velocidadBanderas2;
    private Vector3 rotacionBanderas2;
    bool heBajadoVolumen;

    int indexBandera1;
    int indexBandera2;

    private void Awake()
    {
        // Outside Demo builds the Anzu banners are removed before Start runs, so Start finds no
        // renderer for them.
        if (Config.monetizacion != Config.Monetizacion.Demo) Destroy(cartelesAnzu);
    }

    // Use this for initialization
    IEnumerator Start () {

        // Stays null unless the Anzu banner group and its first child exist; it decides later
        // whether banners get shuffled.
        MeshRenderer render = null;
        if(cartelesAnzu && cartelesAnzu.transform.GetChild(0))
        {
            render = cartelesAnzu.transform.GetChild(0).GetComponent<MeshRenderer>();
        }



        publicoHigh = transform.Find("Publico").gameObject;
        publicoLow = transform.Find("PublicoLOW").gameObject;

        Transform banderaLuchaHigh = transform.Find("Banderas");
        Transform carteles = transform.Find("Carteles");

        // At quality level 0, or on PS4 when VR is in use, the low crowd is shown and the LOD
        // group is reduced.
        if (ManagerCalidad.Instance.calidadActual == 0 || (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4 && !Config.juegoSinVR))
        {
                publicoHigh.SetActive(false);
                publicoLow.SetActive(true);

            LODGroup lodGrup = GetComponent<LODGroup>();
            LOD[] lods = new LOD[1];
            // The single remaining level is copied from the original second LOD level, with a
            // transition height of 0.07 of screen height.
            lods[0] = lodGrup.GetLODs()[1];
            lods[0].screenRelativeTransitionHeight = 0.07f;
            lodGrup.SetLODs(lods);


            // Appends objetosLod after the level's own renderers: for example 3 existing plus 2
            // extra gives 5, with indices 3 and 4 taken from objetosLod. The bounds are then
            // recalculated to include the new renderers.
            if(objetosLod.Length > 0)
            {
                lods = lodGrup.GetLODs();
                Renderer[] rendererExtra = lods[0].renderers;
                Renderer[] rendererCompuesto = new Renderer[rendererExtra.Length + objetosLod.Length];
                for(int i = 0; i< rendererExtra.Length;i++)
                {
                    rendererCompuesto[i] = rendererExtra[i];
                }
                int k = 0;
                for(int i = rendererExtra.Length; i < rendererExtra.Length + objetosLod.Length; i++)
                {
                    rendererCompuesto[i] = objetosLod[k];
                    k++;
                }

                lods[0].renderers = rendererCompuesto;
                lodGrup.SetLODs(lods);
                lodGrup.RecalculateBounds();

            }
        }

            banderas = new GameObject[banderaLuchaHigh.childCount];
        for (int i = 0; i < banderas.Length; i++)
        {
            banderas[i] = banderaLuchaHigh.GetChild(i).gameObject;
        }
            // Flags swing around y only; x stays 0 and z stays 20 for flag 1.
            rotacionBanderas1 = new Vector3(0, 5, 20);
            // Each flag gets its own speed between 0.3 and 0.5, so the two swings drift out of
            // step.
            velocidadBanderas1 = Random.Range(0.3f, 0.5f);
            i1 = Random.Range(0, 1);
            velocidadBanderas2 = Random.Range(0.3f, 0.5f);
            i2 = Random.Range(0, 1);
            ac = AnimationCurve.EaseInOut(0,0,1,1);
            ActivarBanderasAleatorias();


            // Banner handling applies only to Demo builds that do not force Anzu banners off;
            // every other path destroys the Anzu group.
            if (!Progreso.PlayerProgreso.instance.ForzarAnzuCartelesOff && Config.monetizacion == Config.Monetizacion.Demo)
            {
                yield return WaitsForCorutines.dameEspera(5);
                bool t = false;
                if (render && render.enabled)
                {
                    t = true;
                }


                // A coin flip destroys two of the four children in each group. Heads removes Anzu
                // children 2 and 1 and our children 0 and 3. Tails removes the opposite pairs.
                // Destroy takes effect at the end of the frame, so the GetChild indices stay valid
                // across these calls.
                if (t)
                {
                    int v = Random.Range(0, 2);
                    if (v == 0)
                    {
                        GameObject anzu = cartelesAnzu.transform.GetChild(2).gameObject;
                        GameObject anzu2 = cartelesAnzu.transform.GetChild(1).gameObject;
                        GameObject nuestros = cartelesNuestros.transform.GetChild(0).gameObject;
                        GameObject nuestros2 = cartelesNuestros.transform.GetChild(3).gameObject;
                        Destroy(anzu);
                        Destroy(anzu2);
                        Destroy(nuestros);
                        Destroy(nuestros2);
                    }
                    else
                    {
                        GameObject nuestros = cartelesAnzu.transform.GetChild(0).gameObject;
                        GameObject nuestros2 = cartelesAnzu.transform.GetChild(3).gameObject;
                        GameObject anzu = cartelesNuestros.transform.GetChild(2).gameObject;
                        GameObject anzu2 = cartelesNuestros.transform.GetChild(1).gameObject;
                        Destroy(anzu);
                        Destroy(anzu2);
                        Destroy(nuestros);
                        Destroy(nuestros2);
                    }
            }
                else
                {
                    if (cartelesAnzu) Destroy(cartelesAnzu);
            }
            }
            else
            {
                if(cartelesAnzu) Destroy(cartelesAnzu);
            }
    }

    /// <summary>
    /// Ping-pongs i1 between 0 and 1 at velocidadBanderas1 units per second. The eased value then
    /// maps to a y angle from 5 to 145 degrees. For example, at speed 0.4 a sweep takes 2.5 s, and
    /// i1 = 0.5 gives ease 0.5 and an angle of 75.
    /// </summary>
    void UpdateMovimientoBandera1(){



        if (ida1) {
            i1 += Time.deltaTime * velocidadBanderas1;
            // The value is clamped at the end before turning back, so it never goes past the
            // range.
            if (i1 > 1) {
                ida1 = false;
                i1 = 1;
            }
        } else {
            i1 -= Time.deltaTime * velocidadBanderas1;
            if (i1 < 0) {
                ida1 = true;
                i1 = 0;
            }
        }
        rotacionBanderas1.y = Mathf.Lerp(5, 145, ac.Evaluate(i1));
        banderas[indexBandera1].transform.localEulerAngles = rotacionBanderas1;



    }

     /// <summary>
     /// Same swing as flag 1, with its own position, direction and speed for the second chosen
     /// flag.
     /// </summary>
     void UpdateMovimientoBandera2()
    {

        if (ida2)
        {
            i2 += Time.deltaTime * velocidadBanderas2;
            if (i2 > 1)
            {
                ida2 = false;
                i2 = 1;
            }
        }
        else
        {
            i2 -= Time.deltaTime * velocidadBanderas2;
            if (i2 < 0)
            {
                ida2 = true;
                i2 = 0;
            }
        }
        rotacionBanderas2.y = Mathf.Lerp(5, 145, ac.Evaluate(i2));
        banderas[indexBandera2].transform.localEulerAngles = rotacionBanderas2;



    }


    void Update () {

        UpdateMovimientoBandera2();
            UpdateMovimientoBandera1();


        // The flag makes the crowd volume drop to 0.3 only once after the podium starts.
        if (!heBajadoVolumen && GameManager.instance.enPodio)
        {
            GetComponent<AudioSource>().volume = 0.3f;
            heBajadoVolumen = true;
        }




    }



    /// <summary>
    /// Hides every flag, then shows two different ones chosen at random and gives each a random
    /// variant.
    /// </summary>
    void ActivarBanderasAleatorias()
    {

        //apago banderas
        for (int i = 0; i < banderas.Length; i++)
        {
            banderas[i].SetActive(false);
        }


        //Enciendo 2 al azat

        int a = Random.Range(0, banderas.Length);
        int b;
        // b is redrawn until it differs from a, so the two flags are distinct; this needs at least
        // two flags.
        do
        {
            b = Random.Range(0, banderas.Length);
        } while (a == b);

            indexBandera1 = a;
            indexBandera2 = b;

            banderas[a].SetActive(true);
            banderas[b].SetActive(true);

            ElegirBandera(banderas[a]);
            ElegirBandera(banderas[b]);

    }
        /// <summary>
        /// Inside the flag's first child there are two variant groups. At quality 0 or on PS4,
        /// group 1 is used and group 0 is hidden; otherwise the reverse. One child of the used
        /// group is picked at random, all of its children are hidden, and only the picked one is
        /// shown again.
        /// </summary>
        void ElegirBandera(GameObject bandera)
        {
        if (ManagerCalidad.Instance.calidadActual == 0 || GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
        {
            Transform banderaTransform = bandera.transform.GetChild(0);

                Transform allBanderasEncendidas = banderaTransform.GetChild(1);
                //selecciona Aleatoriamente una bandera
                Transform banderaHighElegida = allBanderasEncendidas.GetChild(Random.Range(0, allBanderasEncendidas.childCount));

                allBanderasEncendidas.gameObject.SetActive(true);
                banderaTransform.GetChild(0).gameObject.SetActive(false);



                //Apago todas las banderas.
                for (int i = 0; i < allBanderasEncendidas.childCount; i++)
                {
                    allBanderasEncendidas.GetChild(i).gameObject.SetActive(false);
                }


                MeshRenderer meshRenderer = banderaHighElegida.GetComponent<MeshRenderer>();

                Material matObjetivo = meshRenderer.material;

                banderaHighElegida.gameObject.SetActive(true);

                return;
            }
            Transform bandreaTransform = bandera.transform.GetChild(0);
            Transform todaLasBanderas = bandreaTransform.GetChild(0);
            //selecciona al azar
            Transform banderaAnzu = todaLasBanderas.GetChild(Random.Range(0, todaLasBanderas.childCount));


            todaLasBanderas.gameObject.SetActive(true);
            bandreaTransform.GetChild(1).gameObject.SetActive(false);

            //apago
            for (int i = 0; i < todaLasBanderas.childCount; i++)
            {
                todaLasBanderas.GetChild(i).gameObject.SetActive(false);
            }


            MeshRenderer r = banderaAnzu.GetComponent<MeshRenderer>();

            Material m = r.material;

            banderaAnzu.gameObject.SetActive(true);

        }
}
