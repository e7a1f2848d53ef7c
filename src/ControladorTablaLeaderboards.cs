/*
 * Drives a leaderboard panel that shows either online race results or a local tournament table in
 * prebuilt UI rows. AbrirTabla builds the row wrappers once, shows the loading view and starts a
 * coroutine that asks LogrosRecords for results around the player. Those results come back through
 * the ResultadosObtenidos event into OnResultadosObtenidos, which fills the rows. If they have not
 * arrived when the wait ends, the panel shows the connection error or closes. AbrirTablaTorneo
 * instead merges and ranks the tournament entries held in PlayerProgreso and fills eight rows
 * directly, with no waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Progreso;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ControladorTablaLeaderboards : MonoBehaviour
{
    public GameObject loading;
    public GameObject tablas;
    public GameObject fondoTablaNo9;
    public GameObject errorConexion;
    public GameObject imagenTabla9;
    public GameObject imagenTablaTorneo;
    public UnityEvent accionBotonCerrar;

    public Transform seleccion;
    public TextMeshProUGUI textoNombreCircuito;
    /// <summary>
    /// Created lazily by AbrirTabla or AbrirTablaTorneo. OnResultadosObtenidos and
    /// CargarTablaTorneo rely on it existing before they run.
    /// </summary>
    TablaLeaderboard leaderboardMenu;

    /// <summary>
    /// Number of rows in each results table, and also the count passed to
    /// ObtenerResultadosAlrededorMioConTop.
    /// </summary>
    const int numRanksPuntosPantalla = 9;

    public GameObject fondoComun;


    /// <summary>
    /// Wraps one row Transform and caches its child widgets, so that refreshing a row only assigns
    /// text and sprites.
    /// </summary>
    public class JugadorEnTabla
    {
        UnityEngine.UI.Text txt_Posicion;
        UnityEngine.UI.Text txt_NombreJugador;
        UnityEngine.UI.Text txt_Tiempo;
        UnityEngine.UI.Image img_Escuderia;
        UnityEngine.UI.Image img_Bandera;
        TextMeshProUGUI txt_Rango;
        public Transform transform;

        /// <summary>
        /// Leaves every widget reference null. TablaLeaderboard uses it for the slot in
        /// jugadoresNo9primeros that has no bound child row.
        /// </summary>
        public JugadorEnTabla()
        {

        }

        /// <summary>
        /// Looks up children by name. Pos, Nombre, Tiempo and rango must exist, or GetComponent is
        /// called on a null Find result. Escuderia and Bandera are optional and stay null when
        /// absent.
        /// </summary>
        public JugadorEnTabla(Transform transform)
        {
            this.transform = transform;
            txt_Posicion = transform.Find("Pos").GetComponent<UnityEngine.UI.Text>();
            txt_NombreJugador = transform.Find("Nombre").GetComponent<UnityEngine.UI.Text>();
            txt_Tiempo = transform.Find("Tiempo").GetComponent<UnityEngine.UI.Text>();
            if (transform.Find("Escuderia"))
            {
                img_Escuderia = transform.Find("Escuderia").GetComponent<UnityEngine.UI.Image>();
            }
            if (transform.Find("Bandera"))
            {
                img_Bandera = transform.Find("Bandera").GetComponent<UnityEngine.UI.Image>();
            }
            txt_Rango = transform.Find("rango").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// Unpacks a single packed integer from info.record into three display values, then makes
        /// the row and its images visible.
        /// </summary>
        public void SetInfoJugador(LogrosRecords.Resultado info, ref Sprite[] logosEquipos)
        {
            txt_Posicion.text = info.posicion.ToString();
            txt_NombreJugador.text = info.usuario.ToString();
            int record = info.record;
            // Example: record 834562047 gives 834562047 % 1000 = 47, used as the flag code. 834562
            // % 10 = 2 selects logo 2. 834562 / 10 = 83456 ms, shown as 01:23:456.
            int tiempoEnMilesimas = record % 1000;
            int idCoche = (record / 1000);
            int isEvent = idCoche % 10;
            TimeSpan time = TimeSpan.FromMilliseconds(idCoche / 10);
            string tiempo = String.Format("{0:D2}:{1:D2}:{2:D3}", time.Minutes, time.Seconds, time.Milliseconds);
            txt_Tiempo.text = tiempo;

            // The last three digits go through IntANombreDeBandera to get a sprite name under
            // Resources/Flags320.
            img_Bandera.sprite = Resources.Load<Sprite>("Flags320/" + LogrosRecords.instance.IntANombreDeBandera(tiempoEnMilesimas));
            img_Escuderia.sprite = logosEquipos[isEvent];

            img_Bandera.gameObject.SetActive(true);
            img_Escuderia.gameObject.SetActive(true);
            transform.gameObject.SetActive(true);
        }
        /// <summary>
        /// Fills a tournament row. A position or point value of -1 leaves that text blank. A coche
        /// of -1 shows a rank badge and number in place of a team logo.
        /// </summary>
        public void SetInfoJugadorTorneo(int posicion, string nombre, int puntos, int rango, string bandera, int coche, ref Sprite[] logosEquipos, ControladorMenu m_ControladorMenu)
        {
            txt_Rango.gameObject.SetActive(false);
            txt_Posicion.text = posicion != -1 ? posicion.ToString() : "";
            txt_NombreJugador.text = nombre;
            txt_Tiempo.text = puntos != -1 ? puntos.ToString() : "";

            img_Bandera.sprite = Resources.Load<Sprite>("Flags320/" + bandera);
            // Badge thresholds: rango 200 or more uses imagenesRangos[2], 100 to 199 uses [1], and
            // anything lower uses [0].
            if (coche == -1)
            {
                if (rango >= 200)
                {
                    img_Escuderia.sprite = m_ControladorMenu.imagenesRangos[2];

                }
                else
                {
                    if (rango >= 100)
                    {
                        img_Escuderia.sprite = m_ControladorMenu.imagenesRangos[1];

                    }
                    else
                    {
                        img_Escuderia.sprite = m_ControladorMenu.imagenesRangos[0];

                    }
                }

                // Enlarges the badge image. Nothing in this class resets the scale, so the row
                // keeps it on later calls.
                img_Escuderia.transform.localScale = new Vector3(1.4f, 1.4f, 1f);

                string d_Ret = "";
                // For three-digit ranks, subtracts the hundreds digit times 100 and keeps the
                // remainder. For example, 215 becomes 15 and 107 becomes 7. Values under 10 are
                // then zero-padded, so 7 shows as "07".
                if (rango.ToString().Length > 2)
                {
                    int sobra;
                    int.TryParse(rango.ToString().Substring(0, 1), out sobra);
                    rango -= sobra * 100;
                }

                if (rango < 10)
                {
                    d_Ret += "0";
                }
                d_Ret += rango.ToString();
                txt_Rango.text = d_Ret;
                txt_Rango.gameObject.SetActive(true);
                // The negative X scale mirrors the rank text horizontally.
                txt_Rango.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                try
                {
                    img_Escuderia.sprite = logosEquipos[coche];
                }
                catch
                {
                    // An out-of-range coche falls back to a random logo. The int overload of
                    // Random.Range excludes its upper bound, so the last logo is never picked
                    // here.
                    img_Escuderia.sprite = logosEquipos[UnityEngine.Random.Range(0, logosEquipos.Length - 1)];
                }

            }
            img_Bandera.gameObject.SetActive(true);
            img_Escuderia.gameObject.SetActive(true);

            transform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Holds the row wrappers for the three layouts: top nine, results around the player, and the
    /// eight-slot tournament table.
    /// </summary>
    public class TablaLeaderboard
    {

        public JugadorEnTabla[] jugadores9primeros;
        public JugadorEnTabla[] jugadoresTorneo;
        public JugadorEnTabla[] jugadoresNo9primeros;


        /// <summary>
        /// Rebuilds all three row arrays from the hierarchy under padre/PanelLeaderboards. It does
        /// the same work as the constructor.
        /// </summary>
        public void BuscarReferencias(Transform padre)
        {
            jugadores9primeros = new JugadorEnTabla[numRanksPuntosPantalla];
            jugadoresNo9primeros = new JugadorEnTabla[numRanksPuntosPantalla];
            jugadoresTorneo = new JugadorEnTabla[8];
            for (int i = 0; i < numRanksPuntosPantalla; i++)
            {
                jugadores9primeros[i] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/Tabla9Primeros").GetChild(i));
            }
            for (int i = 0; i < 8; i++)
            {
                jugadoresTorneo[i] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/TablaTorrneo").GetChild(i));
            }
            // Binds children 1 to 9 of TablaNo9Primeros to slots 0 to 8, except child 5 (9 / 2 +
            // 1). Slot 4 gets an empty wrapper, and child 0 is never bound.
            for (int i = 1; i < (numRanksPuntosPantalla + 1); i++)
            {
                if (i != (numRanksPuntosPantalla / 2 + 1))
                {
                    jugadoresNo9primeros[i - 1] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/TablaNo9Primeros").GetChild(i));
                }
                else
                {
                    jugadoresNo9primeros[i - 1] = new JugadorEnTabla();
                }
            }
        }
        /// <summary>
        /// Expects Tabla9Primeros to have at least nine children and TablaTorrneo at least eight,
        /// or GetChild throws.
        /// </summary>
        public TablaLeaderboard(Transform padre)
        {
            jugadores9primeros = new JugadorEnTabla[numRanksPuntosPantalla];
            jugadoresNo9primeros = new JugadorEnTabla[numRanksPuntosPantalla];
            jugadoresTorneo = new JugadorEnTabla[8];
            for (int i = 0; i < numRanksPuntosPantalla; i++)
            {
                jugadores9primeros[i] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/Tabla9Primeros").GetChild(i));
            }
            for (int i = 0; i < 8; i++)
            {
                jugadoresTorneo[i] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/TablaTorrneo").GetChild(i));
            }
            for (int i = 1; i < (numRanksPuntosPantalla+1); i++)
            {
                if (i != (numRanksPuntosPantalla / 2 + 1))
                {
                    jugadoresNo9primeros[i - 1] = new JugadorEnTabla(padre.transform.Find("PanelLeaderboards/TablaNo9Primeros").GetChild(i));
                }
                else
                {
                    jugadoresNo9primeros[i - 1] = new JugadorEnTabla();
                }
            }
        }
    }

    [SerializeField] Sprite[] logosEquipos;

    /// <summary>
    /// Copied from Config.nuevoRecordConseguido when the table opens. PonerTablaConectionError uses
    /// it to close the panel once on error, then clears it.
    /// </summary>
    bool pedidoDesdeFinDeCarrera = false;

    /// <summary>
    /// Handle to the pending timeout coroutine. It is stopped before a new request starts and again
    /// on disable, so only one wait is ever running.
    /// </summary>
    private Coroutine pedirLeaderboardPS4 = null;

    bool b_OnResultadosObtenidos = false;
    /// <summary>
    /// Set by Start after the first subscription. It lets OnEnable resubscribe on later enables
    /// without adding a second handler on the first enable, because OnEnable runs before Start.
    /// </summary>
    bool OnResultadosObtenidosCreado = false;

    /// <summary>
    /// Reset when a request starts and set by OnResultadosObtenidos. The timeout coroutine reads it
    /// to decide whether the request failed.
    /// </summary>
    bool tablaCargada = false;

    #region PUBLIC FUNCTIONS

    /// <summary>
    /// Opens the race leaderboard. It shows the loading view, starts the asynchronous request and
    /// switches the header image to the top-nine style.
    /// </summary>
    public void AbrirTabla(string circuito, string nombrePais, bool esEvento = false, bool despuesDeCarrera = false)
    {
        if (leaderboardMenu == null)
        {
            leaderboardMenu = new TablaLeaderboard(this.transform);
        }
        textoNombreCircuito.text = LanguageManager.instance.DameTexto("#Ranking", textoNombreCircuito, false, false);

        PonerTablaCargando();

        pedidoDesdeFinDeCarrera = Config.nuevoRecordConseguido;

        CargarTabla(circuito, esEvento, despuesDeCarrera);

        imagenTabla9.SetActive(true);
        imagenTablaTorneo.SetActive(false);
    }

    /// <summary>
    /// Opens the tournament table synchronously, so no loading view is shown.
    /// </summary>
    public void AbrirTablaTorneo()
    {
        if (leaderboardMenu == null)
        {
            leaderboardMenu = new TablaLeaderboard(this.transform);
        }
        textoNombreCircuito.text = LanguageManager.instance.DameTexto("#Ranking", textoNombreCircuito, false, false);

        CargarTablaTorneo();

        gameObject.SetActive(true);
        imagenTabla9.SetActive(false);
        imagenTablaTorneo.SetActive(true);
    }

    /// <summary>
    /// Routes both the top bar close action and accionBotonCerrar to AccionCerrarLeaderboardTorneo.
    /// It replaces any earlier listeners before hiding the top bar and opening the table.
    /// </summary>
    public void AccionAbrirLeaderboardTorneo()
    {
        ControladorMenu m_ControladorMenu = this.transform.root.GetComponent<ControladorMenu>();
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarLeaderboardTorneo);
        accionBotonCerrar.RemoveAllListeners();
        accionBotonCerrar.AddListener(AccionCerrarLeaderboardTorneo);
        m_ControladorMenu.barraSuperior.gameObject.SetActive(false);
        gameObject.SetActive(true);
        AbrirTablaTorneo();
    }

    /// <summary>
    /// Reverses AccionAbrirLeaderboardTorneo. It unblocks the menu buttons, restores the top bar,
    /// hides the panel and sets the menu paso to 1.
    /// </summary>
    public void AccionCerrarLeaderboardTorneo()
    {
        ControladorMenu m_ControladorMenu = this.transform.root.GetComponent<ControladorMenu>();
        m_ControladorMenu.bloquearBotones = false;
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
        gameObject.SetActive(false);
        m_ControladorMenu.paso = 1;
    }

    /// <summary>
    /// Merges the player entries into participantesTorneoIA in place and ranks them by puntuacion,
    /// highest first. It then fills all eight tournament rows.
    /// </summary>
    private void CargarTablaTorneo()
    {
        // Drops any entries that participantesTorneo also contains. Because the merged list is
        // stored back in participantesTorneoIA, this removes the player entries appended by an
        // earlier call.
        PlayerProgreso.instance.participantesTorneoIA.RemoveAll(p => PlayerProgreso.instance.participantesTorneo.Contains(p));
        if (PlayerProgreso.instance.participantesTorneo.Count + PlayerProgreso.instance.participantesTorneoIA.Count > 8)
        {
            // The comparator arguments are swapped, so the sort is descending. Trimming from the
            // end therefore removes the lowest-scoring entries. Example: 3 players plus 7 others
            // is 10, so the 2 lowest others are removed.
            PlayerProgreso.instance.participantesTorneoIA.Sort((p2,p1) => p1.puntuacion.CompareTo(p2.puntuacion));
            while (PlayerProgreso.instance.participantesTorneo.Count + PlayerProgreso.instance.participantesTorneoIA.Count > 8)
            {
                PlayerProgreso.instance.participantesTorneoIA.RemoveAt(PlayerProgreso.instance.participantesTorneoIA.Count - 1);
            }
        }

        // Player entries are never trimmed. Only non-player entries make room for them.
        foreach (var item in PlayerProgreso.instance.participantesTorneo)
        {
            PlayerProgreso.instance.participantesTorneoIA.Add(item);
        }

        PlayerProgreso.instance.participantesTorneoIA.Sort((p2, p1) => p1.puntuacion.CompareTo(p2.puntuacion));
        tablas.SetActive(true);
        seleccion.gameObject.SetActive(false);
        ControladorMenu m_ControladorMenu = this.transform.root.GetComponent<ControladorMenu>();
        fondoTablaNo9.SetActive(false);
        leaderboardMenu.jugadores9primeros[0].transform.parent.gameObject.SetActive(false);
        leaderboardMenu.jugadoresNo9primeros[0].transform.parent.gameObject.SetActive(false);
        leaderboardMenu.jugadoresTorneo[0].transform.parent.gameObject.SetActive(true);

        for (int i = 0; i < 8; i++)
        {
            if (PlayerProgreso.instance.participantesTorneoIA.Count > i)
            {
                PlayerProgreso.ParticipantesTorneo participante = PlayerProgreso.instance.participantesTorneoIA[i];
                leaderboardMenu.jugadoresTorneo[i].SetInfoJugadorTorneo(i + 1, participante.nombre, participante.puntuacion, participante.rango, participante.bandera, participante.escuderia, ref logosEquipos, m_ControladorMenu);
                // Places the selection marker on the row whose name matches the local player. It
                // copies the row's world position, then fixes the local X at -4.
                if (participante.nombre == PlayerProgreso.instance.GetNombreDelJugador())
                {
                    seleccion.gameObject.SetActive(true);
                    seleccion.position = leaderboardMenu.jugadoresTorneo[i].transform.position;
                    Vector3 pos = seleccion.localPosition;
                    pos.x = -4;
                    seleccion.localPosition = pos;
                }
            }
            else
            {
                // Rows beyond the merged list get a random name from nombresPilotosIAEnTorneo,
                // zero points and logo index 1.
                leaderboardMenu.jugadoresTorneo[i].SetInfoJugadorTorneo(i, PlayerProgreso.instance.nombresPilotosIAEnTorneo[UnityEngine.Random.Range(0, PlayerProgreso.instance.nombresPilotosIAEnTorneo.Length)], 0, 0, "", 1, ref logosEquipos, m_ControladorMenu);
            }
        }
    }

    public void PonerTablaCargando()
    {
        tablas.SetActive(false);
        errorConexion.SetActive(false);
        loading.SetActive(true);
    }

    /// <summary>
    /// Shows the error view. It re-subscribes OnResultadosObtenidos with -= before +=, so the
    /// handler is attached exactly once and a late reply can still fill the table.
    /// </summary>
    public void PonerTablaConectionError()
    {
        tablas.SetActive(false);
        errorConexion.SetActive(true);
        loading.SetActive(false);
        if (pedidoDesdeFinDeCarrera)
        {
            pedidoDesdeFinDeCarrera = false;
            accionBotonCerrar.Invoke();
        }
        if (LogrosRecords.instance)
        {
            LogrosRecords.instance.ResultadosObtenidos -= OnResultadosObtenidos;
            LogrosRecords.instance.ResultadosObtenidos += OnResultadosObtenidos;
        }

    }

    /// <summary>
    /// When LogrosRecords is absent, fails at once: after a race it closes the panel, otherwise it
    /// shows the error view.
    /// </summary>
    public void CargarTabla(string nombreCircuito, bool esEvento, bool despuesDeCarrera)
    {
        tablaCargada = false;

        if (LogrosRecords.instance)
        {
            // Stops an earlier wait so that its timeout cannot report a failure for the new
            // request.
            if (pedirLeaderboardPS4 != null)
            {
                StopCoroutine(pedirLeaderboardPS4);
            }
            pedirLeaderboardPS4 = StartCoroutine(EsperaParaVerSiHayServicios(nombreCircuito, esEvento, despuesDeCarrera));

        }
        else
        {
            if (despuesDeCarrera)
            {
                BotonCerrar();
            }
            else
            {
                PonerTablaConectionError();
            }
        }
    }

    /// <summary>
    /// Waits two frames, sends the request, then waits for WaitsForCorutines.dameEspera(5). If no
    /// results were handled by then, it closes the panel or shows the error, depending on
    /// despuesDeCarrera.
    /// </summary>
    IEnumerator EsperaParaVerSiHayServicios(string nombreCircuito, bool esEvento, bool despuesDeCarrera)
    {
        yield return null;
        yield return null;
        LogrosRecords.instance.ObtenerResultadosAlrededorMioConTop(nombreCircuito, numRanksPuntosPantalla, esEvento);
        yield return WaitsForCorutines.dameEspera(5);
        if (!tablaCargada)
        {
            if (despuesDeCarrera)
            {
                BotonCerrar();
            }
            else
            {
                PonerTablaConectionError();
            }
        }
    }

    #endregion


    #region EVENTS 

    /// <summary>
    /// Cancels the pending wait and detaches only the results handler, leaving RecordSubido
    /// attached. It also unblocks the menu buttons and shows the top bar again.
    /// </summary>
    private void OnDisable()
    {
        if (pedirLeaderboardPS4 != null)
        {
            StopCoroutine(pedirLeaderboardPS4);
        }
        tablaCargada = false;

        if (LogrosRecords.instance)
        {
            LogrosRecords.instance.ResultadosObtenidos -= OnResultadosObtenidos;
            b_OnResultadosObtenidos = false;
        }

        ControladorMenu m_ControladorMenu = this.transform.root.GetComponent<ControladorMenu>();
        m_ControladorMenu.bloquearBotones = false;
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
    }

    /// <summary>
    /// The results handler is reattached only once Start has made the first subscription.
    /// </summary>
    private void OnEnable()
    {
        fondoComun.SetActive(true);

        if (LogrosRecords.instance && OnResultadosObtenidosCreado)
        {
            LogrosRecords.instance.ResultadosObtenidos += OnResultadosObtenidos;
            b_OnResultadosObtenidos = true;
        }
    }
    #endregion
    /// <summary>
    /// Waits until the end of the first frame before subscribing both handlers to LogrosRecords.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        if (LogrosRecords.instance)
        {
            LogrosRecords.instance.ResultadosObtenidos += OnResultadosObtenidos;
            LogrosRecords.instance.RecordSubido += OnRecordSubido;
            OnResultadosObtenidosCreado = true;
        }
    }

    /// <summary>
    /// After an upload, requests the results around the player for that table, always passing true
    /// for the event flag.
    /// </summary>
    private void OnRecordSubido(object sender, int miScoreRecibido, string tabla)
    {
        LogrosRecords.instance.ObtenerResultadosAlrededorMioConTop(tabla, numRanksPuntosPantalla, true);
    }

    /// <summary>
    /// Returns false as soon as any usuario appears twice. An empty list counts as valid.
    /// </summary>
    private bool ValidarListaResultados(List<LogrosRecords.Resultado> resultados)
    {
        bool listaValida = true;
        List<string> nombres = new List<string>();
        foreach (var res in resultados)
        {
            if (nombres.Contains(res.usuario))
            {
                listaValida = false;
                break;
            }
            else
            {
                nombres.Add(res.usuario);
            }
        }
        return listaValida;
    }

    /// <summary>
    /// Fills the race rows from a reply. dosListas picks the around-the-player layout, otherwise
    /// the top-nine layout is used.
    /// </summary>
    void OnResultadosObtenidos(object sender, List<LogrosRecords.Resultado> resultados, bool dosListas, string tabla)
    {
        string miNombre = LogrosRecords.instance.DameMiNombre();

        bool listaValida = ValidarListaResultados(resultados);
        if (Debugs.logs)
        {
            Debug.Log("OnResultadosObtenidos en tabla: " + tabla + " RESULTADOS: " + resultados.Count + " Mi Nombre: " + miNombre + " Lista válida:" + listaValida);
        }

        if (Debugs.logs)
        {
            Debug.Log("Mostrando resultados");
        }

        // Set even when the list fails validation. That stops the timeout from reporting an error,
        // but the loading and error views stay as they were and no rows are filled.
        tablaCargada = true;
        seleccion.gameObject.SetActive(false);

        if (listaValida)
        {
            bool miResultadoPintado = false;
            loading.SetActive(false);
            errorConexion.SetActive(false);
            tablas.SetActive(true);
            leaderboardMenu.jugadoresTorneo[0].transform.parent.gameObject.SetActive(false);
            if (dosListas)
            {
                fondoTablaNo9.SetActive(true);
                leaderboardMenu.jugadores9primeros[0].transform.parent.gameObject.SetActive(false);
                leaderboardMenu.jugadoresNo9primeros[0].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                fondoTablaNo9.SetActive(false);
                leaderboardMenu.jugadores9primeros[0].transform.parent.gameObject.SetActive(true);
                leaderboardMenu.jugadoresNo9primeros[0].transform.parent.gameObject.SetActive(false);
            }

            for (int i = 0; i < numRanksPuntosPantalla; i++)
            {
                if (dosListas)
                {
                    if (resultados.Count > i)
                    {
                        // Entries with a negative posicion are skipped, so their row keeps
                        // whatever it showed before.
                        if (resultados[i].posicion >= 0)
                        {
                            if (Debugs.logs)
                            {
                                Debug.Log("Jugador: " + resultados[i].usuario + "  Pos: " + resultados[i].posicion + " Record: " + resultados[i].record);
                            }

                            leaderboardMenu.jugadoresNo9primeros[i].SetInfoJugador(resultados[i], ref logosEquipos);

                            if (resultados[i].usuario == miNombre)
                            {
                                seleccion.position = leaderboardMenu.jugadoresNo9primeros[i].transform.position;
                                miResultadoPintado = true;
                            }
                        }
                    }
                    else
                    {
                        // Rows past the end of the reply are hidden. Example: with 6 results, rows
                        // 6 to 8 are turned off.
                        leaderboardMenu.jugadoresNo9primeros[i].transform.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (resultados.Count > i)
                    {
                        if (resultados[i].posicion >= 0)
                        {
                            if (Debugs.logs)
                            {
                                Debug.Log("Jugador: " + resultados[i].usuario + "  Pos: " + resultados[i].posicion + " Record: " + resultados[i].record);
                            }

                            leaderboardMenu.jugadores9primeros[i].SetInfoJugador(resultados[i], ref logosEquipos);

                            if (resultados[i].usuario == miNombre)
                            {
                                seleccion.position = leaderboardMenu.jugadores9primeros[i].transform.position;
                                miResultadoPintado = true;
                            }
                        }
                    }
                    else
                    {
                        leaderboardMenu.jugadores9primeros[i].transform.gameObject.SetActive(false);
                    }
                }
            }
            // The marker is shown only if the player's own name matched a filled row. Otherwise it
            // stays hidden from the reset above.
            if (resultados.Count > 0 & miResultadoPintado)
            {
                seleccion.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs the configured close action. It is also used as the silent failure path after a race.
    /// </summary>
    public void BotonCerrar()
    {
        accionBotonCerrar.Invoke();
    }
}
