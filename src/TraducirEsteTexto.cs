/*
 * Translates a TextMeshProUGUI label, using its design-time text as the key for LanguageManager.
 * It reapplies the translation whenever the language-change event fires while the component is
 * enabled. OnEnable subscribes and translates at once, and OnDisable unsubscribes. When combinar
 * is set, the stored text is split on '*'. Pieces starting with '#' are translated and other
 * pieces are copied as they are.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TraducirEsteTexto : MonoBehaviour
{
    [HideInInspector]
    public string textoOriginal;

    private TextMeshProUGUI texto;

    public bool fuenteNegra;
    public bool fuenteSinBorde;
    public bool enMinuscula;
    public bool enMayuscula;
    public bool combinar;

    void Awake()
    {
        texto = GetComponent<TextMeshProUGUI>();
        // The text set in the editor is captured once in Awake and kept as the key, because later
        // translations overwrite texto.text.
        textoOriginal = texto.text;
    }

    void OnEnable()
    {
        LanguageManager.instance.enCambioDeIdioma.AddListener(TraducemeEsto);

        if (!combinar)
        {
            string s = LanguageManager.instance.DameTexto(textoOriginal, texto, fuenteNegra, fuenteSinBorde);
            if (this.enMinuscula && s.Length > 0)
            {
                // Capitalises only the first character and lowercases the rest, so "hELLO" becomes
                // "Hello". When both flags are set, enMinuscula wins.
                s = s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1).ToLower();
            }
            else if (this.enMayuscula && s.Length > 0)
            {
                s = s.ToUpper();   
            }
                
            texto.text = s;
        }
        else
        {
            Combinar();
        }
        
       
    }

    void OnDisable()
    {
        LanguageManager.instance.enCambioDeIdioma.RemoveListener(TraducemeEsto);
    }

    /// <summary>
    /// On a language change only enMayuscula is reapplied. The first-letter capitalisation from
    /// OnEnable is not repeated here.
    /// </summary>
    private void TraducemeEsto()
    {
        if (!combinar)
        {
            texto.text = LanguageManager.instance.DameTexto(textoOriginal, texto, fuenteNegra, fuenteSinBorde);

            if (this.enMayuscula)
            {
                string s = texto.text;
                s = s.ToUpper();
                texto.text = s;
            }
        }
        else
        {
            Combinar();
        }

    }

    /// <summary>
    /// Each piece before a '*' is added with a trailing space. For example, "#Hola*mundo*" gives
    /// the translated #Hola, then " mundo ". Text after the last '*' is not used.
    /// </summary>
    private void Combinar()
    {
        string textoOrigCopy = textoOriginal;
        string textoTotal = "";

        int contador = textoOrigCopy.IndexOf('*');

        while (contador != -1)
        {
            string c = "";
            c = textoOrigCopy.Substring(0, contador);
            textoOrigCopy = textoOrigCopy.Substring(contador + 1, textoOrigCopy.Length - (contador + 1));


            if (c[0] == '#')
                textoTotal += LanguageManager.instance.DameTexto(c, texto, fuenteNegra, fuenteSinBorde) + " ";
            else
                textoTotal += c + " ";

            contador = textoOrigCopy.IndexOf('*');
        }

        texto.text = textoTotal;
    }

}
