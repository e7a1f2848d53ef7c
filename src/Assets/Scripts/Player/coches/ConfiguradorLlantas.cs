/*
 * Builds one wheel from a Rueda description in a single call: it destroys every rim and colour
 * mesh whose array index doesn't match the chosen enum values. When quality is baja, it puts a
 * low-quality atlas material on what is kept. It then keeps either the kart or the normal
 * low-detail wheel and hides the tyre for kart, F1-style and empty wheels. Because unmatched
 * objects are destroyed, calling SetRueda a second time can't bring them back.
 */
using UnityEngine;

public class ConfiguradorLlanta : MonoBehaviour
{

    public enum colores { plata, verde, rojo, azulOscuro, azulClaro, naranja, amarillo, 
        rojoF1, naranjaF1, amarillaF1, grisF1, azulOscuroF1, azulClaroF1, verdeF1, ninguno };
    /// <summary>
    /// Order matters: the ordinal indexes llantas, and every value from F1 on, including ninguno,
    /// counts as F1-style in the &lt; F1 and &gt;= F1 tests of SetRueda.
    /// </summary>
    public enum tipoDeLlanta { kitt, ferrari, bmw, estrella, spinnerAzul, retro, retroRayaNegra, kart, llantaX, bicolor, llantaV, robusta, alfaRomeo, F1, F1_extra, ninguno};

    /// <summary>
    /// Indexed by tipoDeLlanta ordinal; for example tipoLlanta kart (7) keeps llantas[7] and
    /// destroys all others.
    /// </summary>
    public GameObject[] llantas;
    /// <summary>
    /// Indexed by colores ordinal in the same way as llantas.
    /// </summary>
    public GameObject[] coloresLlantas;

    public GameObject neumatico;

    public GameObject low;
    public GameObject lowKart;
    [HideInInspector]
    public GameObject ruedaLow;

    [SerializeField]
    private Material materialAtlasLlanta;
    [SerializeField]
    private Material materialAtlasLlantaLow;
    [SerializeField]
    private Material materialAtlasLlantaF1;
    [SerializeField]
    private Material materialAtlasLlantaF1Low;

    public void SetRueda(Rueda rueda)
    {
        Material mat = null;
        bool esLow = false;
        bool esF1 = false;
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            esLow = true;

         

            // F1-style wheels take their own low atlas, and the tyre keeps its material for them
            // because it is hidden at the end.
            if (rueda.tipoLlanta < ConfiguradorLlanta.tipoDeLlanta.F1)
            {
                mat = materialAtlasLlantaLow;
            }
            else
            {
                esF1 = true;
                mat = materialAtlasLlantaF1Low;
            }
        }
        if (esLow && !esF1) {
            neumatico.GetComponent<MeshRenderer>().sharedMaterial = mat;
        }
        neumatico.SetActive(true);

        foreach (GameObject llanta in llantas)
        {
            llanta.SetActive(true);
        }

        foreach (GameObject color in coloresLlantas)
        {
            color.SetActive(true);
        }
        // A type whose ordinal is at or past llantas.Length matches no entry, so every rim is
        // destroyed.
        for (int i = 0; i < llantas.Length; i++)
        {
            if (rueda.tipoLlanta != (tipoDeLlanta)i)
            {
                Destroy(llantas[i]);
              
            }else if (esLow)
            {
                llantas[i].GetComponent<MeshRenderer>().sharedMaterial = mat;
                if (llantas[i].transform.childCount > 0)
                {
                    // Child meshes of the kept rim get the same atlas material.
                    for (int j = 0; j < llantas[i].transform.childCount; j++)
                    {
                        llantas[i].transform.GetChild(j).GetComponent<MeshRenderer>().sharedMaterial = mat;
                    }
                }
            }
        }

        for (int j = 0; j < coloresLlantas.Length; j++)
        {
            if (rueda.color != (colores)j)
            {
                Destroy(coloresLlantas[j]);
               
            }else if (esLow)
            {
                coloresLlantas[j].GetComponent<MeshRenderer>().sharedMaterial = mat;
            }
        }


        if (rueda.tipoLlanta == tipoDeLlanta.kart)
        {
            Destroy(low);
            ruedaLow = lowKart;
            neumatico.SetActive(false);
        }
        else {
            Destroy(lowKart);
            ruedaLow = low;
        }
        if (rueda.tipoLlanta == tipoDeLlanta.ninguno && rueda.color == colores.ninguno) {
            neumatico.SetActive(false);
        }

        // Covers F1, F1_extra and ninguno, so the none/none check above is also caught here when
        // the type is ninguno.
        if (rueda.tipoLlanta >= tipoDeLlanta.F1)
        {
            neumatico.SetActive(false);
        }
    }



    public class Rueda
    {
        public string nombre;
        public colores color;
        public ConfiguradorLlanta.tipoDeLlanta tipoLlanta;

        public Rueda(string nombre, colores color,ConfiguradorLlanta.tipoDeLlanta llanta)
        {
            this.nombre = nombre;
            this.color = color;
            this.tipoLlanta = llanta;
        }
    }
}
