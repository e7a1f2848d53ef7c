using System;
using System.Net;
using System.Net.Mail;
using UnityEngine;

// Envia por correo los informes del juego (mandos que no responden, demo superada). Los datos del servidor de correo
// se ponen en el inspector; sin servidor configurado no se envia nada y SendReport lanza la excepcion que recogen los llamantes.
public class MailReporter : MonoBehaviour
{
    public string servidorSmtp = "";
    public int puerto = 587;
    public bool usarSsl = true;
    public string usuario = "";
    public string clave = "";
    public string remitente = "";
    public string destinatario = "";

    public void SendReport(string asunto, string mensaje)
    {
        if (string.IsNullOrEmpty(servidorSmtp) || string.IsNullOrEmpty(destinatario))
        {
            throw new InvalidOperationException("MailReporter: no hay servidor de correo configurado");
        }

        string cuerpo = mensaje + "\n\n" + Config.versionString() + "\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        using (MailMessage correo = new MailMessage(string.IsNullOrEmpty(remitente) ? usuario : remitente, destinatario, asunto, cuerpo))
        using (SmtpClient cliente = new SmtpClient(servidorSmtp, puerto))
        {
            cliente.EnableSsl = usarSsl;
            if (!string.IsNullOrEmpty(usuario))
            {
                cliente.Credentials = new NetworkCredential(usuario, clave);
            }
            cliente.Send(correo);
        }

        Debug.Log("Informe enviado: " + asunto);
    }
}
