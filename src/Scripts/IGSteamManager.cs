/*
 * Drives Steam leaderboards and achievements through a FIFO queue of Operacion records. The
 * leaderboard and stats-loading overrides only enqueue work; Update waits about 30 frames whenever
 * nothing is in flight, then a coroutine pauses 0.5 s and SiguienteOperacion starts the head
 * operation's asynchronous Steam call. ejecutandoOperacion stays set until that call's callback
 * clears it, so queued calls run one at a time. Leaderboard handles found by name are cached in
 * dictSteamLeaderboards, which result and upload requests need. A results request may chain a
 * second, around-the-user download before reporting through OnResultadosObtenidos.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using System;



//Sobrecargaremos esta clase con las diferentes plataformas que preveemos: Steam, PSN...

//Deberemos sobre escribir solo los métodos necesarios para cada plataforma, el resto no tendran ningún efecto



public class IGSteamManager : LogrosRecords {

    #region STRUCTOS 



    /// <summary>
    /// Selects which Steam avatar size ObtenerAvatarParaUsuario requests.
    /// </summary>
    public enum TipoAvatar { peque, medio, grande }

    public struct ResultadoSteam {
        public string usuario;

        public int record;

        public int posicion;

        public Steamworks.CSteamID steamId;
    }

    /// <summary>
    /// Tells the shared download callback which stage produced the entries: the global top list or
    /// the around-the-user list.
    /// </summary>
    public enum TipoDatos { top, alrededorMio }

    /// <summary>
    /// Each kind maps to one Steam call in SiguienteOperacion, and the lock is released by that
    /// call's callback: find, download, upload, stats received or stats stored.
    /// </summary>
    enum TipoOperacion { buscarTabla, buscarCrearTabla, obtenerResultados, subirRecord, obtenerUserStats, GrabarUserStats }

    /// <summary>
    /// One queued request; only the fields its tipoOperacion reads are set, e.g. record only for
    /// subirRecord and orden only for buscarCrearTabla.
    /// </summary>
    struct Operacion {
        public TipoOperacion tipoOperacion;
        public TipoDatos tipoDatos;
        public OrdenTabla orden;
        public int record;
        public string tabla;
        public int numeroResultadosQueQuiero;
    }
    #endregion

    #region VARIABLES PRIVADAS 

    List<Operacion> operacionesPendientes;  //Vamos haciendo operaciones según vayan llegando peticiones que por naturaleza son asincrónicas y están dentro de un Callback que como no sabemos cuando llegarán entonces hacemos un control 

    /// <summary>
    /// Keyed by the name Steam reports for the handle and filled only when a find succeeds, so any
    /// result or upload request needs its table found first.
    /// </summary>
    Dictionary<string, Steamworks.SteamLeaderboard_t> dictSteamLeaderboards;

    protected Steamworks.Callback<Steamworks.UserStatsReceived_t> m_UserStatsReceived;
    protected Steamworks.Callback<Steamworks.UserAchievementStored_t> m_UserAchievementStored;
    protected Steamworks.Callback<Steamworks.UserStatsStored_t> m_UserStatsStored;

    /// <summary>
    /// Set binds these to each new call handle; because the queue keeps one call in flight, a
    /// second call does not take over a binding while the first is pending.
    /// </summary>
    Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> LeaderboardFindResult;
    Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t> LeaderboardScoresDownloaded;
    Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t> LeaderboardScoreUploaded;

    /// <summary>
    /// Set just before each download so the shared download callback knows which branch to take.
    /// </summary>
    TipoDatos ultimoTipoDatosPedido;
    int nResultadosQueQuiero;   //lo usaremos para recordar cuantos resultados nos pidieron y los que se piden son top nResultadosQueQuiero o x nResultadosQueQuiero arriba y abajo con mi record en medio
    List<Resultado> resultadoActual;  //Lo usaremos para componer los resultados

    /// <summary>
    /// Queue lock: true from when Update schedules an operation until a callback, a failed table
    /// lookup or an empty queue clears it.
    /// </summary>
    public bool ejecutandoOperacion;
    #endregion

    #region METODOS PUBLICOS

    /// <summary>
    /// Non-Steam builds remove the whole GameObject, so none of the queue methods run there.
    /// </summary>
    void Start()
    {
        //Primero miramos que plataforma es la que utiliza la versión y si no es STEAM nos destruimos
        if (Config.plataforma != GameManager.PlataformaJuego.SteamVR || Config.monetizacion == Config.Monetizacion.Viveport){
            GameObject.Destroy(this.gameObject);
            return;
        }

        //Si es STEAM leemos las thablas y los records de datos
        Init();
    }

    // Update is called once per frame
    const int kFramesQueMeSalto = 30;
    /// <summary>
    /// Frames counted since the last operation was released; reset each time one is scheduled.
    /// </summary>
    int framesQueLlevoSaltados;
    void Update()
    {

        // Nothing new is scheduled while a call waits for its callback, and idle frames are not
        // counted meanwhile.
        if (ejecutandoOperacion)
            return;

        //hacemos una pequeña pausa para evitar que nos echen por enviar demasiados mensajes a steam seguidos
        if (framesQueLlevoSaltados >= kFramesQueMeSalto)
        {
            // The 31st idle frame schedules the next operation and 0.5 s passes before it starts;
            // at 60 fps that is roughly one Steam call per second.
            framesQueLlevoSaltados = 0;
            // Set before the coroutine starts so the frames during the 0.5 s pause return early.
            ejecutandoOperacion = true;
            StartCoroutine(SiguienteOperacionConPausa());
        }
        else
        {
            framesQueLlevoSaltados++;
        }
        
    }
    /// <summary>
    /// Becomes true only after a successful UserStatsReceived; until then GuardarLogros drops its
    /// request.
    /// </summary>
    bool datosCorrectosLogros = false;

    /// <summary>
    /// Queues StoreStats, which sends achievement changes made by MarcarLogroCompletado to Steam;
    /// calls made before stats arrived are lost, not deferred.
    /// </summary>
    public override void GuardarLogros()
    {
        if (datosCorrectosLogros)
        {
            Operacion o = new Operacion();
            o.tipoOperacion = TipoOperacion.GrabarUserStats;
            operacionesPendientes.Add(o);
        }
    }

    /// <summary>
    /// Queues RequestCurrentStats, whose callback is what enables GuardarLogros.
    /// </summary>
    public override void InicializarLogros()
    {
        Operacion o = new Operacion();
        o.tipoOperacion = TipoOperacion.obtenerUserStats;
        operacionesPendientes.Add(o);
    }

    /// <summary>
    /// Lookup only: tables missing on Steam are not created, and a not-found result adds nothing to
    /// the cache.
    /// </summary>
    public override void InicializarTablas(string[] tablas)
    {
        foreach (string tabla in tablas)
        {
            Operacion o = new Operacion();
            o.tipoOperacion = TipoOperacion.buscarTabla;
            o.tabla = tabla;
            operacionesPendientes.Add(o);
        }
    }

    /// <summary>
    /// Find-or-create: a missing table is created with the requested sort order and numeric
    /// display.
    /// </summary>
    public override void InicializarTablas(List<InfoTabla> tablas)
    {
        foreach (InfoTabla tabla in tablas)
        {
            Operacion o = new Operacion();
            o.tipoOperacion = TipoOperacion.buscarCrearTabla;
            o.tabla = tabla.nombre;
            o.orden = tabla.orden;
            operacionesPendientes.Add(o);
        }
    }

    public override void ObtenerResultadosAlrededorMioConTop(string tabla, int resultadosQueQuiero, bool esEvento, long record = -1)
    {

        // Non-event names are converted from scene names to circuit names, so the cache key must
        // match the converted name.
        if (!esEvento)
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);



        // Odd counts only, because the reply is (n-1)/2 top entries, a separator and (n-1)/2
        // nearby entries; n = 11 gives 5 + 1 + 5.
        if (resultadosQueQuiero % 2 == 0)
        {
            Debug.LogError("El número de resultados que quiero DEBE ser impar");
            return;
        }

        // The table must already be cached by a completed find; otherwise nothing is queued.
        if (dictSteamLeaderboards.ContainsKey(tabla))
        {
            Steamworks.SteamLeaderboard_t temp = dictSteamLeaderboards[tabla];
        }
        else
        {
            Debug.Log("[WARNING] ObtenerResultadosAlrededorMioConTop - No tenemos datos de la tabla que estamos pidiendo:" + tabla + " ...nombre es correcto?");
            return;
        }

        Operacion o = new Operacion();
        o.tabla = tabla;
        o.tipoOperacion = TipoOperacion.obtenerResultados;
        o.tipoDatos = TipoDatos.top;
        o.numeroResultadosQueQuiero = resultadosQueQuiero;

        operacionesPendientes.Add(o);
    }

    public override void SubirRecord(string tabla, int record)
    {

        // Conversion depends on the global online-event flag rather than a parameter, unlike
        // ObtenerResultadosAlrededorMioConTop.
        if (!Config.modoEventoOnline)
        {
            tabla = ConvertirNombreEscenaANombreCircuito(tabla);
        }

        if (!dictSteamLeaderboards.ContainsKey(tabla))
        {
            Debug.Log("[WARNING] SubirRecord - No tenemos datos de la tabla que estamos pidiendo:" + tabla + " ...nombre es correcto?");
            return;
        }




        //meteremos en el record la bandera y el equipo
        int flag = NombreBanderaAInt(PersistentDataManager.GetString("MiPais", "flags_team_11"));
        // The team comes from the saved personal car and the flag from the saved country string,
        // which defaults to flags_team_11.
        int equipo = (int)DimeMiEquipo( (Coches)PersistentDataManager.GetInt("CochePersonal", 0) );

        // Packs three values into one score: the last three decimal digits hold the flag, the
        // digit before them the team, the rest the record. Record 12345, team 3, flag 42 gives
        // (123450 + 3) * 1000 + 42 = 123453042. Ordering by the packed value matches ordering by
        // record while team stays below 10 and flag below 1000.
        record = ((record * 10 + equipo) * 1000 + flag);
        record = Mathf.Abs(record);

        Operacion o = new Operacion();
        o.tipoOperacion = TipoOperacion.subirRecord;
        o.tabla = tabla;
        o.record = record;

        operacionesPendientes.Add(o);
    }

    /// <summary>
    /// Applied at once, outside the queue; the return value is only logged.
    /// </summary>
    public override void MarcarLogroCompletado(string idLogro)
    {
        bool valor= Steamworks.SteamUserStats.SetAchievement(idLogro);

        Debug.Log("SetAchievement - " + idLogro + " " + valor);
    }

    /// <summary>
    /// The persistent HeDadoLogroPlatino flag stops this check once the final achievement has been
    /// awarded.
    /// </summary>
    public override void ComprobarYDarLogroPlatino()
    {
        //Verificamos que este hecho si no lo estaba no hacemos nada

        if (PersistentDataManager.GetInt("HeDadoLogroPlatino", 0) == 1)
            return;



        //Iteramos los logros o achievements si solo falta el ultimo lo metemos y desactivamos la marca para no metralleta a steam

        Steamworks.SteamUserStats.RequestCurrentStats();
        uint achives = Steamworks.SteamUserStats.GetNumAchievements();

        int contador = 0;

        for (int i = 0; i < achives; ++i)
        {
            bool logroConseguido = false;
            Steamworks.SteamUserStats.GetAchievement(Steamworks.SteamUserStats.GetAchievementName((uint)i), out logroConseguido);
            if (logroConseguido)
            {
                contador++;
            }
        }

        // With all but one achievements unlocked, e.g. 19 of 20, the one named by
        // DameNombreAchivement(random, true) is set and the flag is saved.
        if (contador >= achives - 1)
        {
            LogrosRecords.instance.MarcarLogroCompletado( LogrosRecords.instance.DameNombreAchivement(Powerup.TipoPowerup.random, true) );
            PersistentDataManager.SetInt("HeDadoLogroPlatino", 1);
        }

        
    }

    public override void MostrarTienda()
    {
        // With Steam running the store opens in the overlay; otherwise the store page opens in the
        // system browser.
        if (SteamManager.Initialized)
        {
            Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(1020390), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }

        else {
            Application.OpenURL("http://store.steampowered.com/app/1020390");
        }


        
    }

    public override string DameMiNombre()
    {
        string nombre = "";

        // An empty string is returned when Steam is not initialized.
        if (SteamManager.Initialized)
        {
            nombre = Steamworks.SteamFriends.GetPersonaName();
        }
        
        return nombre;
    }


    /// <summary>
    /// Returns null for a -1 image handle, a failed or empty size query, or any exception;
    /// otherwise an RGBA32 texture without mipmaps in linear color space.
    /// </summary>
    public Texture2D ObtenerAvatarParaUsuario(Steamworks.CSteamID usuario, TipoAvatar tipoAvatar)
    {
        try
        {
            int idImagenAvatar = -1;

            switch (tipoAvatar)
            {
                case TipoAvatar.peque:
                    idImagenAvatar = Steamworks.SteamFriends.GetSmallFriendAvatar(usuario);
                    break;
                case TipoAvatar.medio:
                    idImagenAvatar = Steamworks.SteamFriends.GetMediumFriendAvatar(usuario);
                    break;
                case TipoAvatar.grande:
                    idImagenAvatar = Steamworks.SteamFriends.GetLargeFriendAvatar(usuario);
                    break;
            }

            if (idImagenAvatar == -1)
                return null;

            uint alto;
            uint ancho;

            // Steamworks writes width first and height second, so alto receives the width and
            // ancho the height, and the rest of the method uses them that way.
            bool exito = Steamworks.SteamUtils.GetImageSize(idImagenAvatar, out alto, out ancho);

            if (exito && alto > 0 && ancho > 0)
            {
                // Four bytes per pixel: a 64x64 avatar needs 16384 bytes.
                byte[] image = new byte[alto * ancho * 4];

                exito = Steamworks.SteamUtils.GetImageRGBA(idImagenAvatar, image, (int)(alto * ancho * 4));

                byte[] invertida = new byte[image.Length];
                // Steam rows run top to bottom while Unity raw texture data starts at the bottom
                // row, so rows are copied in reverse; in a 32x32 image each row is 128 bytes and
                // row 0 lands at offset 31 * 128 = 3968.
                int fila = (int)alto * 4;
                for (int y = 0; y < (int)ancho; y++)
                    Array.Copy(image, y * fila, invertida, ((int)ancho - 1 - y) * fila, fila);

                Texture2D o = new Texture2D((int)alto, (int)ancho, TextureFormat.RGBA32, false, true);
                o.LoadRawTextureData(invertida);
                o.Apply();

                return o;

            }

            else
                return null;
        }
        catch (Exception e)
        {
            Debug.LogError("[ERROR] Obteniendo imagen avatar Steam: " + e.Message);
            return null;
        }
    }

    #endregion

    #region METODOS PRIVADOS 

    /// <summary>
    /// Starts the head operation and removes it right away, so a Steam call that fails is not
    /// retried; an empty queue only releases the lock.
    /// </summary>
    void SiguienteOperacion()
    {
       

        if (operacionesPendientes != null && operacionesPendientes.Count > 0)
        {
            Operacion o = operacionesPendientes[0];
            Steamworks.SteamAPICall_t leaderboard;

            switch (o.tipoOperacion)
            {
                case TipoOperacion.buscarCrearTabla:

                    // Any order other than ascending or descending maps to no sort method.
                    Steamworks.ELeaderboardSortMethod ordenTabla = Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodNone;
                    switch (o.orden)
                    {
                        case OrdenTabla.ascendente:
                            ordenTabla = Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
                            break;
                        case OrdenTabla.descendente:
                            ordenTabla = Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
                            break;
                    }

                    leaderboard = Steamworks.SteamUserStats.FindOrCreateLeaderboard(o.tabla, ordenTabla, Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);

                    // Both find variants share one callback, which caches the handle by the name
                    // Steam returns.
                    LeaderboardFindResult.Set(leaderboard, null);
                    break;

                case TipoOperacion.buscarTabla:
                    leaderboard = Steamworks.SteamUserStats.FindLeaderboard(o.tabla);
                    LeaderboardFindResult.Set(leaderboard, null);
                    break;

                case TipoOperacion.obtenerResultados:
                    //Tenemos que sacar los 10 primeros siempre y si estoy en mi ultimo record tambien los 5 de encima y los 5 de debajo
                    nResultadosQueQuiero = o.numeroResultadosQueQuiero;
                    // Whatever count was asked, global ranks 1 to 100 are requested; the callback
                    // trims them to nResultadosQueQuiero or chains the around-user request.
                    ObtenerRecordsGlobales(o.tabla, 1, 100);
                    break;

                case TipoOperacion.subirRecord:
                    UploadLeaderboardScore(o.tabla, o.record);
                    break;

                case TipoOperacion.obtenerUserStats:
                    // The lock for this and for GrabarUserStats is released by the
                    // UserStatsReceived and UserStatsStored callbacks respectively.
                    Steamworks.SteamUserStats.RequestCurrentStats();
                    break;

                case TipoOperacion.GrabarUserStats:
                    Steamworks.SteamUserStats.StoreStats();
                    break;
            }

            operacionesPendientes.RemoveAt(0);
        }

        else
        {
            // Empty queue: release the lock so Update polls again after the frame count.
            ejecutandoOperacion = false;
        }
		
	}

    void ObtenerRecordsGlobales(string tabla, int inicio, int fin)
    {

        // A missing table releases the lock here because no Steam call, and so no callback, will
        // follow.
        if (!dictSteamLeaderboards.ContainsKey(tabla))
        {
            Debug.Log("[WARNING] ObtenerRecordsGlobales - No tenemos datos de la tabla que estamos pidiendo:" + tabla + " ...nombre es correcto?");
            ejecutandoOperacion = false;
            return;
        }

        ultimoTipoDatosPedido = TipoDatos.top;
        DownloadLeaderboardEntries(tabla, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, inicio, fin);
    }

    void ObtenerRecordsAlrededorMio(string tabla, int antes, int despues)
    {


        if (!dictSteamLeaderboards.ContainsKey(tabla))
        {
            Debug.Log("[WARNING] ObtenerRecordsAlrededorMio - No tenemos datos de la tabla que estamos pidiendo:" + tabla + " ...nombre es correcto?");
            ejecutandoOperacion = false;
            return;
        }

        ultimoTipoDatosPedido = TipoDatos.alrededorMio;
        // Around-user ranges are relative to the user: -49 and 49 ask for up to 49 entries on each
        // side plus the user.
        DownloadLeaderboardEntries(tabla, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, antes, despues);
    }

    #endregion

    #region STEAM 
    /// <summary>
    /// Creates the cache and queue before the Steam check, so enqueueing works even when Steam did
    /// not initialize; callbacks are registered only when it did.
    /// </summary>
    private void Init()
    {

        if (Debugs.logs)
        {
            Debug.Log("**** INIT");
        }

        dictSteamLeaderboards = new Dictionary<string, Steamworks.SteamLeaderboard_t>();
        operacionesPendientes = new List<Operacion>();


        if (!SteamManager.Initialized)
            return;

        // CallResults receive the outcome of one call handle; the Callbacks below fire for any
        // matching Steam event, including ones the queue did not start.
        LeaderboardFindResult = Steamworks.CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        LeaderboardScoresDownloaded = Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
        LeaderboardScoreUploaded = Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
        m_UserStatsReceived = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserAchievementStored = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnUserAchievementStored);
        m_UserStatsStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
    }

    /// <summary>
    /// The name must already be in the cache; the callers check that first.
    /// </summary>
    void DownloadLeaderboardEntries(string leaderboard, Steamworks.ELeaderboardDataRequest datarequest, int nRangeStart, int nRangeEnd)
    {
        if (!SteamManager.Initialized)
            return;

        Steamworks.SteamAPICall_t _hSteamAPICall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(dictSteamLeaderboards[leaderboard], datarequest, nRangeStart, nRangeEnd);
        LeaderboardScoresDownloaded.Set(_hSteamAPICall);
    }

    /// <summary>
    /// KeepBest leaves the stored score unchanged when the new one is worse under the table's sort
    /// order; no detail data is attached.
    /// </summary>
    void UploadLeaderboardScore(string leaderboard, int newscore)
    {
        if (!SteamManager.Initialized)
            return;

        //Solo añadimos ascendente o decendente... en caso que tengamos repetidos el orden es descendiente??...no metemos numeros secundarios record*10000000 + hora*1000 + minutos pa que!...uml

        Steamworks.SteamAPICall_t _hSteamAPICall = Steamworks.SteamUserStats.UploadLeaderboardScore(
                        dictSteamLeaderboards[leaderboard],
                        Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,
                        newscore,
                        null,
                        0);

        LeaderboardScoreUploaded.Set(_hSteamAPICall);
    }

    /// <summary>
    /// The wait runs with the lock already held, so it spaces out calls to Steam.
    /// </summary>
    IEnumerator SiguienteOperacionConPausa() {
        yield return new WaitForSeconds(0.5f);

        SiguienteOperacion();
    }

    /// <summary>
    /// Runs while the lock from the top download is still held, so no queued operation can
    /// interleave before the around-user results arrive.
    /// </summary>
    IEnumerator ObtenerRecordsAlrededorMioConPausa(string tabla) {
        yield return new WaitForSeconds(0.5f);

        ObtenerRecordsAlrededorMio(tabla, -49, 49);
    }

    #endregion

    #region CALLBACKS STEAM

    /// <summary>
    /// The lock is cleared before any check, so IO failures and not-found results also let the
    /// queue move on; only found tables are cached and announced through OnTablaEncontrada.
    /// </summary>
    void OnLeaderboardFindResult(Steamworks.LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        // see if we encountered an error during the call

        ejecutandoOperacion = false;

        if (bIOFailure)
            return;

        if (pCallback.m_bLeaderboardFound != 0)
        {
            string nombreTabla = Steamworks.SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
            dictSteamLeaderboards[nombreTabla] = pCallback.m_hSteamLeaderboard;
            OnTablaEncontrada(this, nombreTabla);
        }
    }


    void OnLeaderboardScoresDownloaded(Steamworks.LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {

        Debug.Log("[" + 1105 + " - LeaderboardScoresDownloaded] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_hSteamLeaderboardEntries + " -- " + pCallback.m_cEntryCount);
        // The entries are listed in Steam's order, and the user's own entry is tracked by its
        // index in this download.
        string nombreTabla = Steamworks.SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);



        //Miremos si aparezco la primera vez en el listado de resultados

        List<Resultado> res = new List<Resultado>();

        Steamworks.CSteamID misteam = Steamworks.SteamUser.GetSteamID();

        bool apareciMiSteam = false;
        int posDondeMeHanMetidoEnListado = 0;
        int valorMiRecord = 0;

        int i;



        Steamworks.LeaderboardEntry_t entry;

        for (int j = 0; j < pCallback.m_cEntryCount; j++)
        {
            // Entries that cannot be read are skipped, so res can be shorter than m_cEntryCount.
            if (Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, j, out entry, null, 0))
            {
                if (entry.m_steamIDUser == misteam)
                {
                    Debug.Log("[" + 1107 + " - LeaderboardScoresDownloaded] - ESTE SOY YO!!: " + entry.m_steamIDUser + " INDICE: " + j + " posicion: " + entry.m_nGlobalRank + " score: " + entry.m_nScore);

                    //Marcamos que he aparecido, en que posicion me ha metido y el valor total de mi record, posiblemente estal mal ordenado
                    apareciMiSteam = true;
                    posDondeMeHanMetidoEnListado = j;
                    valorMiRecord = entry.m_nScore;
                }

                Resultado r = new Resultado();
                r.record = entry.m_nScore;
                string nombreusuario = Steamworks.SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);

                r.usuario = nombreusuario;
                r.posicion = entry.m_nGlobalRank;

                res.Add(r);



            }
        }

        i = 0;

   

        //Esto lo hago por si no he aparecido pos puede pasar que steam meta a un amigo con el mismo record mio en mi lugar y sin metermem pero la mayoria de veces como ordeno por mi puedo comprobar si aparezco despues

        if (apareciMiSteam)
        {
            // Moves the user's entry ahead of any others with the same score: with scores 100,
            // 120, 120, 130 and the user at index 2 with 120, i stops at 1 and the entry moves to
            // index 1.
            foreach (Resultado resu in res)
            {
                if (resu.record == valorMiRecord)
                {
                    break;
                }


                i++;

            }

            //Tengo que hacerlo así por si casualmente steam me ha metido en otro sitio
            if (i != posDondeMeHanMetidoEnListado)
            {
                Resultado temp = res[posDondeMeHanMetidoEnListado];

                res.RemoveAt(posDondeMeHanMetidoEnListado);

                res.Insert(i, temp);

                posDondeMeHanMetidoEnListado = i;
            }
        }









        if (ultimoTipoDatosPedido == TipoDatos.top)
        {

            // Top stage: if the user is within the first n entries, the trimmed top list is the
            // final answer without a separator, flagged false.
            if (apareciMiSteam && posDondeMeHanMetidoEnListado < nResultadosQueQuiero)  //estoy entre los primeros
            {
                if (res.Count > nResultadosQueQuiero) {
                    res.RemoveRange(nResultadosQueQuiero, (res.Count) - nResultadosQueQuiero);
                }

                OnResultadosObtenidos(this, res, false, nombreTabla);
                ejecutandoOperacion = false;
                resultadoActual = null;
            } else {
                // Otherwise, including when the user is not in the top 100, the top list is saved
                // and the around-user download starts after 0.5 s; the lock stays held because
                // resultadoActual is no longer null.
                resultadoActual = new List<Resultado>(res);
     
                StartCoroutine(ObtenerRecordsAlrededorMioConPausa(nombreTabla));
            }
        } else if (ultimoTipoDatosPedido == TipoDatos.alrededorMio)
        {

            //Esto significa que no entramos ni para abajo ni pa arriba

            if (valorMiRecord == 0)
            {
                //Hazme el cuento de la lechera, solo envía el top
                if (resultadoActual.Count > nResultadosQueQuiero)
                {
                    // Reached when the user's score is 0 or the user was not found: only the saved
                    // top n is sent.
                    resultadoActual.RemoveRange(nResultadosQueQuiero, (resultadoActual.Count) - nResultadosQueQuiero);                    
                }
                //Recortamos por si hemos metido mas graciosetes

                OnResultadosObtenidos(this, resultadoActual, false, nombreTabla);
                ejecutandoOperacion = false;
                resultadoActual = null;

                return;
            }
             resultadoActual = new List<Resultado>(resultadoActual);

            // For n = 11 this keeps 5 top entries, then adds the separator with posicion -1 and 5
            // entries centred on the user.
            int elQueTengoQueMeterAntes = ((nResultadosQueQuiero - 1) /2);

            if (resultadoActual.Count > elQueTengoQueMeterAntes)
            {
                resultadoActual.RemoveRange(elQueTengoQueMeterAntes, (resultadoActual.Count) - elQueTengoQueMeterAntes);
            }


            int elQueTengoQueMeterDespues = elQueTengoQueMeterAntes;

            Resultado rp = new Resultado();
            rp.posicion = -1;
            rp.usuario = "---";
            rp.record = 0;

            resultadoActual.Add(rp);

            // Offset that centres the window: n = 11 gives (5 - 1) / 2 = 2, so with the user at
            // index 49 entries 47 to 51 are added; indices past the end of res are skipped.
            int ntoperdemos2 = ((elQueTengoQueMeterDespues -1) / 2);

            for (int j = 0; j < elQueTengoQueMeterDespues; j++)
            {
                if (posDondeMeHanMetidoEnListado + (j - ntoperdemos2) < res.Count)
                    resultadoActual.Add(res[posDondeMeHanMetidoEnListado + (j - ntoperdemos2)]);
            }



            // true marks a list that holds the separator and a second, around-user block.
            OnResultadosObtenidos(this, resultadoActual, true, nombreTabla);
            ejecutandoOperacion = false;
            resultadoActual = null;
        }
        // Keeps the lock while a follow-up download is pending and releases it otherwise.
        if (resultadoActual == null)
            ejecutandoOperacion = false;
    }


    private void OnLeaderboardScoreUploaded(Steamworks.LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {
        // Releases the lock and reports the score and table name from the callback; m_bSuccess and
        // the ranks are only logged.
        ejecutandoOperacion = false;

        string nombreTabla = Steamworks.SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);

        Debug.Log("[" + 1106 + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious);
        OnRecordSubido(this, pCallback.m_nScore, nombreTabla);




    }

    void OnUserStatsReceived(Steamworks.UserStatsReceived_t pCallback)
    {

        //Desbloqueamos la escritura
        ejecutandoOperacion = false;
        Debug.Log("[" + 1101 + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);


        // Any UserStatsReceived event releases the lock, including one from the direct
        // RequestCurrentStats in ComprobarYDarLogroPlatino; only an OK result enables
        // GuardarLogros.
        if (pCallback.m_eResult == Steamworks.EResult.k_EResultOK)
        {
            datosCorrectosLogros = true;
        }
    }

    void OnUserStatsStored(Steamworks.UserStatsStored_t pCallback)
    {
        // Completes a GrabarUserStats operation by releasing the lock.
        ejecutandoOperacion = false;
        Debug.Log("[" + 1102 + " - UserStatsStored] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult);
    }

    void OnUserAchievementStored(Steamworks.UserAchievementStored_t pCallback)
    {
        // Logs only and leaves the lock alone, so StoreStats operations finish through
        // OnUserStatsStored.
        Debug.Log("[" + 1103 + " - UserAchievementStored] - " + pCallback.m_nGameID + " -- " + pCallback.m_bGroupAchievement + " -- " + pCallback.m_rgchAchievementName + " -- " + pCallback.m_nCurProgress + " -- " + pCallback.m_nMaxProgress);
    }

    #endregion

}
