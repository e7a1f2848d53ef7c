/*
 * Registers every track and cup leaderboard with the leaderboard manager one second after start,
 * only on SteamVR builds not monetized through Viveport, all with ascending order.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class CargarLeaderboardsSteam : MonoBehaviour {

	/// <summary>
	/// The first 22 entries, up to 23_FirstDrive, are scene names converted to circuit names; the
	/// cups after them are used verbatim, so the i &lt; 22 test depends on this order.
	/// </summary>
	string[] pistas = { "01_Melbourne_MD", "02_Sepang_MD", "03_Shanghai_MD", "04_Sakhir_MD", "05_Catalunya_MD", "06_Monaco_OK", "07_Gillesvilleneuve_MD", "08_Spielberg_MD", "09_Silverstone_MD", "10_Hockenheim_MD",

		"11_Budapest_MD", "12_Spa_MD", "13_Monza_MD", "14_Singapore_NOCHE", "15_Suzuka_MD", "16_Sochi_MD", "17_Austin_MD", "18_Mexico_MD", "19_SaoPaulo_MD", "20_YasMarina_NOCHE", "21_Baku_MD",

		"23_FirstDrive", "HOLYWOOD_CUP", "CATALAN_TURBO_CUP", "BRAZILIAN_KARTING_CUP", "SINGAPORE_CUP", "HIPPIE_CUP", "WINTER_CUP", "CLASSIC_CARS_CUP", "MONACO_BOOM_CUP", "GERMAN_TURBO_CUP",

		"CHINESE_HEN_STRIKE_CUP", "CABALLINO_CUP", "24_HOURS_BAKU_CUP", 

		"GRAND_TORO_CUP", "ATTACK_CUP", "McALIEN_CUP", "SIZE_MATTERS_CUP", "MALAYSIAN_CUP", "SLIDING_CUP"};



    // Use this for initialization
    IEnumerator Start () {

		//Solo lanzamos si es DALSAVIA

		if (Config.plataforma != GameManager.PlataformaJuego.SteamVR || Config.monetizacion == Config.Monetizacion.Viveport)
			yield break;

		yield return new WaitForSeconds(1f);

		List<LogrosRecords.InfoTabla> t = new List<LogrosRecords.InfoTabla>();



		for (int i = 0; i < pistas.Length; i++) {



			LogrosRecords.InfoTabla it = new LogrosRecords.InfoTabla();



			if (i < 22) {

				it.nombre = LogrosRecords.instance.ConvertirNombreEscenaANombreCircuito (pistas [i]);

			} else {

				it.nombre = pistas [i];

			}





			it.orden = LogrosRecords.OrdenTabla.ascendente;



			t.Add (it);

		}



		// The InfoTabla overload on the Steam manager queues find-or-create requests, so missing
		// leaderboards are created with the ascending sort.
		LogrosRecords.instance.InicializarTablas (t);





	}

}
