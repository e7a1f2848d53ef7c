/*
 * Shows the trophy for one circuit and difficulty based on its star count. When the last race just
 * earned a new trophy there, it plays the unlock particles once. OnEnable refreshes the sprite
 * before checking the saved flags, so the trophy updates each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class TrofeoTrophyRoad : MonoBehaviour {


	public Image miImagen;
	public Sprite trofeoNulo, trofeoBronze, trofeoPlata, trofeoOro;

	public UIManager managerUI;
	public int miCircuito, miDificultad;

	public ParticleSystem particulasDesbloqueo;


	public void RevisarSiHayNuevoTrofeoConseguido()
	{
		if(PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo", 0) == 1)
		{
			if(PersistentDataManager.GetInt("UltimoCircuitoJugado", -1) == miCircuito)
			{
				if(PersistentDataManager.GetInt("UltimaDificultadJugada", -1) == miDificultad)
				{
					// Clearing the flag first means only this trophy plays the effect, and only
					// once.
					PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
					particulasDesbloqueo.Play();
					if(managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(miCircuito, miDificultad) == 3)
					{
						StartCoroutine(managerUI.pantallaRango.GetComponent<ManagerPantallaRango>().SacarCartaMonedasTrofeos());

					}
				}
			}

		}
	}

	public void ActualizarMiTrofeo()
	{
		// Star counts outside 0 to 3 leave the current sprite unchanged.
		switch(managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(miCircuito, miDificultad))
		{
			case 0:
				miImagen.sprite = trofeoNulo;
				break;

			case 1:
				miImagen.sprite = trofeoBronze;
				break;

			case 2:
				miImagen.sprite = trofeoPlata;
				break;

			case 3:
				miImagen.sprite = trofeoOro;
				break;


		}
	}

	// Use this for initialization
	void Start () {
		particulasDesbloqueo = transform.Find("ParticulasDesbloqueo").GetComponent<ParticleSystem>();
	}

	void OnEnable()
	{
		// Looked up here as well as in Start, because OnEnable runs before Start and
		// RevisarSiHayNuevoTrofeoConseguido below needs the particle system.
		particulasDesbloqueo = transform.Find("ParticulasDesbloqueo").GetComponent<ParticleSystem>();
		ActualizarMiTrofeo();
		RevisarSiHayNuevoTrofeoConseguido();



	}




}
