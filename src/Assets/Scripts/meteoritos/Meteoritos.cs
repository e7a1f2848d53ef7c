/*
 * Runs a meteor shower event. Start copies the skybox, cloud and water materials into fixed start
 * and red-tinted end materials, choosing the water objects by quality level. It also collects the
 * broken-track pieces and the pooled meteors. Activar starts VolverRojo, which tints sky, water
 * and clouds over about 5 seconds. Lluvia then sends one meteor every 0.6 seconds to each piece in
 * order. Finally VolverANormal fades the tint back, restores the water colour and clears the
 * activator's flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Meteoritos : MonoBehaviour
{

	/// <summary>
	/// Each inicial/end pair is a fixed copy used as Lerp endpoints while the live material
	/// changes.
	/// </summary>
	Material inicialSkyboxMat;
	Material endSkyboxMat;

	Material inicialCloudMat;
	Material endCloudMat;

	Material inicialAguaMat;
	Material endAguaMat;
	Color colorAguaInicial;

	Material inicialAguaMatInclinada;
	Material endAguaMatInclinada;
	Color colorAguaInicialInclinada;

	public float duracionEvento = 10f;

	public Transform circuitoRoto;
	/// <summary>
	/// rotos[i] and meteoritos[i] are paired through step, so meteoritoPadre needs at least as many
	/// children as circuitoRoto.
	/// </summary>
	Transform[] rotos;

	public Transform meteoritoPadre;

	bool end;

	[HideInInspector]
	public bool activo;

    [HideInInspector]
	public TrampasPistas activador;

	Material agua;
    Material aguaInclinada;
    Material nube;

    int step = 0;

    GameObject[] meteoritos;

	MeshRenderer aguaMR;
    MeshRenderer aguaMRInclinada;

    /// <summary>
    /// True when the low-quality water objects were found; it selects the restore path in
    /// VolverANormal.
    /// </summary>
    bool aguaLow;
    public GameObject aguaInlinadaLow,aguaInclinadaSuperLow;


    bool hielo = false;
    // Start is called before the first frame update
    void Start() {

        // Copies are needed because VolverRojo writes into RenderSettings.skybox itself. The end
        // copy gets a red _Tint.
        inicialSkyboxMat = new Material(RenderSettings.skybox);
        inicialSkyboxMat.enableInstancing = true;
        endSkyboxMat = new Material(RenderSettings.skybox);
        endSkyboxMat.SetColor("_Tint", new Color(0.8f,0,0));

        // Placeholders taken from the skybox. They are replaced below when a Nubes object exists;
        // otherwise nube stays null and the clouds are skipped.
        inicialCloudMat = new Material(RenderSettings.skybox);
        inicialCloudMat.enableInstancing = true;
        endCloudMat = new Material(RenderSettings.skybox);
        endCloudMat.SetColor("_Tint", new Color(0.8f, 0, 0));

        GameObject go = GameObject.Find("Nubes");
        if (go)
        {
            go = go.transform.GetChild(0).gameObject;
            if (go)
            {
                // Renderer.material returns this renderer's own instance, so tinting it affects
                // only these clouds.
                nube = go.GetComponent<MeshRenderer>().material;
                inicialCloudMat = new Material(nube);
                inicialCloudMat.enableInstancing = true;
                endCloudMat = new Material(nube);
                endCloudMat.color = new Color(0.5f,0,0);
            }
        }


		//Acceso a componentes y variables del agua
		if (ManagerCalidad.Instance.calidadActual != ManagerCalidad.Calidades.baja)
        {
			go = GameObject.Find("Modelos/ESCENARIO/PAISAJE/AguaLow");
			if (go)
			{
                aguaMR = go.GetComponent<MeshRenderer>();
                agua = aguaMR.material;

                // numeroActualDeCarrera is read as 1-based. On 10_Hockenheim_MD the water colour
                // is read from _Color instead of _DeepWaterColor.
                if (Config.circuito[Config.numeroActualDeCarrera - 1] == "10_Hockenheim_MD")
                {
                    hielo = true;
                }

                // The start colour is saved so VolverANormal can restore it.
                if (!hielo)
                    colorAguaInicial = (aguaMR.material.GetColor("_DeepWaterColor"));
                else
                    colorAguaInicial = (aguaMR.material.GetColor("_Color"));

                inicialAguaMat = new Material(agua);
                inicialAguaMat.enableInstancing = true;
                endAguaMat = new Material(agua);

                // Every water material gets this same end colour, in both branches.
                Color c = new Color(15f, 0.35f, 0f, 1f);
                if (!hielo)
                    endAguaMat.SetColor("_DeepWaterColor", c);
                else
                    endAguaMat.SetColor("_Color", c);
            }
			go = aguaInlinadaLow;
			if (go)
			{
				aguaMRInclinada = go.GetComponent<MeshRenderer>();
				aguaInclinada = aguaMRInclinada.material;

                if (Config.circuito[Config.numeroActualDeCarrera - 1] == "10_Hockenheim_MD")
                {
                    hielo = true;
                }

                if (!hielo)
                    colorAguaInicialInclinada = (aguaMRInclinada.material.GetColor("_DeepWaterColor"));
                else
                    colorAguaInicialInclinada = (aguaMRInclinada.material.GetColor("_Color"));

                inicialAguaMatInclinada = new Material(aguaInclinada);
                inicialAguaMatInclinada.enableInstancing = true;
                endAguaMatInclinada = new Material(aguaInclinada);

				Color color = new Color(15f, 0.35f, 0f, 1f);
                if (!hielo)
                    endAguaMatInclinada.SetColor("_DeepWaterColor", color);
                else
                    endAguaMatInclinada.SetColor("_Color", color);
            }
		}
		else
        {
			go = GameObject.Find("Modelos/ESCENARIO/PAISAJE/AguaSuperLOW");
			if (go)
			{
                // Marks low-quality water so VolverANormal restores it through the saved-colour
                // path.
                aguaLow = true;
                aguaMR = go.GetComponent<MeshRenderer>();
				agua = aguaMR.material;
				inicialAguaMat = new Material(agua);
                inicialAguaMat.enableInstancing = true;
                endAguaMat = new Material(agua);

				Color color = new Color(15f, 0.35f, 0f, 1f);
				endAguaMat.color = color;
			}

			go = aguaInclinadaSuperLow;
			if (go)
			{
                aguaLow = true;
                aguaMRInclinada = go.GetComponent<MeshRenderer>();
                aguaInclinada = aguaMRInclinada.material;
                inicialAguaMatInclinada = new Material(aguaInclinada);
                inicialAguaMatInclinada.enableInstancing = true;
                endAguaMatInclinada = new Material(aguaInclinada);

		        Color color = new Color(15f, 0.35f, 0f, 1f);
		        endAguaMatInclinada.color = color;
			}

		}

		rotos = new Transform[circuitoRoto.childCount];
        for (int i = 0; i < circuitoRoto.childCount; i++)
            rotos[i] = circuitoRoto.GetChild(i);

        meteoritos = new GameObject[meteoritoPadre.childCount];
        for (int i = 0; i < meteoritoPadre.childCount; i++)
            meteoritos[i] = meteoritoPadre.GetChild(i).gameObject;
    }

    public void Activar()
    {
        activo = true;
        StartCoroutine(VolverRojo());
    }

    // Update is called once per frame
    void Update() {

        
    }

    Vector3 EncontrarPuntoDestino()
    {
        return rotos[step].position;
    }

    Vector3 EncontrarPuntoInicio()
    {
        // Every meteor starts from the same point, 400 units above the world origin.
        return new Vector3(0, 400, 0);
    }

    void GenerarAsteroide()
    {
        // The meteor is activated before it is positioned. Meteorito.Start runs later, before its
        // first Update, so it records the position set below.
        meteoritos[step].SetActive(true);
        meteoritos[step].transform.position = transform.position;
        // Unparented so the meteor moves independently of meteoritoPadre.
        meteoritos[step].transform.parent = null;
        meteoritos[step].transform.position = EncontrarPuntoInicio();
        Meteorito aux = meteoritos[step].GetComponent<Meteorito>();
        aux.posicionFinal = EncontrarPuntoDestino();
        aux.trozoARomper = rotos[step].GetComponentInChildren<DetrozarPista>();

        // Advancing step pairs the next meteor with the next track piece.
        step++;
    }


    IEnumerator VolverRojo()
    {
        float t = 0f;
        while (t < 1f)
        {
            // Material.Lerp writes the blend into the skybox material. t grows by 0.2 per second,
            // which is about 300 frames at 60 fps.
            RenderSettings.skybox.Lerp(inicialSkyboxMat, endSkyboxMat, t);

            // The water tint is skipped on the 10_Hockenheim_MD scene.
            if (agua && (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD"))//Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            {
                agua.Lerp(inicialAguaMat, endAguaMat, t);
            }
            if (aguaInclinada && (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD"))//Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            {
                aguaInclinada.Lerp(inicialAguaMatInclinada, endAguaMatInclinada, t);
            }
                

            if (nube)
            {
                nube.Lerp(inicialCloudMat, endCloudMat, t);
            }

            t += Time.deltaTime * 0.2f; //Lerp dura 5 sgs
            yield return null;
        }
        // Lluvia starts only after the tint loop ends.
        Lluvia();
    }

    void Lluvia()
    {
        // end stays true after the last meteor, so later calls return at once.
        if (end) return;
        GenerarAsteroide();
        // With 5 pieces, meteors go out at 0, 0.6, 1.2, 1.8 and 2.4 s, and the fade back starts
        // right after the fifth. With no pieces, GenerarAsteroide throws on index 0.
        if (step >= rotos.Length)
        {
            end = true;
            StartCoroutine(VolverANormal());
        }
        else
            Invoke("Lluvia", .6f);
    }

    IEnumerator VolverANormal()
    {
        float t = 1f;

		// Puts the live water materials back on their renderers before fading.
		if (agua)
			aguaMR.material = agua;
        if (aguaInclinada)
            aguaMRInclinada.material = aguaInclinada;

        while (t > 0f)
        {
            RenderSettings.skybox.Lerp(inicialSkyboxMat, endSkyboxMat, t);

            if (agua && (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD"))//Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            {
                // Water uses 1.2 times the skybox factor, starting at 1.2 and reaching 0 together
                // with it.
                agua.Lerp(inicialAguaMat, endAguaMat, t * 1.2f);
            }
            if (aguaInclinada && (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD"))//Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            {
                aguaInclinada.Lerp(inicialAguaMatInclinada, endAguaMatInclinada, t * 1.2f);
            }


            if (nube)
            {
                nube.Lerp(inicialCloudMat, endCloudMat, t);
            }

            t -= Time.deltaTime * 0.2f;//Lerp dura 5 sgs
            yield return null;
        }
        

        // The loop last lerps at a small positive t, so this snaps the water to its start
        // material.
        if (agua)
            agua.Lerp(inicialAguaMat, endAguaMat, 0);
        if (aguaInclinada)
            aguaInclinada.Lerp(inicialAguaMatInclinada, endAguaMatInclinada, 0);

        // Normal-quality water gets a fixed blue, except on 10_Hockenheim_MD.
        if (!aguaLow && agua)
        {
            //Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            if (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD")
                agua.color = new Color32(0, 69, 191, 255);
        }
        else if (agua)
        {
            // Low-quality path: agua now points to the inicialAguaMat copy, which receives the
            // saved start colour.
            agua = inicialAguaMat;
            if (!hielo)
                agua.SetColor("_DeepWaterColor", colorAguaInicial);
            else
                agua.SetColor("_Color", colorAguaInicial);

        }

        if (!aguaLow && aguaInclinada)
        {//Mundial corregido PintaCircuito.cs (9-Silverstone   10-Hockenheim)
            if (GameManager.instance.escenaCircuito != "10_Hockenheim_MD" && GameManager.instance.escenaCircuito != "10_Hockenheim_MD")
                aguaInclinada.color = new Color32(0, 69, 191, 255);
        }
        else if (aguaInclinada)
        {
            aguaInclinada = inicialAguaMatInclinada;
            if (!hielo)
                aguaInclinada.SetColor("_DeepWaterColor", colorAguaInicial);
            else
                aguaInclinada.SetColor("_Color", colorAguaInicial);
        }
        aguaLow = false;
		// activador must be assigned by the caller before the event ends, because its hayUnoActivo
		// and enemigoASalir are cleared here.
		activador.hayUnoActivo = false;
        activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
    }
}
