/*
 * Implements the Oculus leaderboard and achievement side of LogrosRecords. Leaderboard reads and
 * score uploads are not sent at once but queued as Operacion entries. Update waits 30 idle frames,
 * then a coroutine pauses half a second and dispatches the head of the queue. The
 * ejecutandoOperacion flag stays true until the platform callback finishes, so only one request is
 * in flight at a time. A read can take two requests, first from the top of the board and then
 * centered on the player, and ResultadosCallback carries state between them in tipoDatosActual and
 * resultadoActual.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusNetworkManager : LogrosRecords
{
    /// <summary>
    /// Entries requested per leaderboard query; a top query returning fewer than this means the
    /// whole board was received.
    /// </summary>
    private const int kRangoResultados = 100;
    public bool ejecutandoOperacion;
    private List<Operacion> operacionesPendientes;

    public static ulong m_myID = 0;
    public static string m_myOculusID = "";
    public static bool loginCorrecto = false;

    private string tablaSolicitada = "";

    private TipoDatos tipoDatosActual = TipoDatos.top;

    const int kFramesQueMeSalto = 30;
    int framesQueLlevoSaltados;
    int nResultadosQueQuiero;

    List<Resultado> resultadoActual;

    #region rutinasPublicas

    // Start is called before the first frame update
    void Start()
    {
        // The object is removed on other platforms, so the queue is only created when running on
        // Oculus.
        if (Config.plataforma != GameManager.PlataformaJuego.Oculus)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        
        operacionesPendientes = new List<Operacion>();
    }

    void Update()
    {
        // A request is still waiting for its callback, and the frame counter does not advance
        // until the flag clears.
        if (ejecutandoOperacion)
        {
            return;
        }

        // On the 31st idle frame the flag is raised before the coroutine starts. Update then stops
        // scheduling until SiguienteOperacion or a callback clears the flag.
        if (framesQueLlevoSaltados >= kFramesQueMeSalto)
        {
            framesQueLlevoSaltados = 0;
            ejecutandoOperacion = true;
            StartCoroutine(SiguienteOperacionConPausa());
        }
        else
        {
            framesQueLlevoSaltados++;
        }
    }

    public override void MostrarTienda()
    {
    }

    public override string DameMiNombre()
    {
        // An empty Oculus ID is replaced by a generic name.
        if(m_myOculusID == "")
        {
            return "Player";
        }

        return m_myOculusID;
    }

    //no hace falta, Oculus no permite tener logros locales
    public override void GuardarLogros()
    {
    }

    public override void InicializarTablas(List<InfoTabla> tablas)
    {
        //en Oculus no hace falta inicialización, las tablas se van creando sobre la marcha
    }

    public override void InicializarTablas(string[] tablas)
    {
        //en Oculus no hace falta inicialización, las tablas se van creando sobre la marcha
    }

    public override void InicializarLogros()
    {
        //Oculus ya guarda internamente el progreso de los logros
        //no inicializamos nada
    }

    public override void MarcarLogroCompletado(string idLogro)
    {
        if (!loginCorrecto)
        {
            if (Debugs.logs)
            {
                Debug.LogError("*** Intento marcar logro sin login completado :(");
            }
            return;
        }
        //marcamos como completado el logro
        Oculus.Platform.Achievements.Unlock(idLogro);

    }

    public override void ComprobarYDarLogroPlatino()
    {
        // The persistent flag makes the platinum check and unlock happen at most once per saved
        // data.
        if (PersistentDataManager.GetInt("HeDadoLogroPlatino", 0) == 1)
        {
            //ya he dado el logro platino
            return;
        }

        //en OCULUS no hay logro platino, tenemos que comprobar
        var request = Achievements.GetAllProgress();

        // The progress list arrives asynchronously, and AcabarDeComprobarPlatino finishes the
        // check.
        if (request != null)
        {
            //una vez tengamos los logros, comprobamos si hay que dar el platino
            request.OnComplete(AcabarDeComprobarPlatino);
        }
    }

    private void AcabarDeComprobarPlatino(Message<AchievementProgressList> msg)
    {
        if (!msg.IsError)
        {
            uint nLogros = 46;

            int nConseguidos = 0;
            foreach (var d in msg.Data)
            {
                if (d.IsUnlocked)
                {
                    nConseguidos++;
                }
            }

            // Platinum is granted once the unlocked count reaches nLogros minus one. The flag is
            // then saved so ComprobarYDarLogroPlatino returns early next time.
            if (nConseguidos >= nLogros - 1)
            {
                LogrosRecords.instance.MarcarLogroCompletado(LogrosRecords.instance.DameNombreAchivement(Powerup.TipoPowerup.random, true));
                PersistentDataManager.SetInt("HeDadoLogroPlatino", 1);
            }
        }
    }

    public override void ObtenerResultadosAlrededorMioConTop(string tabla, int resultadosQueQuiero, bool esEvento, long record = -1)
    {
        if(!esEvento)
        {
            // Scene names are converted to leaderboard names, except for event tables, which are
            // used as given.
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);
        }

        if (Debugs.logs)
        {
            Debug.Log("*** Jugador quiere obtener resultados de la tabla:" + tabla);
        }

        if (!loginCorrecto)
        {
            if (Debugs.logs)
            {
                Debug.LogError("*** Intento obtener resultados alrededor mío sin login completado :(");
            }
            return;
        }

        // An odd count splits evenly around the player: for 7, three top entries, one separator
        // row and three entries around the player.
        if(resultadosQueQuiero % 2 == 0)
        {
            if (Debugs.logs)
            {
                Debug.LogError("El número de resultados que quiero DEBE ser impar");
            }
            return;
        }

        // The request is only queued; results are delivered later through OnResultadosObtenidos.
        Operacion op = new Operacion();
        op.tipoOperacion = TipoOperacion.obtenerResultados;
        op.tablaSolicitada = tabla;
        op.numeroResultadosQueQuiero = resultadosQueQuiero;
        operacionesPendientes.Add(op);
    }
    
    public override void SubirRecord(string tabla, int record)
    {
        if (!Config.modoEventoOnline)
        {
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);
        }

        if (!loginCorrecto)
        {
            if (Debugs.logs)
            {
                Debug.LogError("*** Intento subir record sin login completado :(");
            }
            return;
        }
        //el record en Oculus no acepta negativos
        int bandera =NombreBanderaAInt(PersistentDataManager.GetString("MiPais", "flags_team_11") ); int coche = (int)DimeMiEquipo((Coches)PersistentDataManager.GetInt("CochePersonal", 0) );

        //enteros con equipo y pais, cuatro numeros
        record = record * 10 + coche; //cuatro numeros
        // Packs the car and flag codes into the low digits of the score, so the last three digits
        // hold the flag and the digit before them the car. For example, record 1234, car 3 and
        // flag 27 give 12343, then 12343027.
        record = record * 1000 + bandera; //siete numeros

        record = Mathf.Abs(record);//quitamos el posible signo (no controlamos nunca records negativos)
        
        Operacion op = new Operacion();
        op.tipoOperacion = TipoOperacion.subirRecord;
        op.tablaSolicitada = tabla;
        op.record = record;
        operacionesPendientes.Add(op);
    }

    #endregion

    #region rutinas

    /// <summary>
    /// Clears the busy flag whether or not the write failed, but reports only successful writes
    /// through OnRecordSubido.
    /// </summary>
    private void SubirRecordCallback(Message<bool> msg)
    {
        if (!msg.IsError)
        {
            OnRecordSubido(this,-1, tablaSolicitada);
        }

        ejecutandoOperacion = false;
    }

    private void ResultadosCallback(Message<LeaderboardEntryList> msg)
    {
        
        // An error on any message type other than Leaderboard_GetEntries ends the operation
        // without reporting results.
        if (msg.IsError && msg.Type != Message.MessageType.Leaderboard_GetEntries)
        {
            ejecutandoOperacion = false;

            resultadoActual = null;
            return;
        }

        if (Debugs.logs)
        {
            Debug.Log("*** Obtenidos " + (msg.Data == null ? 0 : msg.Data.Count) + " resultados, tabla actual: " + tablaSolicitada);
        }

        List<Resultado> resultadoAux = new List<Resultado>();
        bool meEncuentro = false; int miPosicionInicial = 0;
        long mireocord = 0;

        // With no data, the second phase shows the saved top list trimmed to the wanted count,
        // while the first phase reports an empty list.
        if (msg.Data == null || msg.Data.Count == 0)
        {
            // Sin record no hay resultados alrededor mío: enseñamos los top que ya teníamos
            if ((int)tipoDatosActual == (int)TipoDatos.alrededorMio && resultadoActual != null)
            {
                resultadoAux = resultadoActual.Count > nResultadosQueQuiero ? resultadoActual.GetRange(0, nResultadosQueQuiero) : resultadoActual;
            }
            OnResultadosObtenidos(this,resultadoAux,false, tablaSolicitada);
            ejecutandoOperacion = false;

            resultadoActual = null;
            return;

        }
        else
        {
            // Each entry is copied into a Resultado, and the player's index and score are noted
            // when the user ID matches m_myID.
            for (int i = 0; i < msg.Data.Count; i++)
            {
                //rellenar lista
                if(msg.Data[i].User.ID == m_myID)
                {
                    meEncuentro = true;
                    miPosicionInicial = i; mireocord = msg.Data[i].Score;
                }

                Resultado r = new Resultado();
                r.record = (int)msg.Data[i].Score;
                r.usuario = msg.Data[i].User.OculusID;
                r.posicion = msg.Data[i].Rank;
                resultadoAux.Add(r);
            }

            //cuando me encuentro, me coloco en la primera posición que tiene mi mismo record
            int miPosicionReal = 0;
            // With tied scores, the player is moved to the first entry holding the same score. If
            // entries 3, 4 and 5 all hold 500 and the player was at 5, they move to 3 and
            // miPosicionInicial becomes 3.
            if (meEncuentro)
            {
                foreach (Resultado r in resultadoAux)
                {
                    //comparar el record para saber mi verdadera posicion
                    if (r.record == mireocord)
                    {
                        break;
                    }
                    miPosicionReal++;
                }

                //si estoy en una posición distinta de la que creía
                if (miPosicionReal != miPosicionInicial)
                {
                    Resultado yoResultado = resultadoAux[miPosicionInicial];
                    resultadoAux.RemoveAt(miPosicionInicial);
                    resultadoAux.Insert(miPosicionReal, yoResultado);

                    miPosicionInicial = miPosicionReal;
                }

            }
        }

        // First phase, with entries fetched from the top of the board.
        if ((int)tipoDatosActual == (int)TipoDatos.top)
        {
            // The top list is enough in three cases: the player is inside the wanted count, the
            // board has fewer entries than wanted, or the player is absent from a board shorter
            // than kRangoResultados.
            bool esTop = false;
            //estoy entre los top
            if (meEncuentro && miPosicionInicial < nResultadosQueQuiero)
            {
                esTop = true;
            }

            //menos resultados en la red de los que quiero
            if ((!esTop && msg.Data.Count < nResultadosQueQuiero) || (!meEncuentro && msg.Data.Count < kRangoResultados))
            {
                esTop = true;
            }

            //los top los recortamos a los que quiero
            if (esTop)
            {
                if(resultadoAux.Count > nResultadosQueQuiero)
                {
                    resultadoAux.RemoveRange(nResultadosQueQuiero, resultadoAux.Count - nResultadosQueQuiero);
                }

                OnResultadosObtenidos(this, resultadoAux, false, tablaSolicitada);
                ejecutandoOperacion = false;

                resultadoActual = null;
                return;
            }
            else //hacemos otra petición, para obtener los records alrededor mío
            {
                // Otherwise the top list is saved and a second request centered on the player is
                // sent. ejecutandoOperacion stays true, and this same callback handles the reply
                // in the alrededorMio branch.
                resultadoActual = new List<Resultado>(resultadoAux);
                tipoDatosActual = TipoDatos.alrededorMio;
                Leaderboards.GetEntries(tablaSolicitada, kRangoResultados, LeaderboardFilterType.None, LeaderboardStartAt.CenteredOnViewer).OnComplete(ResultadosCallback);
            }
                
        }
        else if ((int)tipoDatosActual == (int)TipoDatos.alrededorMio)
        {
            // mireocord stays 0 when the player was not found in the centered list, and in that
            // case, or with a zero score, the saved top list is shown trimmed.
            if (mireocord == 0)
            {
                //tienes un record bonito, no se lo arrebatemos
                if (resultadoActual.Count > nResultadosQueQuiero)
                {
                    resultadoActual.RemoveRange(nResultadosQueQuiero, resultadoActual.Count - nResultadosQueQuiero);
                }
                OnResultadosObtenidos(this, resultadoActual, false, tablaSolicitada);
                ejecutandoOperacion = false;

                resultadoActual = null;
                return;
            }
            else
            {
                // Keeps the first half of the top list: for 7 wanted, (7 - 1) / 2 = 3 entries.
                float mitadResultados = (nResultadosQueQuiero - 1) / 2;
                //borramos los resultados de los top
                    if (resultadoActual.Count > mitadResultados)
                    {
                        resultadoActual.RemoveRange((int)mitadResultados, resultadoActual.Count - (int)mitadResultados);
                    }

                int resultadosQueMeFaltan = (int)mitadResultados;


                //añadimos el nuestro y lo de despues
                Resultado vacio = new Resultado();
                // A row with position -1 and user "---" separates the top entries from those
                // around the player.
                vacio.posicion = -1;
                vacio.usuario = "---";
                vacio.record = 0;
                resultadoActual.Add(vacio);

                // Entries around the player start this many rows above them. For 3 remaining, (3 -
                // 1) * 0.5 = 1, so the rows at the player's index minus one, the player and plus
                // one are added, skipping any past the end of the list.
                int mitadRestantes = (int)((resultadosQueMeFaltan - 1) * 0.5f);
                //aquí nos faltaban resultados por decirle al MN antes de mostrar
                for (int i = 0; i < resultadosQueMeFaltan; i++)
                {
                    if (miPosicionInicial + i - mitadRestantes < resultadoAux.Count)
                    {
                        resultadoActual.Add(resultadoAux[miPosicionInicial + i - mitadRestantes]);
                    }
                    
                }

                ejecutandoOperacion = false;

                // Only this path passes true as the third argument; it is the one result
                // containing the separator and the entries around the player.
                OnResultadosObtenidos(this, resultadoActual, true, tablaSolicitada);
                resultadoActual = null;
                return;
            }
            
        }
    }

    private IEnumerator SiguienteOperacionConPausa()
    {
        // The half-second pause after the 30-frame wait spaces out consecutive platform requests.
        yield return new WaitForSeconds(0.5f);
        SiguienteOperacion();
    }

    void SiguienteOperacion()
    {
        if (operacionesPendientes != null && operacionesPendientes.Count > 0)
        {
            // The head of the queue is dispatched and removed at once; its callback, not this
            // method, clears ejecutandoOperacion.
            Operacion op = operacionesPendientes[0];
            switch (op.tipoOperacion)
            {
                case TipoOperacion.obtenerResultados:
                    {
                        // Every read starts in the top phase, resetting any state left by the
                        // previous read.
                        tipoDatosActual = TipoDatos.top;

                        //en Oculus la tabla debe existir
                        tablaSolicitada = op.tablaSolicitada;
                        nResultadosQueQuiero = op.numeroResultadosQueQuiero;

                        Leaderboards.GetEntries(tablaSolicitada, kRangoResultados, LeaderboardFilterType.None, LeaderboardStartAt.Top).OnComplete(ResultadosCallback);
                        
                                     
                        break;
                    }
                case TipoOperacion.subirRecord:
                    {
                        tablaSolicitada = op.tablaSolicitada;
                        Leaderboards.WriteEntry(op.tablaSolicitada, op.record).OnComplete(SubirRecordCallback);
                        break;
                    }
                default:
                    {
                        ejecutandoOperacion = false;
                        break;
                    }
            }

            operacionesPendientes.RemoveAt(0);
        }
        else
        {
            //no hay más operaciones que hacer
            ejecutandoOperacion = false;
        }
    }

    #endregion

    #region estructuras
    private enum TipoDatos
    {
        top, alrededorMio
    }

    private enum TipoOperacion
    {
        obtenerResultados,
        subirRecord
    }

    /// <summary>
    /// A queued request: reads use tablaSolicitada and numeroResultadosQueQuiero, and uploads use
    /// tablaSolicitada and record.
    /// </summary>
    private struct Operacion
    {
        public TipoOperacion tipoOperacion;
        public string tablaSolicitada;
        public int numeroResultadosQueQuiero;
        public int record;
    }

    #endregion
}
