/*
 * Translates this object's Text or TextMesh through LanguageManager. The text read at Awake serves
 * as the key, and the translation runs on enable and on each language-change event while the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TraducirEsteTextoNormal : MonoBehaviour
{
	[HideInInspector] public  string textoOriginal;
	
	Text texto;
	TextMesh textoM;
	public bool TextMesh;
	public bool fuenteNegra;
	

	 /// <summary>
	 /// The TextMesh flag chooses which component is fetched; the other field stays null.
	 /// </summary>
	 void Awake()
	{
		if (TextMesh == true) {
			textoM = GetComponent<TextMesh> ();
			textoOriginal = textoM.text;
		} else {
			texto = GetComponent<Text> ();
			textoOriginal = texto.text;
		}
	}



	void OnEnable()
	{
		if (TextMesh == true) {
			textoM.text = LanguageManager.instance.DameTexto (textoOriginal);
		} else {
			texto.text = LanguageManager.instance.DameTexto (textoOriginal);
		}
		// Paired with the removal in OnDisable, so repeated enable cycles do not stack listeners.
		LanguageManager.instance.enCambioDeIdioma.AddListener (TraducemeEsto);
	}

	void OnDisable()
	{
		LanguageManager.instance.enCambioDeIdioma.RemoveListener (TraducemeEsto);
	}

	void TraducemeEsto ()
	{
		if (TextMesh == true) {
			// Besides the key, the texto component and the fuenteNegra flag are passed on.
			textoM.text = LanguageManager.instance.DameTexto (textoOriginal,texto,fuenteNegra);
		} else {
			texto.text = LanguageManager.instance.DameTexto (textoOriginal,texto,fuenteNegra);
		}
	}
}
