/*
 * Fetches the game's online state from a web server and exposes it to the menu.
 * CorrutinaPedirInfoServidor posts player and platform details, then splits the reply into
 * tournament events, news, server status and version numbers. Each part is handled by its own
 * Dame* parser, and the results are kept in infoServidor. The result is cached as JSON on disk,
 * and up to three event images are downloaded. Other coroutines fetch a news image, check promo
 * codes and count players waiting online. Each reports back through its UnityEvent.
 * DimeEstadoDeMiVersion, DimeSiEstaPasandoRevision and DameEstadoOnline then compare the stored
 * versions with this build's number, 95001. IniciarPartidaEvento copies the three events into
 * Config.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
    
public class ControlInfoServidor: MonoBehaviour {
    /// <summary>
    /// Fires on every outcome of CorrutinaPedirInfoServidor: a cache reload, a failed request or a
    /// parsed reply. Listeners must check datosObtenidosOk and estatusOnlineServer to learn which
    /// one happened.
    /// </summary>
    [HideInInspector] public UnityEvent onInfoConseguida;
    public UnityEvent onInfoJugadoresOnlineConseguida;
    public UnityEvent onImagenCargada;
    public UnityEvent onPromocodeComprobado;

    /// <summary>
    /// These raw pieces of the last reply are set by CorrutinaPedirInfoServidor. They must be
    /// filled before the Dame* parsers run, because those parsers read them rather than take
    /// arguments.
    /// </summary>
    private string[] serverData;
    private string[] datosTorneoRaw;
    private string[] datosNoticiaRaw;
    private string datosStatusOnlineRaw;
    private string[] datosVersionRaw;

    public enum EstadoRevision {
        Pasandola, Pasada, Desconocido
    }
    public enum EstadoVersion {
        Actualizado, ActualizacionNoObligatoria, ActualizacionObligatoria
    }

    public bool datosObtenidosOk;
    public Texture[] imagenDeServer;
    public Texture imagenDeServerNoticia;
    public InfoServidor infoServidor;
    public string infoPromoCode;
    public string[] datosJugadoresOnline;
    /// <summary>
    /// Time.time of the last real network request, which the 30-minute cache check compares
    /// against.
    /// </summary>
    private float tiempoEntrePedidas;

    [System.Serializable]
    public struct EventoCarrera {
        public int segundosRestantesEvento;
        public string idEvento;
        public string nombreEvento;
        public string circuito;
        public string[] cochesPermitidos;
        public Powerup.TipoPowerup[] powerUpsPermitidos;
        public bool fusionesPermitidas;
        public int numeroVueltas;
        public int monedasRegalo;
    }

    [System.Serializable]
    public struct InfoServidor {
        public int idNoticia;
        public string noticia;
        public float tiempoQuePediLaInfo;
        public EventoCarrera[] eventosActuales;
        /// <summary>
        /// A freshly created struct holds 0, which is NoInitializado. The menu checks treat that
        /// value the same as Offline.
        /// </summary>
        public enum EstatusOnlineServer {
            NoInicializado =0 , Offline =1 , Online = 2
        }
        public EstatusOnlineServer estatusOnlineServer;
        public string infoStatusOnline;
        public int versionActual;
        public int versionActualObligatoria;
        public int versionQueHaPasadoRevision;
        public string noticiaInferior;
    }

    #region GUARDAR/CARGAR INFO
    /// <summary>
    /// Replaces infoServidor with the cached JSON. If the file is missing, or JsonUtility throws
    /// ArgumentException on bad content, infoServidor keeps its current values.
    /// </summary>
    void CargarInfoDeArchivo() {
        string fileName = Application.temporaryCachePath + "/TK_serverInfo.dat";        
        if (System.IO.File.Exists(fileName)) {
            try {
                string json = System.IO.File.ReadAllText(fileName);
                infoServidor = JsonUtility.FromJson<InfoServidor>(json);
            }
            catch (System.ArgumentException) {
            }
        } 
    }

    /// <summary>
    /// Writes infoServidor as JSON to the same temporary cache file that CargarInfoDeArchivo reads.
    /// </summary>
    void GuardarInfoEnArchivo() {        
        string fileName = Application.temporaryCachePath + "/TK_serverInfo.dat";       
        System.IO.File.WriteAllText(fileName, JsonUtility.ToJson(infoServidor));
    }
    #endregion
    #region OBTENER INFO
    /// <summary>
    /// Clearing the flag first means that a request started here always skips the cache branch and
    /// goes to the network.
    /// </summary>
    public void PedirInfoServidor() {  
        Config.infoServidorObtenida = false;
        StartCoroutine(CorrutinaPedirInfoServidor());
    }

    /// <summary>
    /// The cache branch runs only if the flag is already set and the last request was less than
    /// 1800 seconds ago. PedirInfoServidor clears that flag, so the branch is reached only when
    /// this coroutine is started directly.
    /// </summary>
    public IEnumerator CorrutinaPedirInfoServidor() {
        // Si alguna escena he pedido la info en menos de 30 minutos, tomamos lo que ya tenia.
        if (Config.infoServidorObtenida == true && Time.time - tiempoEntrePedidas < 1800) {//30 minutos
            CargarInfoDeArchivo();
            // Si en la primera ejecución no había información guardada no tendremos en info servidor las versiones -1
            if (infoServidor.versionActual != -1) {
                datosObtenidosOk = true;
            }
            else {
                datosObtenidosOk = false;
            }
            // The cache branch reports at once, in the same frame, without any network wait.
            onInfoConseguida.Invoke();
        }
        else {
            // The timer and the flag are set before the request. A failed request therefore also
            // counts as "fetched" for the next 30 minutes.
            tiempoEntrePedidas = Time.time;
            Config.infoServidorObtenida = true;
            // Reiniciamos contenidos
            infoServidor.idNoticia = -1;
            infoServidor.noticia = "";
            infoServidor.estatusOnlineServer = InfoServidor.EstatusOnlineServer.Online;
            infoServidor.versionActual = -1;
            infoServidor.versionActualObligatoria = -1;
            datosObtenidosOk = false;
            string url = "www.kartserver.example/TK_Resources/eventos_carreras5.php";
            WWWForm form = new WWWForm();

            #region Creando parámetros
            // The same build number appears as 95001 in DimeEstadoDeMiVersion and
            // DimeSiEstaPasandoRevision, so those must change together with these fields.
            form.AddField("version", 95);
            form.AddField("subversion", 1);
            form.AddField("idioma", LanguageManager.instance.idiomaActual);
            string infoExtra = "";
            // "new" is NEW while total play time is at most one minute. It is RUN on the first
            // request of a session after that, and MENU on later requests. Clearing
            // primeraEjecucion here is what turns RUN into MENU.
            if (PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0) > 1) {
                if (Progreso.PlayerProgreso.instance.primeraEjecucion) {

                    form.AddField("new", "RUN");
                    Progreso.PlayerProgreso.instance.primeraEjecucion = false;
                    infoExtra = "Min:" + PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0) + "\n OnLine:" + PersistentDataManager.GetInt("PartidasOnlineJugadas", 0) + "\n OffLine:" + PersistentDataManager.GetInt("PartidasOfflineJugadas", 0) + "\n Rápidas:" + PersistentDataManager.GetInt("PartidasRapidasJugadas", 0)+"\n Control: "+Config.configInput;
                }
                else {
                    form.AddField("new", "MENU");
                }
            }
            else {
                form.AddField("new", "NEW");
            }
            // infoExtra stays empty unless the RUN branch filled it with play statistics and the
            // control setting.
            form.AddField("infoExtra", infoExtra);
            string nombreJugador;
            // The nickname falls back to "vive" when there is no LogrosRecords instance, and to
            // "null" if reading the name throws.
            try {

                if (LogrosRecords.instance) {
                    nombreJugador = LogrosRecords.instance.DameMiNombre();
                }
                else {
                    nombreJugador = "vive";
                }
            }
            catch {
                nombreJugador = "null";
            }
            form.AddField("nickname", nombreJugador);

            // Later checks override earlier ones, so the monetisation checks beat the platform
            // ones. For example, a SteamVR build with Demo monetisation sends "DEMO", and ArcadeVR
            // beats every other case.
            string plataforma = Config.plataforma.ToString();
            if (Config.plataforma == GameManager.PlataformaJuego.Ios) {
                plataforma = "MOBILE";
            }
            if (Config.plataforma == GameManager.PlataformaJuego.Oculus) {
                plataforma = "OCULUS";
            }
            if (Config.plataforma == GameManager.PlataformaJuego.SteamVR) {
                plataforma = "STEAM";
            }
            if (Config.monetizacion == Config.Monetizacion.Viveport) {
                plataforma = "VIVE";
            }

            if (Config.monetizacion == Config.Monetizacion.Demo) {
                plataforma = "DEMO";
            }

            if (Config.monetizacion == Config.Monetizacion.ArcadeVR) {
                plataforma = "ARCADE";
            }
            form.AddField("plataforma", plataforma);
            #endregion
            UnityWebRequest www = UnityWebRequest.Post(url, form);


            var asyncOp = www.SendWebRequest();
            float tiempoEnRequest = 0;
            // The coroutine polls once per frame and gives up after about two seconds of summed
            // deltaTime. The same timeout pattern is used by the promo code and online-player
            // requests.
            while (asyncOp.progress < 1 && tiempoEnRequest < 2) {
                tiempoEnRequest += Time.deltaTime;
                yield return null;
            }

            // A request that is still unfinished at the timeout counts as a failure, just like a
            // network or HTTP error. The Offline state is saved to the cache and datosObtenidosOk
            // stays false.
            if (www.isNetworkError || www.isHttpError || asyncOp.progress < 1) {
                infoServidor.estatusOnlineServer = InfoServidor.EstatusOnlineServer.Offline;
                GuardarInfoEnArchivo();
                onInfoConseguida.Invoke();
            }
            else {
                infoServidor.tiempoQuePediLaInfo = Time.time;

                    // The reply must contain at least four '¬'-separated parts: events split by
                    // '*', news split by ',', a status string and versions split by ','. An
                    // optional fifth part holds the lower news line.
                    serverData = www.downloadHandler.text.Split('¬');
                    datosTorneoRaw = serverData[0].Split('*');
                    datosNoticiaRaw = serverData[1].Split(',');
                    datosStatusOnlineRaw = serverData[2];
                    datosVersionRaw = serverData[3].Split(',');

                    // DameEventoActual must run before the image loop below, which reads
                    // infoServidor.eventosActuales.
                    DameEventoActual();
                    DameNoticiaActual();
                    DameNoticiaInferior();
                    DameStatusOnline();
                    DameVersiones();

                    // For each of the three event slots whose id contains '~', the text after the
                    // first '~' names a PNG to download into the same index of imagenDeServer. A
                    // failed download only logs, and the slot keeps its old texture.
                    for (int i = 0; i < 3; i++) {
                        if (infoServidor.eventosActuales[i].idEvento != null && infoServidor.eventosActuales[i].idEvento.Contains("~")) {
                            // For example, an id of "E7~banner" fetches "banner.png" from the
                            // resources folder.
                            string nombreImagenURL = infoServidor.eventosActuales[i].idEvento.Split('~')[1].Replace("~", "");
                            url = "www.kartserver.example/TK_Resources/" + nombreImagenURL + ".png";
                            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url)) {
                                yield return uwr.SendWebRequest();

                                if (uwr.isNetworkError || uwr.isHttpError)
                                    Debug.Log(uwr.error);
                                else {
                                    imagenDeServer[i] = DownloadHandlerTexture.GetContent(uwr);
                                }
                            }
                        }
                    }

                    // Success is reported only after every image download has finished, so
                    // listeners can use the textures at once.
                    datosObtenidosOk = true;
                    GuardarInfoEnArchivo();
                    onInfoConseguida.Invoke();
            }
        }
    }
    #endregion
    #region IMAGEN NOTICIA

    Coroutine descargarImagen;
    /// <summary>
    /// Stops any download still running, so only the most recent request writes
    /// imagenDeServerNoticia and raises onImagenCargada.
    /// </summary>
    public void DescargarImagen(string nombre) {
        if (descargarImagen != null) {
            StopCoroutine(descargarImagen);
        }
        descargarImagen=StartCoroutine(CogerFotoServidor(nombre));
    }

    IEnumerator CogerFotoServidor(string nombre) {
        string url = "www.kartserver.example/TK_Resources/" + nombre;
               
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url)) {
            yield return uwr.SendWebRequest();

            // On failure the texture is set to null rather than kept, so listeners can tell there
            // is no image.
            if (uwr.isNetworkError || uwr.isHttpError){
                imagenDeServerNoticia = null;
            }                
            
            else {
                imagenDeServerNoticia = DownloadHandlerTexture.GetContent(uwr);
            }                
        }       
        // Fires on both success and failure.
        onImagenCargada.Invoke();
    }
    #endregion
    #region PROMOCODE
    public void PreguntarSiPromoCodeEsValido(string promoCode) {
        StartCoroutine(CorrutinaPreguntarSiPromoCodeEsValido(promoCode));
    }

    /// <summary>
    /// infoPromoCode becomes "Error" on failure or timeout, and otherwise the raw reply text. The
    /// demo request below writes the same field and raises the same event, so only one of them
    /// should be in flight at a time.
    /// </summary>
    IEnumerator CorrutinaPreguntarSiPromoCodeEsValido(string promoCode) {
        string url = "www.kartserver.example/promocode.php";
        WWWForm form = new WWWForm();

        #region Creando parámetros
        form.AddField("promocode", promoCode);
        #endregion
        UnityWebRequest www = UnityWebRequest.Post(url, form);


        var asyncOp = www.SendWebRequest();
        float tiempoEnRequest = 0;
        while (asyncOp.progress < 1 && tiempoEnRequest < 2) {
            tiempoEnRequest += Time.deltaTime;
            yield return null;
        }

        if (www.isNetworkError || www.isHttpError || asyncOp.progress < 1) {
            infoPromoCode = "Error";
        }
        else {
            
                infoPromoCode = www.downloadHandler.text;
            
        }
        onPromocodeComprobado.Invoke();
    }
    public void PreguntarPorPromoCodeDemo() {
        StartCoroutine(CorrutinaPreguntarPorPromoCodeDemo());
    }

    /// <summary>
    /// Sends the player's name and stores the server's reply as the promo code text, using the same
    /// two-second timeout and "Error" fallback.
    /// </summary>
    IEnumerator CorrutinaPreguntarPorPromoCodeDemo() {
        string url = "www.kartserver.example/TK_Resources/getCodeTK.php";
        WWWForm form = new WWWForm();

        #region Creando parámetros
        form.AddField("nickname", Progreso.PlayerProgreso.instance.GetNombreDelJugador());
        #endregion
        UnityWebRequest www = UnityWebRequest.Post(url, form);


        var asyncOp = www.SendWebRequest();
        float tiempoEnRequest = 0;
        while (asyncOp.progress < 1 && tiempoEnRequest < 2) {
            tiempoEnRequest += Time.deltaTime;
            yield return null;
        }

        if (www.isNetworkError || www.isHttpError || asyncOp.progress < 1) {
            infoPromoCode = "Error";
        }
        else {

            infoPromoCode = www.downloadHandler.text;

        }
        onPromocodeComprobado.Invoke();
    }
    #endregion
    #region JUGADORES ONLINE
    public void PedirNumeroJugadoresOnline() {
        StartCoroutine(CorrutinaPedirNumeroJugadoresOnline());
    }

    /// <summary>
    /// On error or timeout the coroutine ends silently without raising
    /// onInfoJugadoresOnlineConseguida, so listeners keep the previous datosJugadoresOnline.
    /// </summary>
    IEnumerator CorrutinaPedirNumeroJugadoresOnline() {
        string url = "www.kartserver.example/TK_Resources/tk_waiting.php";
        UnityWebRequest www = UnityWebRequest.Get(url);

        var asyncOp = www.SendWebRequest();
        float tiempoEnRequest = 0;
        while (asyncOp.progress < 1 && tiempoEnRequest < 2) {
            tiempoEnRequest += Time.deltaTime;
            yield return null;
        }

        if (www.isNetworkError || www.isHttpError || asyncOp.progress < 1) {
            yield break;
        }
        else {
            // The reply is kept as comma-separated strings. Converting them into counts is left to
            // the listener.
            datosJugadoresOnline = www.downloadHandler.text.Split(',');
            onInfoJugadoresOnlineConseguida.Invoke();
        }
    }
    #endregion
    /// <summary>
    /// A fire-and-forget GET: the request is not kept and its result is never read. The same
    /// applies to JugadorEntrandoEnCarreraRapida.
    /// </summary>
    public void JugadorEntrandoEnEventoDiario() {
        UnityWebRequest.Get("www.kartserver.example/TK_Resources/tk_playDay.php").SendWebRequest();
    }

    public void JugadorEntrandoEnCarreraRapida() {
        UnityWebRequest.Get("www.kartserver.example/TK_Resources/tk_playRapida.php").SendWebRequest();
    }
        
    /// <summary>
    /// Fills a fixed array of three events. A first element of "-1" means there are no real events.
    /// Otherwise the first element is the seconds remaining and each following element is one
    /// '|'-separated event. The fields are, in order: id, name, 1-based track number, cars,
    /// power-ups, fusions flag, laps and coins.
    /// </summary>
    void DameEventoActual() {
        EventoCarrera[] eventos = new EventoCarrera[3];
        // In the "-1" case only the id is filled, and it is set to "-1". Cars and power-ups are
        // left null, so IniciarPartidaEvento can't use these events.
        if (datosTorneoRaw[0] == "-1") {
            string[] datosTorneo = datosTorneoRaw[0].Split('|');
            for (int i = 0; i < datosTorneoRaw.Length; i++) {
                eventos[i].idEvento = datosTorneoRaw[0];
            }
        }
        else {
                             
            eventos[0].segundosRestantesEvento = int.Parse(datosTorneoRaw[0]);
            for (int i = 0; i < datosTorneoRaw.Length-1; i++) {

                string[] datosTorneo = datosTorneoRaw[i+1].Split('|');
                int indice = 0;
                eventos[i].idEvento = datosTorneo[indice];
                indice++;
                eventos[i].nombreEvento = datosTorneo[indice];
                indice++;
                // The track number is 1-based: "3" selects pistas[2], which is "03_Shanghai_MD".
                eventos[i].circuito = pistas[int.Parse(datosTorneo[indice])-1];
                indice++;
                eventos[i].cochesPermitidos = datosTorneo[indice].Split(',');
                indice++;
                // An empty power-up field gives an empty array rather than null. Each name must
                // match a Powerup.TipoPowerup member exactly, or Enum.Parse throws.
                if (datosTorneo[indice].Length > 0) {
                    string[] powerups = datosTorneo[indice].Split(',');
                    eventos[i].powerUpsPermitidos = new Powerup.TipoPowerup[powerups.Length];
                    for (int j = 0; j < powerups.Length; j++) {
                        eventos[i].powerUpsPermitidos[j] = (Powerup.TipoPowerup)System.Enum.Parse(typeof(Powerup.TipoPowerup), powerups[j]);
                    }
                }
                else {
                    eventos[i].powerUpsPermitidos = new Powerup.TipoPowerup[0];
                }
                indice++;
                // Only the exact text "SI" enables fusions. Any other value disables them.
                eventos[i].fusionesPermitidas = (datosTorneo[indice]=="SI" ?true:false);
                indice++;
                if (Debugs.forzarNumeroDeVueltas != -1) {
                    eventos[i].numeroVueltas = Debugs.forzarNumeroDeVueltas;
                }
                else {
                    eventos[i].numeroVueltas =int.Parse(datosTorneo[indice]);
                }
                indice++;
                // The coin field is cut at its first '*', and only the text before it is parsed.
                eventos[i].monedasRegalo = int.Parse(datosTorneo[indice].Split('*')[0]);   
            }            
        }        
        infoServidor.eventosActuales = eventos;
    }

    /// <summary>
    /// A news id that isn't a number becomes -1. The news text is read only for ids of 0 or more,
    /// so otherwise it keeps the empty string set before the request.
    /// </summary>
    void DameNoticiaActual() {
        try {
            infoServidor.idNoticia = int.Parse(datosNoticiaRaw[0]);
        }
        catch (System.Exception) {
            infoServidor.idNoticia = -1;
        }
        if (infoServidor.idNoticia >= 0) {
            infoServidor.noticia = datosNoticiaRaw[1];
        }        
    }    

    /// <summary>
    /// The fifth part of the reply is optional. Without it the lower news line is cleared, so it
    /// doesn't keep text from an earlier reply.
    /// </summary>
    void DameNoticiaInferior() {
        if (serverData.Length > 4) {
            infoServidor.noticiaInferior = serverData[4];
        }
        else {
            infoServidor.noticiaInferior = "";
        }
    }

    /// <summary>
    /// An optional "~" suffix carries a status message. For example, "OFF~text" stores "text" in
    /// infoStatusOnline and marks the server Offline. "-1" also means Offline, and any other value
    /// means Online.
    /// </summary>
    void DameStatusOnline() {
        if (datosStatusOnlineRaw.Contains("~")) {
            string[] infoStatusOnlineSplit = datosStatusOnlineRaw.Split('~');
            datosStatusOnlineRaw = infoStatusOnlineSplit[0];
            infoServidor.infoStatusOnline =infoStatusOnlineSplit[1];
        }
        if (datosStatusOnlineRaw == "-1") {
            infoServidor.estatusOnlineServer = InfoServidor.EstatusOnlineServer.Offline;
        }
        else {
            if (datosStatusOnlineRaw == "OFF") {
                infoServidor.estatusOnlineServer = InfoServidor.EstatusOnlineServer.Offline;
            }
            else {
                infoServidor.estatusOnlineServer = InfoServidor.EstatusOnlineServer.Online;
            }
        }
    }

    /// <summary>
    /// The mandatory version is read only when the current version is 0 or more. Otherwise it keeps
    /// the -1 set before the request. The third value, the revision version, is optional and
    /// defaults to -1.
    /// </summary>
    void DameVersiones() {
        infoServidor.versionActual = int.Parse(datosVersionRaw[0]);
        if (infoServidor.versionActual >= 0) {
            infoServidor.versionActualObligatoria = int.Parse(datosVersionRaw[1]);
        }
        if (datosVersionRaw.Length > 2) {
            infoServidor.versionQueHaPasadoRevision = int.Parse(datosVersionRaw[2]);
        }
        else {
            infoServidor.versionQueHaPasadoRevision = -1;
        }
    }

    /// <summary>
    /// For example, with a current version of 95002 and a mandatory version of 95000, this build
    /// (95001) is not below 95000 but is below 95002, so the result is ActualizacionNoObligatoria.
    /// When the server versions are unknown (-1), the result is Actualizado.
    /// </summary>
    public EstadoVersion DimeEstadoDeMiVersion() {
        float versionDeEstaAplicacion = 95001;

        if (versionDeEstaAplicacion < infoServidor.versionActualObligatoria) {
            return EstadoVersion.ActualizacionObligatoria;
        }
        else if (versionDeEstaAplicacion < infoServidor.versionActual) {
            return EstadoVersion.ActualizacionNoObligatoria;
        }
        else {
            return EstadoVersion.Actualizado;
        }
    }

    /// <summary>
    /// Also resets PlayerProgreso.EsVersionDeRevision and sets it to true only in the Pasandola
    /// case.
    /// </summary>
    public EstadoRevision DimeSiEstaPasandoRevision() {
        float versionDeEstaAplicacion = 95001;
        Progreso.PlayerProgreso.instance.EsVersionDeRevision = false;

        // No revision information means Desconocido. Otherwise a revision version of 95001 or
        // lower gives Pasandola, and a higher one, such as 95002, gives Pasada.
        if (infoServidor.estatusOnlineServer == InfoServidor.EstatusOnlineServer.Offline || infoServidor.estatusOnlineServer==InfoServidor.EstatusOnlineServer.NoInicializado || infoServidor.versionQueHaPasadoRevision == -1) {
            return EstadoRevision.Desconocido;
        }else if (versionDeEstaAplicacion >= infoServidor.versionQueHaPasadoRevision) {
            Progreso.PlayerProgreso.instance.EsVersionDeRevision = true;
            return EstadoRevision.Pasandola;
        }
        else {
            return EstadoRevision.Pasada;
        }
    }

    public ControladorMenu.EstadoOnline DameEstadoOnline() {
        if (infoServidor.estatusOnlineServer == InfoServidor.EstatusOnlineServer.NoInicializado || infoServidor.estatusOnlineServer == InfoServidor.EstatusOnlineServer.Offline) {
            return ControladorMenu.EstadoOnline.ServerOff;
        }
        else if(infoServidor.estatusOnlineServer == InfoServidor.EstatusOnlineServer.Online && DimeEstadoDeMiVersion() >= EstadoVersion.ActualizacionObligatoria) {
            return ControladorMenu.EstadoOnline.ActualizacionNecesaria;
        }
        return ControladorMenu.EstadoOnline.Activo;
    }

    /// <summary>
    /// Resets the tournament state and sets up an online event race for 8 players, with 7 AI
    /// opponents at difficulty 15. It then copies the three parsed events into Config. The events
    /// must come from the non "-1" branch of DameEventoActual, because their power-up and car
    /// arrays are read here.
    /// </summary>
    public void IniciarPartidaEvento() {
        PhotonNetwork.AplicarVersionPUN(2);
        Config.numeroActualDeCarrera = 1;
        Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        Progreso.PlayerProgreso.instance.participantesTorneo.Clear();

        Config.dificultadIA = 15;
        Config.cantidadDeIAs = 7;
        // All four entries of Config.numeroVueltas are set to -1. Online events take their laps
        // from numeroVueltasOnline instead.
        for (int i = 0; i < 4; i++) {
            Config.numeroVueltas[i] = -1;
        }
        Config.modoEventoOnline = true;
        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        Config.kJugadoresParaComenzarPartida = 8;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
        Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        Progreso.PlayerProgreso.instance.participantesTorneo.Clear();
        Progreso.PlayerProgreso.instance.participantesTorneoIA.Clear();
        Progreso.PlayerProgreso.instance.heAcabadoTorneo = false;
        for (int i = 0; i < 3; i++) {
            Config.powerupsEnCarrera[i] = new Powerup.TipoPowerup[infoServidor.eventosActuales[i].powerUpsPermitidos.Length];
            Config.powerupsEnCarrera[i] = infoServidor.eventosActuales[i].powerUpsPermitidos;
            Config.circuito[i] = infoServidor.eventosActuales[i].circuito;
            Config.numeroVueltasOnline[i] = infoServidor.eventosActuales[i].numeroVueltas;
            Config.carreraConFusiones[i] = infoServidor.eventosActuales[i].fusionesPermitidas;
            Config.cochesPermitidos[i] = infoServidor.eventosActuales[i].cochesPermitidos;

            // Picks one allowed car at random per event. Its name must parse as a Coches member,
            // or Enum.Parse throws.
            int cocheSeleccionado = Random.Range(0, Config.cochesPermitidos[i].Length);
            Config.cocheEvento[i] = (int)System.Enum.Parse(typeof(Coches), Config.cochesPermitidos[i][cocheSeleccionado]);
            Config.nombreEventoOnline[i] = infoServidor.eventosActuales[i].idEvento;
        }
    }
    
    /// <summary>
    /// The track scene names, indexed by the event's 1-based track number minus one.
    /// </summary>
    static string[] pistas= new string[]{ "01_Melbourne_MD", "02_Sepang_MD", "03_Shanghai_MD", "04_Sakhir_MD", "05_Catalunya_MD", "06_Monaco_OK", "07_Gillesvilleneuve_MD", "08_Spielberg_MD", "09_Silverstone_MD", "10_Hockenheim_MD", "11_Budapest_MD", "12_Spa_MD", "13_Monza_MD", "14_Singapore_NOCHE", "15_Suzuka_MD", "16_Sochi_MD", "17_Austin_MD", "18_Mexico_MD", "19_SaoPaulo_MD", "20_YasMarina_NOCHE", "21_Baku_MD", "22_CircuitoPruebas_TK"};
}
