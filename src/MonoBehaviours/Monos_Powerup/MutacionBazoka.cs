/*
 * Bazooka held powerup that merges with whatever powerup it touches. Merging with brirero, escudo,
 * platano, pocionmini, pocionmaxi or hielo keeps the bazooka: it sets tipo to the matching bazooka
 * variant, copies it to the child Bazoka, stores it as the player's or AI's current powerup, then
 * calls CambiarAspecto. Merging with gallina, martillo or bazoka instead swaps the held powerup
 * through CambiarPowerupBase and returns the result through the ref argument. CambiarAspecto
 * switches among five models in modelos, or gives the meshes the ghost material. OnDisable puts
 * back the plain bazooka look, so modelos needs at least five entries.
 */
using UnityEngine;

public class MutacionBazoka : Mutacion{
	public GameObject[] modelos;

	public Material fantasmal;
	public Material oldMat;
	public MeshRenderer[] meshes;

	void Start () {

	}

	/// <summary>
	/// powerupConElQueMuto is the incoming powerup; some cases overwrite it so the caller sees the
	/// result. Other types fall through with no change.
	/// </summary>
	public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart) {
		switch(powerupConElQueMuto){
		    // A chicken is replaced with a plain bazooka through the hand or kart trigger
		    // mutation.
		    case Powerup.TipoPowerup.gallina:
				CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
					
				if(movimientoManos){
					movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.bazoka);
				}else{
					configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.bazoka);
				}

				// Written back so the caller treats the outcome as a bazooka.
				powerupConElQueMuto = Powerup.TipoPowerup.bazoka;
		        break;

		    // In-place variant: tipo, the child Bazoka, the held powerup and the model all change
		    // together.
		    case Powerup.TipoPowerup.brirero:
				tipo = Powerup.TipoPowerup.bazokaBrirero;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(Powerup.TipoPowerup.bazokaBrirero);

				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.bazokaBrirero;	
				}

				CambiarAspecto(Powerup.TipoPowerup.bazokaBrirero);
		        break;

		    case Powerup.TipoPowerup.escudo:
				tipo = Powerup.TipoPowerup.bazokaEscudo;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(Powerup.TipoPowerup.bazokaEscudo);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.bazokaEscudo;
				}

				CambiarAspecto(Powerup.TipoPowerup.bazokaEscudo);
		        break;

		    case Powerup.TipoPowerup.platano:
				tipo = Powerup.TipoPowerup.bazokaPlatano;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(Powerup.TipoPowerup.bazokaPlatano);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.bazokaPlatano;
				}

				CambiarAspecto(Powerup.TipoPowerup.bazokaPlatano);
		        break;

		    // Same pattern as above, reusing tipo as the powerup value.
		    case Powerup.TipoPowerup.pocionmini:
				tipo = Powerup.TipoPowerup.bazokaPocionmini;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(tipo);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = tipo;
				}
				CambiarAspecto(Powerup.TipoPowerup.bazokaPocionmini);
		        break;

		    case Powerup.TipoPowerup.pocionmaxi:
				tipo = Powerup.TipoPowerup.bazokaPocionmaxi;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(tipo);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = tipo;
				}
				CambiarAspecto(Powerup.TipoPowerup.bazokaPocionmaxi);
		        break;

		    // Bazooka and hammer give martilloBazoka; the model is not changed here.
		    case Powerup.TipoPowerup.martillo:
				CambiarPowerupBase(Powerup.TipoPowerup.martilloBazoka, movimientoManos, configuracionKart);
					
				if(movimientoManos){
					movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.martilloBazoka);
				}else{
					configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.martilloBazoka);
				}

				powerupConElQueMuto = Powerup.TipoPowerup.martilloBazoka;
		        break;

		    // Two bazookas give tocho, set both through CambiarPowerupBase and again directly.
		    case Powerup.TipoPowerup.bazoka:
				CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);

				if(movimientoManos){
					movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
				}

				powerupConElQueMuto = Powerup.TipoPowerup.tocho;
		        break;

		    case Powerup.TipoPowerup.hielo:
				tipo = Powerup.TipoPowerup.bazokaHielo;
				GetComponentInChildren<Bazoka>().tipo = tipo;

				if(movimientoManos){
					movimientoManos.SetPowerupActual(tipo);
				}else{
					configuracionKart.miColisionesCoche.powerupIAActualMano = tipo;
				}
				CambiarAspecto(Powerup.TipoPowerup.bazokaHielo);
		        break;
		}
	}

	public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto){

		// The child Bazoka is reset before its look changes.
		Bazoka b = GetComponentInChildren<Bazoka>();
		if(b){
			b.ReiniciarBazoka();	
		}
			
		// Model slots: plain bazooka and pocionmini show slot 0, brirero slot 1, platano slot 2,
		// pocionmaxi slot 3, and hielo shows slots 0 and 4 together. Base types jump to their
		// bazooka variant through goto case.
		switch(powerupConElQueMuto){
		    case Powerup.TipoPowerup.bazoka:
				modelos[0].SetActive(true);
				modelos[1].SetActive(false);
				modelos[2].SetActive(false);
				modelos[3].SetActive(false);
				modelos[4].SetActive(false);
				break;
		    case Powerup.TipoPowerup.brirero:
				goto case Powerup.TipoPowerup.bazokaBrirero;
		    case Powerup.TipoPowerup.bazokaBrirero:
				modelos[0].SetActive(false);
				modelos[1].SetActive(true);
				modelos[2].SetActive(false);
				modelos[3].SetActive(false);
				modelos[4].SetActive(false);
				break;

			case Powerup.TipoPowerup.pocionmini:
				goto case Powerup.TipoPowerup.bazokaPocionmini;
			case Powerup.TipoPowerup.bazokaPocionmini:
				modelos[0].SetActive(true);
				modelos[1].SetActive(false);
				modelos[2].SetActive(false);
				modelos[3].SetActive(false);
				modelos[4].SetActive(false);
				break;

		    case Powerup.TipoPowerup.pocionmaxi:
				goto case Powerup.TipoPowerup.bazokaPocionmaxi;
		    case Powerup.TipoPowerup.bazokaPocionmaxi:
				modelos[0].SetActive(false);
				modelos[1].SetActive(false);
				modelos[2].SetActive(false);
				modelos[3].SetActive(true);
				modelos[4].SetActive(false);
				break;

		    case Powerup.TipoPowerup.platano:
				goto case Powerup.TipoPowerup.bazokaPlatano;
		    case Powerup.TipoPowerup.bazokaPlatano:
				modelos[0].SetActive(false);
				modelos[1].SetActive(false);
				modelos[2].SetActive(true);
				modelos[3].SetActive(false);
				modelos[4].SetActive(false);
				break;

		    case Powerup.TipoPowerup.hielo:
				goto case Powerup.TipoPowerup.bazokaHielo;
		    case Powerup.TipoPowerup.bazokaHielo:
				modelos[0].SetActive(true);
				modelos[1].SetActive(false);
				modelos[2].SetActive(false);
				modelos[3].SetActive(false);
				modelos[4].SetActive(true);
				break;

		    case Powerup.TipoPowerup.escudo:
				goto case Powerup.TipoPowerup.bazokaEscudo;
		    // Escudo leaves the models alone and only swaps every mesh to the ghost material;
		    // OnDisable puts oldMat back.
		    case Powerup.TipoPowerup.bazokaEscudo:
				for (int j = 0; j < meshes.Length; j++) {
					meshes[j].sharedMaterial = fantasmal;
				}
				break;

		    // Martillo, and any type not listed, only gets the Bazoka reset.
		    case Powerup.TipoPowerup.martillo:
		        break;
		}
	}

	/// <summary>
	/// A display-only instance re-applies the look for its stored tipo each time it is shown.
	/// </summary>
	void OnEnable(){
		if(objetoLanzable == false){
			CambiarAspecto(tipo);
		}
	}

	/// <summary>
	/// Resets to plain bazooka so the next enable starts from the default look and materials.
	/// </summary>
	void OnDisable(){
		tipo = Powerup.TipoPowerup.bazoka;
		modelos[0].SetActive(true);
		modelos[1].SetActive(false);
		modelos[2].SetActive(false);
		modelos[3].SetActive(false);
		modelos[4].SetActive(false);

		for (int j = 0; j < meshes.Length; j++) {
			meshes[j].sharedMaterial = oldMat;
		}
	}
}
