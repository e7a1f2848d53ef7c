/*
 * Connects the game's leaderboard and achievement calls to Unity's Social API. Start authenticates
 * the local user and keeps the object alive across scene loads. Score upload, score loading and
 * achievement reporting each check Social.localUser.authenticated at call time and do nothing
 * otherwise. Before a scene name is used as a leaderboard ID, it is converted with the base
 * class's ConvertirNombreEscenaANombreCircuito. Loaded scores come back asynchronously through
 * OnResultadosObtenidos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class IosSocialManager : LogrosRecords
{
    void Start()
    {
        // The result of authentication is ignored here. Calls made before authentication completes
        // simply fail their authenticated check and return.
        Social.localUser.Authenticate((bool success) => {});
        DontDestroyOnLoad(this.gameObject);
    }
    public override string DameMiNombre()
    {
        // This fallback name is returned whenever the local user is not authenticated.
        string nombre = "Player_ios";
        if (Social.localUser.authenticated)
        {
            nombre = Social.localUser.userName;
        }
        return nombre;
    }
    public override void InicializarLogros()
    {
        return;
    }
    public override void InicializarTablas(string[] tablas)
    {
       return;
    }
    public override void InicializarTablas(List<InfoTabla> tablas)
    {
        return;
    }
    public override void ObtenerResultadosAlrededorMioConTop(string tabla, int resultadosQueQuiero, bool esEvento, long record = -1)
    {
        Debug.Log("Estoy autentificado?");
        if (Social.localUser.authenticated)
        {
            Debug.Log("SI");
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);
            // The callback runs asynchronously. OnResultadosObtenidos is raised only when at least
            // one score arrives; an empty array only logs.
            Social.LoadScores(tabla, scores => {
                if (scores.Length > 0)
                {
                
                List<Resultado> resultados = new List<Resultado>();
                    
                Debug.Log("Got " + scores.Length + " scores");
                string myScores = "Leaderboard:\n";
                    int c = 0;
                foreach (IScore score in scores)
                {
                    myScores += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";

                        Resultado resultado = new Resultado();
                        resultado.id = 0u;
                        // Positions count from 0 in the order of the returned scores array, so the
                        // first score gets 0.
                        resultado.posicion = c;
                        resultado.record = 10;
                        resultado.usuario = "yo";
                        resultados.Add(resultado);
                        c++;
                }
                Debug.Log(myScores);
                OnResultadosObtenidos(null,resultados, false, tabla);
            }
            else
            {
                Debug.Log("No scores loaded");
            }
        });
        }
    }
    public override void SubirRecord(string tabla, int record)
    {
        
        Debug.Log("Estoy autentificado?");
        if (Social.localUser.authenticated)
        {
            Debug.Log("SI");
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);
            Social.ReportScore(record, tabla, (bool ok) => {
            });
        }
    }

    public override void MarcarLogroCompletado(string idLogro)
    {
        if (Social.localUser.authenticated)
        {
            // ReportProgress takes a percentage, so 100.0f marks the achievement fully completed.
            Social.ReportProgress(idLogro, 100.0f, (bool ok) => {});
        }
    }
    public bool Authenticated()
    {
        return Social.localUser.authenticated;
    }
    public override void ComprobarYDarLogroPlatino()
    {
        
    }
    public override void MostrarTienda()
    { }
    public override void GuardarLogros()
    {
       
    }
    }
