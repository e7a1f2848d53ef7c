using TMPro;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class LanguageManager
{
    // Fuentes para los textos a renderizar
    public TMP_FontAsset fuenteOccidental;
    public TMP_FontAsset fuenteOccidentalNegra;
    public TMP_FontAsset fuenteOccidentalSinBorde;
    public Font fuenteStandardOccidental;
    public TMP_FontAsset fuenteJaponesa;
    public TMP_FontAsset fuenteJaponesaNegra;
    public TMP_FontAsset fuenteJaponesaSinBorde;
    public Font fuenteStandardJaponesa;
    public TMP_FontAsset fuenteChina;
    public TMP_FontAsset fuenteChinaNegra;
    public TMP_FontAsset fuenteChinaSinBorde;
    public Font fuenteStandardChina;
    public TMP_FontAsset fuenteKoreana;
    public TMP_FontAsset fuenteKoreanaNegra;
    public TMP_FontAsset fuenteKoreanaSinBorde;
    public Font fuenteStandardKoreana;
    public TMP_FontAsset fuenteRusa;
    public TMP_FontAsset fuenteRusaNegra;
    public TMP_FontAsset fuenteRusaSinBorde;
    public Font fuenteStandardRusa;

    // Singleton
    private static LanguageManager sharedinstance;
    public static LanguageManager instance
    {
        get
        {
            if (null == sharedinstance)
            {
                PersistentDataManager.LoadData();
                sharedinstance = new LanguageManager();
                return sharedinstance;
            }
            return sharedinstance;
        }
    }

    // Diccionario y lista de idiomas
    private List<string> idiomas = new List<string>() { "English", "Spanish", "French", "German", "Italian", "Japanese", "Brazilian", "Russian", "Chinese", "Korean", "Catalan" };
    private Dictionary<string, string> Idioma = new Dictionary<string, string>();

    [HideInInspector]
    public UnityEvent enCambioDeIdioma;
    public string idiomaActual;

    /// <summary>
    /// El idioma actual se saca de la ultima partida si se ha guardado anteriormente. Si no el idioma del sistema.
    /// Con el idioma se carga un fichero de texto que contiene todas las cadenas del idioma correspondiente
    /// En el caso de que el idioma del dispositivo no se encuentre en la lista de idiomas se asigna por defecto
    /// el inglés. Finalmente se carga el idioma.
    /// </summary>
    public LanguageManager()
    {
        string lenguajeSistema = Application.systemLanguage.ToString();

        if (lenguajeSistema == "Portuguese")
        {
            lenguajeSistema = "Brazilian";
        }

        enCambioDeIdioma = new UnityEvent();

        fuenteOccidental = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Occidental_Standard");
        fuenteOccidentalNegra = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Occidental_Negra");
        fuenteOccidentalSinBorde = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Occidental_StandardSinBorde");
        fuenteStandardOccidental = Resources.Load<Font>("Fuentes/FuenteStandard_Occidental");

        fuenteJaponesaSinBorde = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Japones_StandardSinBorde");
        fuenteJaponesa = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Japones_Standard");
        fuenteJaponesaNegra = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Japones_Negra");
        fuenteStandardJaponesa = Resources.Load<Font>("Fuentes/FuenteStandard_Japones");

        fuenteKoreanaSinBorde = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Koreano_StandardSinBorde");
        fuenteKoreana = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Koreano_Standard");
        fuenteKoreanaNegra = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Koreano_Negra");
        fuenteStandardKoreana = Resources.Load<Font>("Fuentes/FuenteStandard_Koreano");

        fuenteChinaSinBorde = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Chino_StandardSinBorde");
        fuenteChina = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Chino_Standard");
        fuenteChinaNegra = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Chino_Negra");
        fuenteStandardChina = Resources.Load<Font>("Fuentes/FuenteStandard_Chino");

        fuenteRusaSinBorde = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Ruso_StandardSinBorde");
        fuenteRusa = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Ruso_Standard");
        fuenteRusaNegra = Resources.Load<TMP_FontAsset>("Fuentes/Fuente_Ruso_Negra");
        fuenteStandardRusa = Resources.Load<Font>("Fuentes/FuenteStandard_Ruso");

        idiomaActual = PersistentDataManager.HasKey("Language") ? PersistentDataManager.GetString("Language", "") : lenguajeSistema;

        if (idiomaActual == "Portuguese")
        {
            idiomaActual = "Brazilian";
        }

        if (ComprobarSiExisteIdioma(idiomaActual))
        {
            PersistentDataManager.SetString("Language", idiomaActual);
        }
        else
        {
            Debug.Log("El idioma del dispositivo no se encuentra en la lista. Estableciendo 'English' como idioma por defecto");
            idiomaActual = idiomas[0];
            PersistentDataManager.SetString("Language", idiomaActual);
        }
        CargarIdioma(idiomaActual);
    }

    /// <summary>
    /// Se carga un fichero desde un recurso que contiene el texto del idioma indicado.
    /// En este fichero hay una estructura fija donde se incluyen, por cada linea, un 
    /// identificador y el texto a presentar en el idioma correspondiente.
    /// </summary>
    /// <param name="idiomaActual"></param>
    private void CargarIdioma(string idiomaActual)
    {
        if (idiomaActual == "Portuguese")
        {
            idiomaActual = "Brazilian";
        }

        Debug.Log(idiomaActual);
        StringReader reader = new StringReader(Resources.Load<TextAsset>("Language/" + idiomaActual).text);
        string line;

        Idioma.Clear();

        while ((line = reader.ReadLine()) != null)
        {
            if (line.Length > 0)
            {
                if (line[0] == '\"')
                {
                    line = line.Replace("\"", "");
                    int n = line.IndexOf(";");
                    line = line.Substring(0, n);
                    string[] frase = line.Split('=');
                    frase[0] = frase[0].Replace(" ", "");
                    frase[1] = frase[1].Substring(1, frase[1].Length - 1);
                    if (!Idioma.ContainsKey(frase[0]))
                    {
                        Idioma.Add(frase[0], frase[1]);
                    }
                }
            }
        }
        reader.Close();
    }

    /// <summary>
    /// Dependiendo del idioma actual se busca la cadena correspondiente al key indicado.
    /// Adicionalmente se asigna al gráfico indicado un fuente en princico, si este gráfico está informado.
    /// </summary>
    /// <param name="key">Identificador, que coincide con la clave del diccionario, que se utilizará para sacar el texto correspondiente</param>
    /// <param name="texto">Variable de componente Text donde se cargará el nuevo texto</param>
    /// <returns></returns>
    public string DameTexto(string key, TextMeshProUGUI texto = null, bool fuenteNegra = false, bool fuenteAzulSinBorde = false)
    {
        switch (idiomaActual)
        {
            case "Chinese":
                if (fuenteNegra)
                {
                    if (texto)
                        texto.font = fuenteChinaNegra;
                }
                else
                {
                    if (fuenteAzulSinBorde)
                    {
                        if (texto)
                            texto.font = fuenteChinaSinBorde;
                    }
                    else
                    if (texto)
                        texto.font = fuenteChina;
                }
                break;
            case "Japanese":
                if (fuenteNegra)
                {
                    if (texto)
                        texto.font = fuenteJaponesaNegra;
                }
                else
                {
                    if (fuenteAzulSinBorde)
                    {
                        if (texto)
                            texto.font = fuenteJaponesaSinBorde;
                    }
                    else
                    if (texto)
                        texto.font = fuenteJaponesa;
                }
                break;
            case "Korean":
                if (fuenteNegra)
                {
                    if (texto)
                        texto.font = fuenteKoreanaNegra;
                }
                else
                {
                    if (fuenteAzulSinBorde)
                    {
                        if (texto)
                            texto.font = fuenteKoreanaSinBorde;
                    }
                    else
                    if (texto)
                        texto.font = fuenteKoreana;
                }
                break;
            case "Russian":
                if (fuenteNegra)
                {
                    if (texto)
                        texto.font = fuenteRusaNegra;
                }
                else
                {
                    if (fuenteAzulSinBorde)
                    {
                        if (texto)
                            texto.font = fuenteRusaSinBorde;
                    }
                    else
                    if (texto)
                        texto.font = fuenteRusa;
                }
                break;
            default:
                if (fuenteNegra)
                {
                    if (texto)
                        texto.font = fuenteOccidentalNegra;
                }
                else
                {
                    if (fuenteAzulSinBorde)
                    {
                        if (texto)
                            texto.font = fuenteOccidentalSinBorde;
                    }
                    else
                    if (texto)
                        texto.font = fuenteOccidental;
                }
                break;
        }

        // Carga del texto del idioma indicado
        string mensaje = "";
        if (Idioma.ContainsKey(key))
        {
            mensaje = Idioma[key];
        }
        else
        {
            mensaje = key;
        }
        mensaje = mensaje.Replace("~", "\n");
        mensaje = mensaje.Replace("∫", "");

        return mensaje;
    }

    public string DameTexto(string key, Text texto = null, bool fuenteNegra = false)
    {
        switch (idiomaActual)
        {
            case "Chinese":
                if (texto)
                    texto.font = fuenteStandardChina;
                break;
            case "Japanese":
                if (texto)
                    texto.font = fuenteStandardJaponesa;
                break;
            case "Korean":
                if (texto)
                    texto.font = fuenteStandardKoreana;
                break;
            case "Russian":
                if (texto)
                    texto.font = fuenteStandardRusa;
                break;
            default:
                if (texto)
                    texto.font = fuenteStandardOccidental;
                break;
        }

        // Carga del texto del idioma indicado
        string mensaje = "";
        if (Idioma.ContainsKey(key))
        {
            mensaje = Idioma[key];
        }
        else
        {
            mensaje = key;
        }
        mensaje = mensaje.Replace("~", "\n");
        mensaje = mensaje.Replace("∫", "");

        return mensaje;
    }

    public string DameTexto(string key)
    {
        string mensaje = "";
        if (Idioma.ContainsKey(key))
        {
            mensaje = Idioma[key];
        }
        else
        {
            mensaje = key;
        }
        mensaje = mensaje.Replace("~", "\n");
        mensaje = mensaje.Replace("∫", "");
        return mensaje;
    }

    /// <summary>
    /// Simplemente recorre la lista de idiomas para comparar con el idioma que se está actualmente y cambiarlo de forma
    /// cíclica, es decir, si el idioma actual es el último de la lista se establece como nuevo idioma el primero de la lista.
    /// Finalmente se da de alta en la persistencia y se carga el nuevo idioma.
    /// </summary>
    public void CambiarIdioma()
    {
        //Coge el indice del idioma actual
        int pos = idiomas.IndexOf(idiomaActual);

        //Comprueba si el idioma actual es el ultimo de la lista para asignar el primero de la lista y plantear el bucle.
        //Si no es el último va añadiendo idiomas de la lista
        if (pos == idiomas.Count - 1)
        {
            idiomaActual = idiomas[0];
        }
        else
        {
            idiomaActual = idiomas[pos + 1];
        }

        //Guarda el idioma actual en la persistencia y carga el idioma correspondiente
        PersistentDataManager.SetString("Language", idiomaActual);
        CargarIdioma(idiomaActual);
    }

    public void EventoCambioIdioma()
    {
        enCambioDeIdioma.Invoke();
    }

    /// <summary>
    /// Comprueba que el idioma indicado por parámetros coincide con alguno de los idiomas predefinidos y dice si 
    /// existe o no
    /// </summary>
    /// <param name="idioma"></param>
    /// <returns></returns>
    private bool ComprobarSiExisteIdioma(string idioma)
    {
        bool resultado = false;

        for (int i = 0; i < idiomas.Count; i++)
        {
            if (idioma == idiomas[i])
            {
                resultado = true;
                break;
            }
            resultado = false;
        }

        return resultado;
    }
}
