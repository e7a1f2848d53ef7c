using System.Collections;
using System.Collections.Generic;
using Progreso;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class ManagerTutorial : MonoBehaviour
{
    // Enumerador: PasosTutorial
    // Función: Enumerador para llevar el control de los diferentes pasos del tutorial
    private enum PasosTutorial
    { 
        bienvenido = 1,
        evento,
        cochePrestado,
        controles,
        video,
        camaras,
        tuTurno,
        COUNTPRETUTORIAL,
        felicitaciones = 11, 
        cochePropio,
        mejoras,
        suerte,
        COUNTPOSTUTORIAL,
    }

    // Transform: bocadillo
    // Función: Asignación del gameobject que contiene al bocadillo
    public Transform bocadillo;

    // SpriteRenderer: renderBocadillo
    // Función: Asignación de la imagen del bocadillo para poder editar sus propiedades
    public SpriteRenderer renderBocadillo;

    // TextMeshProUGUI: textoBocadillo
    // Función: Asignación del texto del bocadillo
    public TextMeshProUGUI textoBocadillo;

    // GameObject[]: pantallas
    // Función: Asignación del array de gameobjects que pertenecen a los modelos 3d y elementos ingame que sonsale en cada paso del tutorial
    public GameObject[] pantallas;

    // Sprite: volanteSp
    // Función: Asignación del sprite que le corresponde a cada mando en el paso del tuto donde se cuenta su funcionamiento
    public Sprite volanteSp, moveSp, dualshockAutomaticoSp, dualshockManualSp;

    // TextMeshProUGUI: textoAvanzar
    // Función: Asignación del texto de avanzar
    public TextMeshProUGUI textoAvanzar; 

    // VideoClip: video
    // Función: Asignación del clip de video que le corresponda en cada plataforma en el paso del tuto donde se hace el video
    public VideoClip video, videoOculus;

    // EscrituraChicaBocadillo: chicaEscritura
    // Función: Asignación del script en la chica que se encarga de escribir en el bocadillo, poniendo el sonido de escritura y ajustando la velocidad de la escritura del texto
    public EscrituraChicaBocadillo chicaEscritura;

    // VideoPlayer: videoPlayer
    // Función: Asignación del editor de video que será el sistema que usaremos para reproducir los videos del tuto
    public VideoPlayer videoPlayer;

    // PasosTutorial: paso
    // Función: Variable en la que guardaremos el paso actual del tuto
    PasosTutorial paso;

    // JugadorEscogerCoche: escogerCoche
    // Función: Referencia al componente JugadorEscogerCoche que se encarga de gestionar la escogida del coche en el menú de escogida de coche
    public JugadorEscogerCoche escogerCoche;

    // TMP_FontAsset: riffic
    // Función: Referencia a la fuente de texto
    public TMP_FontAsset riffic;

    // SkinnedMeshRenderer: mono, manoD, manoI
    // Función: Referencias a los mesh del mono y las manos que tenemos en tutorial para darle los materiales del coche escogido
    public SkinnedMeshRenderer mono, manoD, manoI;

    // GameObject: botonA, botonX, botonEnter, botonTrigger, botonTouch, botonTrianguloCambioCamara, botonYCambioCamara, botonXOculusCambioCamara, botonAIndexCambioCamara, botonVCambioCamara, botonTouchCambioCamara
    // Función: Referencias a los GameObject de los diferentes botones que estarán situados en la interfaz dependiendo de cual es el paso correspondiente de cada botón
    public GameObject botonA, botonX, botonEnter, botonTrigger, botonTouch, botonTrianguloCambioCamara, botonYCambioCamara, botonXOculusCambioCamara, botonAIndexCambioCamara, botonVCambioCamara, botonTouchCambioCamara;

    // Touch: dedo
    // Función: Variable que guarda un toque cada vez que el usuario toca la pantalla
    Touch dedo;

    // bool: puedeAvanzar
    // Función: Variable que controla si el player puede avanzar a un paso posterior del tutorial
    bool puedeAvanzar = true;

    // bool: poderPasar
    // Función: Variable que controla si el player puede pasar al siguiente paso del tutorial
    bool poderPasar;

    // float: cPoderPasar
    // Función: Atajo para contar el tiempo hasta que el player pueda pasar al siguiente paso del tutorial
    float cPoderPasar = 0f;

    // Coroutine: siguientePorTiempo, coroutineHablando, coroutineQuitandoHabla, enseñarBotonXConRetrasoCor
    // Función: Referencias a las correutines para poder controlar cuando las ejecutamos por otra parte del código
    Coroutine siguientePorTiempo, coroutineHablando, coroutineQuitandoHabla, enseñarBotonXConRetrasoCor;

    // ManagerAnimacionesChica: managerAnimacionesChica
    // Función: Referencia al component ManagerAnimacionesChica para controlar la animación de la chica en cada paso del tutorial
    ManagerAnimacionesChica managerAnimacionesChica;

    // EventoErrorVideo()
    // Función: Evento que controla los errores de reproducción del video del tutorial
    void EventoErrorVideo(VideoPlayer source, string msg)
    {
        if (PersistentDataManager.GetInt("HanVueltoAPetarLosVideos", 0) == 0)
        {
            PersistentDataManager.SetInt("HanVueltoAPetarLosVideos", 1);
        }

        // Escribimos en el log el error del video
        Debug.LogError("Error en video: " + msg);

        // Ponemos que ha habido un error en video y detenemos el video
        PersistentDataManager.SetInt("errorEnVideo", 1);
        source.Stop();
    }

    // Awake()
    // Función: Llamada en el primer frame que se ejecuta el script se inicializan la variables necesarias
    void Awake()
    {
        managerAnimacionesChica = GetComponent<ManagerAnimacionesChica>();

        // Poner que no ha jugado ningún modo de juego
        PersistentDataManager.SetInt("UltimoModoJugado", 0);

        // Guardamos que es la primera vez que vamos a hacer el video y establecemos un indicador para saber si ha habido error en la reproducción
        if (PersistentDataManager.GetInt("HanVueltoAPetarLosVideos", 0) == 0)
        {
            PersistentDataManager.SetInt("errorEnVideo", 0);
        }

        // Función para controlar el error del video
        videoPlayer.errorReceived += EventoErrorVideo;

        if(Config.plataforma == GameManager.PlataformaJuego.Oculus)
        {
            video = videoOculus; 
        }

        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            int haPasadoPorElTuto = PersistentDataManager.GetInt("vecesQueHaPasadoPorElTutoSinHacerlo", 0);
            haPasadoPorElTuto++;

            if(haPasadoPorElTuto >= 2)
            {
                PlayerProgreso.instance.SetCocheElegidoPorNumDeCodigo(PlayerProgreso.instance.cochesDesbloqueados[0], true);
                PersistentDataManager.SetInt("errorEnVideo", 1);
                StartCoroutine(IniciarMenu());
                return;
            }
            else
            {
                PersistentDataManager.SetInt("vecesQueHaPasadoPorElTutoSinHacerlo", haPasadoPorElTuto);
                int coche = (int)escogerCoche.DameMiCocheEnFuncionDelNombre("F1_Caballino");
                PersistentDataManager.SetInt("CochePersonalCarreraRapida", coche);
                
            }
        }
    }

    // OnDestroy()
    // Función: Se ejecuta cuando este script se destruye, en este caso nos desuscribimos del evento que se lanza al detectar un error en la reproducción del video del tuto
    void OnDestroy()
    {
        videoPlayer.errorReceived -= EventoErrorVideo;
    }

    // Start()
    // Función: Corrutina llamada al hacer el primer frame donde escogemos mundo, circuito y cochepersonal del player y establecemos el texto correcto en todos los elementos del tuto
    IEnumerator Start()
    {
        #region Estado de botones
        botonA.SetActive(false);
        botonEnter.SetActive(false);
        botonTrigger.SetActive(false);
        botonX.SetActive(false);
        botonTouch.SetActive(false);
        botonTrianguloCambioCamara.SetActive(false);
        botonYCambioCamara.SetActive(false);
        botonXOculusCambioCamara.SetActive(false);
        botonAIndexCambioCamara.SetActive(false);
        botonVCambioCamara.SetActive(false);
        botonTouchCambioCamara.SetActive(false);
        #endregion

        #region Estado de los botones segun el mando

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            botonTouch.SetActive(true);
        }
        else if(Config.configInput == Config.ConfigsInput.teclado)
        {
            botonEnter.SetActive(true);
            botonVCambioCamara.SetActive(true);
        }
        else if (Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
        {
            botonYCambioCamara.SetActive(true);
            botonA.SetActive(true);
        }
        else if (Config.configInput == Config.ConfigsInput.SensorTeclado)
        {
            botonVCambioCamara.SetActive(true);
            botonTrigger.SetActive(true);
        }
        else if (Config.configInput == Config.ConfigsInput.Rudder || Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.VolanteSensor)
        {
            if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.oculus)
            {
                botonXOculusCambioCamara.SetActive(true);
            }
            else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
            {
                botonAIndexCambioCamara.SetActive(true);
            }
            else
            {
                botonTouchCambioCamara.SetActive(true);
            }
            botonTrigger.SetActive(true);
        }
        #endregion

        // Asignar el video a la variable videoPlayer
        videoPlayer.clip = video;

        // Si nunca ha hecho el tutorial, muestro paso a paso cada elemento que se usa en el juego en orden, si no en el paso de Idle se quedará eestático
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            // Asignar coche personal
            int coche = (int)escogerCoche.DameMiCocheEnFuncionDelNombre("F1_Caballino");
            PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador(coche, false, true);

            // Establecer paso a 0
            paso = 0;

            // Establecer la animación inicial
            managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);

            escogerCoche.numeroCoche = PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28);
            escogerCoche.ForzarCoche((Coches)coche);
        }
        // Si ya lo ha hecho, muestro con el coche prestado y que la instancia de PlayerProgreso sea su cochepersonal
        else if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 1)
        {
            PlayerProgreso.instance.SetCocheElegidoPorNumDeCodigo(PlayerProgreso.instance.cochesDesbloqueados[0], true);

            // Establecer el paso anterior a las felicitaciones
            paso = PasosTutorial.felicitaciones - 1;

            escogerCoche.numeroCoche = PersistentDataManager.GetInt("CochePersonal", 0);
            escogerCoche.ForzarCoche((Coches)escogerCoche.numeroCoche);
        }
        escogerCoche.ActualizaCoche();
        

        // Poner el material

        // Buscar el material que corresponda
        Material mat = GameManager.instance.gestorMejoras.DameMaterialDeMiEquipo(GameManager.instance.gestorMejoras.DimeMiEquipo((Coches)PersistentDataManager.GetInt("CochePersonal")));

        while (manoD == null)
        {
            yield return null;
        }

        // Asignarlo a los 3 elementos
        manoD.material = manoI.material = mono.material = mat;


        // Asignar que los powerups de la carrera serán los 9 normales
        List <Powerup.TipoPowerup> listaPower = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            listaPower.Add((Powerup.TipoPowerup)i);
        }

        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[listaPower.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = listaPower.ToArray();

        // Empezar el tutorial
        StartCoroutine(SiguientePaso());
    }

    // Update()
    // Función: Update en el que miramos si el player ha tocado el botón A (o su correspondiente botón para mirar si ha avanzado el tutorial)
    void Update()
    {
        if(Input.touchCount > 0)
        {
            dedo = Input.GetTouch(0);
        }
        

        bool tocaElBoton = false;

        if (AccionesJugador.instance.aceptar || tocaElBoton)
        {
            if(Config.plataforma == GameManager.PlataformaJuego.Ios && poderPasar)
            {
                return;
            }
            poderPasar = true;

            if (siguientePorTiempo != null)
            {
                StopCoroutine(siguientePorTiempo);
            }

            // Si estás en el paso de los eventos habrá comenzado el reproductor de video, si pulsamos dejará de reproducirse y te muestra el siguiente paso
            if (paso == PasosTutorial.evento)
            {
                paso++;
            }

            StartCoroutine(SiguientePaso());
        }
    }

    // SiguientePaso()
    // Función: IEnumerator que se encarga de empezar el siguiente paso del tutorial
    IEnumerator SiguientePaso()
    {
        // Si estábamos en el paso de controles y hay touchscreen saltarnos el de avanzar
        if(Config.plataforma == GameManager.PlataformaJuego.Ios && paso == PasosTutorial.controles)
        {
            paso++;
            pantallas[4].SetActive(false);
        }

        // Miro si puedo avanzar de paso, si estoy en la escritura no puedo pasar
        if (puedeAvanzar)
        {
            puedeAvanzar = false;
            // Si si tengo la corrutina que está escribiendo el texto la paro y la voy desapareciendo
            if (coroutineHablando != null)
            {
                StopCoroutine(coroutineHablando);
                coroutineHablando = null;

                float t = 0;
                Vector3 scalePivot = bocadillo.localScale;
                Color colorPivot = renderBocadillo.color;

                while (t < 1)
                {
                    bocadillo.localScale = Vector3.Lerp(scalePivot, Vector3.one / 100, t);
                    t += Time.deltaTime * 5;
                    yield return null;
                }

                // Dejar de escribir y desactivar el bocadillo
                bocadillo.gameObject.SetActive(false);
                chicaEscritura.DejarDeEscribir();
            }

            textoAvanzar.transform.parent.gameObject.SetActive(false);
            paso++;
            if (Config.juegoSinVR && paso == PasosTutorial.camaras)
                paso++;

            // Si es el paso de los eventos o del coche propio esperamos un tiempo que dependerá de los jugadores a que usen el sistema de texto correspondiente
            if (paso == PasosTutorial.evento || paso == PasosTutorial.cochePropio)
            {
                siguientePorTiempo = StartCoroutine(SiguientePasoPorTiempo(5));
            }
            else if(paso == PasosTutorial.COUNTPRETUTORIAL)
            {
                StartCoroutine(IniciarCarreraTutorial());
                yield break;
            }
            else if(paso == PasosTutorial.COUNTPOSTUTORIAL)
            {
                StartCoroutine(IniciarMenu());
                yield break;
            }

            // Empiezo a hablar
            coroutineHablando = StartCoroutine(Hablar());

            // Animacion para chica
            PonerAnimacion();

            // Cosas por pantalla
            PonerCosasPorPantalla();

            // Puedo pasar
            if (paso != PasosTutorial.video)
                StartCoroutine(PuedePasar());
            else
            {
                pantallas[1].SetActive(true);
                pantallas[4].SetActive(false);
            }
        }
    }

    // PuedePasar()
    // Función: IEnumerator para controlar si el player puede pasar al siguiente paso del tutorial y si lo puede pasar mostrar en la interfaz un botón de avance
    IEnumerator PuedePasar()
    {
        // Dependiendo de los pasos, habrá un tiempo de espera antes de poder avanzar al siguiente paso
        float tiempo = 1.5f;
        if (paso == PasosTutorial.video)
        {
            tiempo = (float)video.length;
        }
        else if (paso == PasosTutorial.cochePrestado)
        {
            tiempo = 0f;
        }

        yield return WaitsForCorutines.dameEspera(tiempo);

        puedeAvanzar = true;
        poderPasar = false;

        // Empiezo a contar para enseñar el botón X, me voy a la funcion para entenderlo mejor
        if (enseñarBotonXConRetrasoCor != null)
        {
            StopCoroutine(enseñarBotonXConRetrasoCor);
        }
        if (paso == PasosTutorial.controles)
        {
            enseñarBotonXConRetrasoCor = StartCoroutine(EnseñarBotonXConRetraso(20));
        }
        else if (paso != PasosTutorial.video && paso != PasosTutorial.evento && paso != PasosTutorial.cochePropio)
        {
            textoAvanzar.transform.parent.gameObject.SetActive(true);

            string clave = "";
            clave = "#continue";
            textoAvanzar.text = LanguageManager.instance.DameTexto(clave, textoAvanzar, false);
        }
        else if(paso == PasosTutorial.video)
        {
            // Parar el video
            videoPlayer.Stop();
            // Pasar al siguiente paso
            StartCoroutine(SiguientePaso());
        }

    }

    // EnseñarBotonXConRetraso()
    // Función: IEnumerator que dependiendo del tiempo que se le pase enseñará el botón correspondiente que es el de avanzar
    IEnumerator EnseñarBotonXConRetraso(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);
        textoAvanzar.transform.parent.gameObject.SetActive(true);

        string clave = "";
        clave = "#continue";
        textoAvanzar.text = LanguageManager.instance.DameTexto(clave, textoAvanzar, false);
    }

    // SiguientePasoPorTiempo()
    // Función: IEnumerator que tras el tiempo que se le pase permite avanzar y pasa al siguiente paso del tutorial
    IEnumerator SiguientePasoPorTiempo(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);
        siguientePorTiempo = null;
        puedeAvanzar = true;
        StartCoroutine(SiguientePaso());
    }

    // Hablar()
    // Función: IEnumerator en el que al pasar de paso del tutorial comienza el diálogo en el bocadillo de la chica y lo hace con la velocidad, tono y sonido de voz correcto
    IEnumerator Hablar()
    {
        #region Meto traducción al texto del bocadillo
        string clave = "#TextoTutorial" + (int)paso;

        // A la izquierda lo que hablas y lo que pone el bocadillo
        // En el texto del bocadillo le metemos la traduccion
        string texto = LanguageManager.instance.DameTexto(clave, textoBocadillo, false);
        #endregion

        // Activar el bocadillo
        bocadillo.gameObject.SetActive(true);
        // Escribir el texto en el bocadillo
        chicaEscritura.Escribir(texto);

        // Mostrarlo de manera progresiva
        #region Hacer aparecer el bocadillo
        float t = 0;
        Vector3 scalePivot = bocadillo.localScale;
        Color colorPivot = renderBocadillo.color;

        while (t < 1)
        {
            bocadillo.localScale = Vector3.Lerp(Vector3.one / 100, Vector3.one * 1.2f, t);
            t += Time.deltaTime * 5;
            yield return null;
        }

        t = 0;

        while (t < 1)
        {
            bocadillo.localScale = Vector3.Lerp(Vector3.one * 1.2f, Vector3.one, t);
            t += Time.deltaTime * 5;
            yield return null;
        }
        #endregion

        // Espera de 5 segundos
        yield return WaitsForCorutines.dameEspera(5);

        coroutineQuitandoHabla = StartCoroutine(QuitarHablar());
        coroutineHablando = null;
    }

    // QuitarHablar()
    // Función: IEnumerator que se encarga de desaparecer gradualmente el bocadillo y detener el audio de escritura del texto del bocadillo
    IEnumerator QuitarHablar()
    {
        #region Quitar bocadillo
        float t = 0;
        Vector3 scalePivot = bocadillo.localScale;
        Color colorPivot = renderBocadillo.color;

        while (t < 1)
        {
            bocadillo.localScale = Vector3.Lerp(Vector3.one, Vector3.one / 100, t);
            t += Time.deltaTime * 5;
            yield return null;
        }
        #endregion

        // Dejar de escribir
        chicaEscritura.DejarDeEscribir();

        // Desactivamos el bocadillo
        bocadillo.gameObject.SetActive(false);

        // Si estamos en el paso del video, guardamos los datos del playerprofs, apagamos la pantalla de informacion y encendemos la de reproducir el video
        // y empezamos a contar para poder pasar de paso
        if (paso == PasosTutorial.video)
        {
            PersistentDataManager.SaveData(true);
            pantallas[1].SetActive(false);
            pantallas[5].SetActive(true);

            StartCoroutine(PlayVideo());
            StartCoroutine(PuedePasar());
        }
        coroutineQuitandoHabla = null;
    }

    // PlayVideo()
    // Función: IEnumerator que controla la reproducción del vídeo
    IEnumerator PlayVideo()
    {
        // Si la ejecucion de video no ha terminado bien la vez anterior, salimos
        if (PersistentDataManager.GetInt("ejecucionDeVideo", 1) == 0)
        {
            Debug.LogError("Error en video tutorial");
            yield break;
        }
        else
        {
            PersistentDataManager.SetInt("ejecucionDeVideo", 0);
        }


        // Comienza a reproducirse el video
        videoPlayer.Prepare();

        yield return WaitsForCorutines.dameEspera(1);

        while (!videoPlayer.isPrepared)
        {
            yield return WaitsForCorutines.dameEspera(0.1f);
            break;
        }

        videoPlayer.Play();
        PersistentDataManager.SetInt("ejecucionDeVideo", 1);//Libero la ejecucion del video cuando termina de hacer la reproduccion
    }

    // PonerAnimacion()
    // Función: Switch que segun el paso actual asigna una animación en la chica para que anime
    void PonerAnimacion()
    {
        switch (paso)
        {
            case PasosTutorial.bienvenido:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Bienvenida);

                StartCoroutine(CambiarAAnimIdle(3));
                break;
            case PasosTutorial.evento:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Señalando);
                break;
            case PasosTutorial.cochePrestado:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
                break;
            case PasosTutorial.controles:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Señalando);
                break;
            case PasosTutorial.video:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Señalando);
                break;
            case PasosTutorial.camaras:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle2);
                break;
            case PasosTutorial.tuTurno:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle2);

                break;
            case PasosTutorial.felicitaciones:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Aplaudiendo);
                break;
            case PasosTutorial.cochePropio:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Señalando);
                break;
            case PasosTutorial.mejoras:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle2);
                break;
            case PasosTutorial.suerte:

                // Animacion
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
                break;
            default:
                managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
                break;
        }
    }

    // CambiarAAnimIdle()
    // Función: IEnumerator que espera un tiempo que le pasemos y cambia la animación a una de idle
    IEnumerator CambiarAAnimIdle(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);
        if (paso == PasosTutorial.evento)
        {
            // Animacion
            managerAnimacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
        }
    }

    // PonerCosasPorPantalla()
    // Función: Dependiendo de la pantalla en la que estemos pondremos el objeto 3d relacionado con el paso para mostralo en la interfaz ingame
    void PonerCosasPorPantalla()
    {
        if (paso == PasosTutorial.video)
            return;

        pantallas[(int)paso].SetActive(true);

        // Solo si no es estamos en el primer paso desactivaremos el anterior
        if ((int)paso > 1 && pantallas[(int)paso - 1] != null)
        {
            pantallas[(int)paso - 1].SetActive(false);
        }
    }

    // IniciarCarreraTutorial()
    // Función: IEnumerator que se encarga de poner a null las instancias correspondientes y cargar la escena del tutorial1
    IEnumerator IniciarCarreraTutorial()
    {
        Config.numeroVueltas[0] = 2;
        Config.cantidadDeIAs = 7;
        Config.dificultadCircuito = 0;
        Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
        Config.porcentajeMejoraDeCochePlayer = 20;
        Config.circuito[Config.numeroActualDeCarrera - 1] = "23_FirstDrive";
        Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;

        LoadingCamera.instance.ActivarCamaraNegraAsync(1.0f);
        yield return WaitsForCorutines.dameEspera(1.0f);

        Object.Destroy(GameManager.instance.gameObject);
        Object.Destroy(ManagerSonidos.instance.gameObject);

        yield return WaitsForCorutines.dameEspera(1.0f);
        LoadingCamera.instance.CargarEscena("Inicio");

    }

    // IniciarMenu()
    // Función: IEnumerator que se encarga de poner a null las instancias correspondientes y cargar la escena del menú
    IEnumerator IniciarMenu()
    {

        PersistentDataManager.SetInt("haHechoTutorial", 2);
        PlayerProgreso.instance.vuelvoDeCarrera = false;

        LoadingCamera.instance.ActivarCamaraNegraAsync(1.0f);
        yield return WaitsForCorutines.dameEspera(1.0f);

        Object.Destroy(GameManager.instance.gameObject);
        Object.Destroy(ManagerSonidos.instance.gameObject);

        yield return WaitsForCorutines.dameEspera(1.0f);
        LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1");

    }
}
