/*
 * Looks up a Rewired player at Start and writes a start message to a TextMeshPro label; the other
 * methods, including the coroutine, have empty bodies and nothing in this class calls them.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PruebaBotones : MonoBehaviour
{
    Rewired.Player player;
    /// <summary>
    /// Rewired player index used in Start; zero selects the first player.
    /// </summary>
    int playerid =0;

    public TextMeshProUGUI devText;
    public int tmInitRes;
    public bool[] bDevFFBStarted;
    // Start is called before the first frame update
    void Start()
    {
        player = ReInput.players.GetPlayer(playerid);
        devText.text = "Inicio del Start";
    }
    // Update is called once per frame
    void Update()
    {

    }
    void DefinirFuerzasThrusmaster()
    {    
    }
    void PararVibraciones()
    {
    }
    void Cesped()
    {
    }
    void Arrancar()
    {
    }
    IEnumerator CorutinaArrancar()
    {
        yield return null;
    }
    void AireConTurbo()
    {
    }
    void Derrape()
    {
    }
    void Suelo()
    {
    }
    void Asfalto()
    {
    }
    void Agua()
    {
    }
   
}
