using System;
using UnityEngine;

// Prepara el correo de informe (mandos que no responden, demo superada) y lo abre en el programa de correo del jugador.
public class MailReporter : MonoBehaviour
{
    public string destinatario = "soporte@kartsgame.example";

    public void SendReport(string asunto, string mensaje)
    {
        string cuerpo = mensaje + "\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        Application.OpenURL("mailto:" + destinatario + "?subject=" + Uri.EscapeDataString(asunto) + "&body=" + Uri.EscapeDataString(cuerpo));
    }
}
