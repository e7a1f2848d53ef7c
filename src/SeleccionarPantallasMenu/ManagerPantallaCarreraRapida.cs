/*
 * Drives the quick-race menu in steps: pick a circuit, pick a difficulty (which opens the 3D car
 * selector), optionally choose allowed powerups, then start the race. Choices go into the static
 * Config arrays at slot numeroActualDeCarrera - 1 and into PersistentDataManager so they are
 * restored on the next visit. Car switching moves the selector camera along x while
 * CorotinaCambioDeCoche updates the platform and the current car. The cambiandoDeCoche flag blocks
 * new moves until that finishes. Update watches the selector state to show the Race button only
 * while a car is settled in view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class ManagerPantallaCarreraRapida : ManagerPantallaBase
{
    public BotonUICursores botonOpciones;
    public BotonUICursores botonEscogerCoche;
    public TMP_FontAsset asset;
    public GameObject panelEscogerCircuito;
    public GameObject panelEscogerCoche;
    public GameObject panelOpciones;
    public PlataformaMenu ultimaPlatform;
    public bool estoyPanelCoche;
    public bool estoyPanelOpciones;
    /// <summary>
    /// X position of the platform for the car shown when car selection opens.
    /// </summary>
    public float ultimaXGuardadaDeCocheQueTengo;

    public GameObject miCoche;


    /// <summary>
    /// True from the start of a car change until CorotinaCambioDeCoche finishes about one second
    /// later. While it is true, both arrow methods ignore input.
    /// </summary>
    private bool cambiandoDeCoche;
    private WaitForSeconds espera = new WaitForSeconds(0.1f);

    public JugadorEscogerCoche escogerCoche;
    public ControladorUICursores controladorcursores;

    public int indexCircuito;

    public FichaCircuito[] circuitos;
    public Image imagenCircuito;

    public TextMeshProUGUI nombreCircuito;
    /// <summary>
    /// Circuit index saved when the screen is disabled. It starts at -1.
    /// </summary>
    public int ultimoIndex = -1;
    //Dificultad ia
    public int nivelIANormal;
    /// <summary>
    /// AI levels written to Config.dificultadIA for difficulties 2 and 3. The normal level keeps
    /// the integer default of 0 unless it is set in the Inspector.
    /// </summary>
    public int nivelIADificil = 15;
    public int nivelIAProfesional = 30;
    public bool quieroFusiones = true;
    public BotonUICursores botonRace;
    public AnimacionBoton botonFlecha;
    public Image checkFusiones;
    public Sprite checkTrue;
    public Sprite checkFalse;
    private int valorInicialFusiones;
    public Toggle[] mascaraPowerUps;
    /// <summary>
    /// Nine-character string of '0'/'1' flags, one per powerup toggle, saved under the same key.
    /// </summary>
    public string valorInicialMascaraPowerUps;

    /// <summary>
    /// Last arrow direction shown, so the arrow animation resets once when the direction changes.
    /// </summary>
    private bool OldDer = true;

    [HideInInspector]
    public bool movDerecha = true;

    /// <summary>
    /// Cambia de coche a la derecha. Hace una corrutina para que no pueda hacerse spam
    /// </summary>
    public void CambiarCocheDerecha()
    {
        // Unity appends "(Clone)" to instantiated objects, so this blocks moving right while the
        // MercedesAMG car is shown.
        if (miCoche.name != "MercedesAMG(Clone)")
        {
            if (!cambiandoDeCoche)
            {
                managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
                StartCoroutine(managerUI.selectorCoche.AnimacionMovimientoCamara(managerUI.selectorCoche.camaraGO.transform.position.x, managerUI.selectorCoche.camaraGO.transform.position.x + 5f));
                cambiandoDeCoche = true;
                StartCoroutine(CorotinaCambioDeCoche());
            }
        }
    }

    private Vector3 posInicialCamara;

    /// <summary>
    /// Moves the selector camera's x from numeroInicial to numeroFinal over about a third of a
    /// second, because t grows by three times deltaTime. The value is clamped at 1 so the last
    /// frame lands exactly on the target. For example, moving from 10 to 6 gives x = 8 at t = 0.5.
    /// Only x changes; y and z keep their current values.
    /// </summary>
    public IEnumerator AnimacionMovimientoCamara(float numeroInicial, float numeroFinal)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * 3;
            if (t > 1)
            {
                t = 1;
            }

            float y = Mathf.Lerp(numeroInicial, numeroFinal, t);

            managerUI.selectorCoche.camaraGO.transform.position = new Vector3(y, managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
            yield return null;
        }
    }

    /// <summary>
    /// Finishes a car change. After 0.4 s it lowers the current platform and asks which platform is
    /// in front. After another 0.6 s it asks again, once the camera has arrived, then reads the
    /// instantiated car from that platform and releases the lock.
    /// </summary>
    private IEnumerator CorotinaCambioDeCoche()
    {
        yield return new WaitForSeconds(0.4f);
        if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name == "MercedesAMG")
        {
            managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
        }

        managerUI.selectorCoche.BajarUnaPlataforma();
        managerUI.selectorCoche.QuePlataformaTengoDelanteAhora();
        yield return new WaitForSeconds(0.6f);
        managerUI.selectorCoche.QuePlataformaTengoDelanteAhora();
        miCoche = managerUI.selectorCoche.plataformaActual.cocheInstanciado;

        cambiandoDeCoche = false;
    }

    /// <summary>
    /// Cambia de coche a la izquierda. Hace una corrutina para que no pueda hacerse spam
    /// </summary>
    public void CambiarCocheIzquierda()
    {
        // Moving left is blocked on the Bmw. From the MercedesAMG the camera travels 6 units
        // instead of 4.
        if(miCoche.name != "Bmw(Clone)" && !cambiandoDeCoche && miCoche.name != "MercedesAMG(Clone)")
        {
            managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
            StartCoroutine(AnimacionMovimientoCamara(managerUI.selectorCoche.camaraGO.transform.position.x, managerUI.selectorCoche.camaraGO.transform.position.x - 4f));
            cambiandoDeCoche = true;
            StartCoroutine(CorotinaCambioDeCoche());
        }
        else if (!cambiandoDeCoche && miCoche.name == "MercedesAMG(Clone)") 
        {
            managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
            StartCoroutine(AnimacionMovimientoCamara(managerUI.selectorCoche.camaraGO.transform.position.x, managerUI.selectorCoche.camaraGO.transform.position.x - 6f));
            cambiandoDeCoche = true;
            StartCoroutine(CorotinaCambioDeCoche());
        }
    }


    /// <summary>
    /// Vuelve de escoger coche a escoger circuito
    /// </summary>
    public void VolverEscogerCircuito()
    {
        panelEscogerCircuito.SetActive(true);
        panelEscogerCoche.SetActive(false);
        managerUI.selectorCoche.estoyCarreraRapida = false;
        managerUI.fondoTK.SetActive(true);
        estoyPanelCoche = false;
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = false;
        controladorcursores.CambiarBotonActual(GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
        controladorcursores.noActualizar = false;
        managerUI.selectorCoche.EncenderApagarCamara(false);
    }

    /// <summary>
    /// Shows the selected circuit's image and localized name, writes its scene name into this
    /// race's Config slot, and saves its scene number minus one. It also fixes the race at 7 AIs,
    /// both in Config and in saved data.
    /// </summary>
    private void ActualizarCircuitoEnFuncionDelIndiceDeCircuito()
    {
        imagenCircuito.sprite = circuitos[indexCircuito].imagenCircuito;
        nombreCircuito.text = LanguageManager.instance.DameTexto(circuitos[indexCircuito].nombreCircuito, nombreCircuito);
        Config.circuito[Config.numeroActualDeCarrera -1] = circuitos[indexCircuito].nombreDeMiEscena;
        PersistentDataManager.SetInt("valorInicialCircuitos", circuitos[indexCircuito].numeroDeEscenaEnProyecto - 1);
        Config.cantidadDeIAs = 7;
        PersistentDataManager.SetInt("valorInicialIAs", 7);
    }



    /// <summary>
    /// Wraps around: with five circuits, index 4 goes to 0. The index is saved before the display
    /// updates.
    /// </summary>
    public void SiguienteCircuito()
    {
        if(indexCircuito + 1 >= circuitos.Length)
        {
            indexCircuito = 0;
        }
        else
        {
            indexCircuito++;
        }

        PersistentDataManager.SetInt("CircuitoCarreraRapida", indexCircuito);

        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1, 0, true);
    }

    /// <summary>
    /// Wraps backwards: index 0 goes to the last circuit.
    /// </summary>
    public void AnteriorCircuito()
    {
        if(indexCircuito == 0)
        {
            indexCircuito = circuitos.Length - 1;
        }
        else
        {
            indexCircuito--;
        }

        PersistentDataManager.SetInt("CircuitoCarreraRapida", indexCircuito);

        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1, 0, true);
    }

    /// <summary>
    /// Carga la escena de carrera rapida y deja la variable global del modo de juego como carreraRapida.
    /// </summary>
    public void CargarEscena()
    {        
        // botonClickado, from the base class, makes only the first click start the scene load.
        if (!botonClickado)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;
            StartCoroutine(DestruirGameManagerYCargarInicio());
            botonClickado = true;            
        }
    }

    /// <summary>
    /// Records quick race as the last mode played and starts the black loading camera. After a
    /// one-second wait it destroys the GameManager and ManagerSonidos singletons if they exist,
    /// waits again, and loads the "Inicio" scene.
    /// </summary>
    private IEnumerator DestruirGameManagerYCargarInicio()
    {
        PersistentDataManager.SetInt("UltimoModoJugado", 1);
        LoadingCamera.instance.ActivarCamaraNegraAsync(1);
        yield return WaitsForCorutines.dameEspera(1);
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        yield return WaitsForCorutines.dameEspera(1);
        LoadingCamera.instance.CargarEscena("Inicio",false);
    }

    /// <summary>
    /// Sirve para elegir la dificultad de la IA facilmente
    /// </summary>
    /// <param name="dificultad">1 es normal, 2 es dificil y 3 es profesional</param>
    private void PasarASeleccionDeCoche(int dificultad)
    {
        // Values other than 1 to 3 leave Config.dificultadIA and the saved difficulty unchanged,
        // but are still stored as dificultadActual below.
        switch (dificultad)
        {
            case 1:
                PersistentDataManager.SetFloat("valorInicialDificultad", nivelIANormal);
                Config.dificultadIA = nivelIANormal;
                break;
            case 2:
                PersistentDataManager.SetFloat("valorInicialDificultad", nivelIADificil);
                Config.dificultadIA = nivelIADificil;
                break;
            case 3:
                PersistentDataManager.SetFloat("valorInicialDificultad", nivelIAProfesional);
                Config.dificultadIA = nivelIAProfesional;
                break;
        }

        // The camera keeps its x, which tracks the car platforms, and takes y, z and rotation from
        // the quick-race camera transform.
        managerUI.selectorCoche.camaraGO.transform.localPosition = new Vector3(managerUI.selectorCoche.camaraGO.transform.localPosition.x,
            managerUI.transformCamaraCarreraRapida.localPosition.y, managerUI.transformCamaraCarreraRapida.localPosition.z);
        managerUI.selectorCoche.camaraGO.transform.localEulerAngles = managerUI.transformCamaraCarreraRapida.localEulerAngles;

        Progreso.PlayerProgreso.instance.dificultadActual = dificultad;
        managerUI.fondoTK.SetActive(false);
        panelEscogerCircuito.SetActive(false);
        panelEscogerCoche.SetActive(true);
        managerUI.selectorCoche.EncenderApagarCamara(true);
        managerUI.ApagarObjetosBarraSuperior(false);
        estoyPanelCoche = true;
        managerUI.selectorCoche.estoyCarreraRapida = true;
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = true;
        // Restores the last car chosen for quick race, saved as an enum index with 0 by default,
        // then records its platform x and raises that platform.
        managerUI.selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 0), true);
        ultimaXGuardadaDeCocheQueTengo = managerUI.selectorCoche.plataformaActual.transform.position.x;
        CambiarPlataforma();
        controladorcursores.CambiarBotonActual(botonRace, ControladorUICursores.Direcciones.ninguna, true);
    }

    /// <summary>
    /// Sirve para pasar a la pantalla de escoger coche con dificultad 1
    /// </summary>
    public void JugarDificultadNormal()
    {
        PasarASeleccionDeCoche(1);
    }

    /// <summary>
    /// Sirve para pasar a la pantalla de escoger coche con dificultad 2
    /// </summary>
    public void JugarDificultadDificil()
    {
        PasarASeleccionDeCoche(2);
    }

    /// <summary>
    /// Sirve para pasar a la pantalla de escoger coche con dificultad 3
    /// </summary>
    public void JugarDificultadProfesional()
    {
        PasarASeleccionDeCoche(3);
    }

    private void CambiarPlataforma()
    {
        managerUI.selectorCoche.plataformaActual = managerUI.selectorCoche.EncontrarPlataforma((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 0));
        managerUI.selectorCoche.SubirUnaPlataforma();
    }

    /// <summary>
    /// Abre el panel de opciones y cierra el de escoger coche.
    /// </summary>
    public void AbrirPanelOpciones()
    {
        // Leaves car selection for the options panel: it turns off the selector camera and
        // quick-race flags, then loads the saved powerup mask into the toggles. Toggle i is on
        // when character i is '1', and the default string turns all nine on.
        managerUI.selectorCoche.estoyCarreraRapida = false;
        managerUI.ApagarObjetosBarraSuperior(false);
        managerUI.fondoTK.SetActive(true);
        estoyPanelCoche = false;
        estoyPanelOpciones = true;
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = false;
        managerUI.selectorCoche.EncenderApagarCamara(false);
        panelEscogerCoche.SetActive(false);
        panelOpciones.SetActive(true);
        controladorcursores.CambiarBotonActual(botonOpciones, ControladorUICursores.Direcciones.ninguna, true);

        valorInicialMascaraPowerUps = PersistentDataManager.GetString("valorInicialMascaraPowerUps", "111111111");

        for (int i = 0; i < mascaraPowerUps.Length; i++)
        {
            mascaraPowerUps[i].isOn = (valorInicialMascaraPowerUps[i] == '1') ? true : false;
        }
    }

    /// <summary>
    /// Reads the toggles into a list of allowed powerups and saves the mask back as a '0'/'1'
    /// string. Toggle i maps to enum value i, so toggle order must follow the first values of
    /// Powerup.TipoPowerup. For example, a mask "101000000" allows only values 0 and 2. The list
    /// becomes this race's powerup array in Config.
    /// </summary>
    public void ElegirPowerUps()
    {
        List<Powerup.TipoPowerup> auxLista = new List<Powerup.TipoPowerup>();

        char[] chars = valorInicialMascaraPowerUps.ToCharArray();

        for (int i = 0; i < mascaraPowerUps.Length; i++)
        {
            if(mascaraPowerUps[i].isOn == true)
            {
                Powerup.TipoPowerup auxPw = (Powerup.TipoPowerup)i;
                auxLista.Add(auxPw);
            }

            chars[i] = mascaraPowerUps[i].isOn ? '1' : '0';
        }

        valorInicialMascaraPowerUps = new string(chars);
        PersistentDataManager.SetString("valorInicialMascaraPowerUps", valorInicialMascaraPowerUps);
        if (Debugs.logs)
        {
            Debug.Log("Valor guardado: " + valorInicialMascaraPowerUps);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[auxLista.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = auxLista.ToArray();
    }

    public void BotonPowerUp(int numeroPowerUp)
    {
        if (mascaraPowerUps[numeroPowerUp].isOn)
        {
            mascaraPowerUps[numeroPowerUp].isOn = false;
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonAtras", 1, 0, true);
        }
        else
        {
            mascaraPowerUps[numeroPowerUp].isOn = true;
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1, 0, true);
        }

    }

    /// <summary>
    /// Vuelve de la ventana de opciones a la de elegir coche.
    /// </summary>
    public void VolverEscogerCoche()
    {
        managerUI.selectorCoche.camaraGO.transform.localPosition = new Vector3(managerUI.selectorCoche.camaraGO.transform.localPosition.x,
            managerUI.transformCamaraCarreraRapida.localPosition.y, managerUI.transformCamaraCarreraRapida.localPosition.z);
        managerUI.selectorCoche.camaraGO.transform.localEulerAngles = managerUI.transformCamaraCarreraRapida.localEulerAngles;

        panelEscogerCoche.SetActive(true);
        CambiarPlataforma();
        panelOpciones.SetActive(false);
        controladorcursores.CambiarBotonActual(botonEscogerCoche, ControladorUICursores.Direcciones.ninguna, true);
        estoyPanelOpciones = false;
        estoyPanelCoche = true;
    }

    /// <summary>
    /// Comienzo de la carrera rapida.
    /// </summary>
    public void ComenzarCarreraRapida()
    {
        // Saves the fusion preference and applies it to this race's Config slot.
        if (quieroFusiones)
        {
            PersistentDataManager.SetInt("QuieroFusiones", 1);
            Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
        }
        else
        {
            PersistentDataManager.SetInt("QuieroFusiones", 0);
            Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = false;
        }

        // The player's car upgrade level is looked up from the name of the car that the current
        // platform spawns.
        Config.porcentajeMejoraDeCochePlayer = managerUI.playerProgreso.NivelDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name));
        
        // Config must be complete before CargarEscena, which starts the scene load.
        ElegirPowerUps();
        CargarEscena();               
    }

    IEnumerator corotinaOnEnable()
    {
        // Waits a very short moment before showing the circuit, so the update runs after OnEnable.
        yield return new WaitForSeconds(0.01f);
        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
    }

    /// <summary>
    /// Actualiza el check de la opcion de las fusiones en carrera rapida
    /// </summary>
    public void BotonOpcionFusiones()
    {
        if (quieroFusiones)
        {
            quieroFusiones = false;
            checkFusiones.sprite = checkFalse;
        }
        else
        {
            quieroFusiones = true;
            checkFusiones.sprite = checkTrue;
        }
    }


    /// <summary>
    /// Restores the fusion checkbox from saved data, which defaults to enabled. OnEnable repeats
    /// this each time the screen opens.
    /// </summary>
    void Start()
    {
        if (PersistentDataManager.GetInt("QuieroFusiones", 1) == 0)
        {
            quieroFusiones = false;
            checkFusiones.sprite = checkFalse;
        }
        else
        {
            quieroFusiones = true;
            checkFusiones.sprite = checkTrue;
        }
    }

    /// <summary>
    /// Lowers the car platform, clears the car-selection flags, remembers the circuit index, and
    /// puts the selector camera back at posInicialCamara.
    /// </summary>
    private void OnDisable()
    {
        managerUI.selectorCoche.BajarUnaPlataforma();
        managerUI.estoyEscogiendoCocheCarreraRapida = false;
        ultimoIndex = indexCircuito;
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = false;
        managerUI.selectorCoche.camaraGO.transform.localPosition = posInicialCamara;
    }

    /// <summary>
    /// Ensures the Race button gets focus only once each time a car settles in view.
    /// </summary>
    private bool heEntrado;

    /// <summary>
    /// Runs only on the car panel. While a car is settled, cursor updates are allowed and Race is
    /// shown and focused once. While moving, Race is hidden, cursors freeze, and the arrow plays in
    /// the direction of movDerecha. It is unfocused once whenever that direction changes.
    /// </summary>
    private void Update()
    {
         if(estoyPanelCoche)
        {
            if (managerUI.selectorCoche.estadoActual == JugadorEscogerCoche.Estado.EnUnCoche)
            {
                controladorcursores.noActualizar = false;
                botonRace.gameObject.SetActive(true);
                if (!heEntrado)
                {
                    botonFlecha.AnimacionUnfocus();
                    controladorcursores.CambiarBotonActual(botonRace, ControladorUICursores.Direcciones.ninguna, true);
                    heEntrado = true;
                }
            }
            else
            {
                controladorcursores.noActualizar = true;
                botonRace.gameObject.SetActive(false);
                botonFlecha.AnimacionFocus(false, movDerecha);
                if (movDerecha != OldDer)
                {
                    botonFlecha.AnimacionUnfocus();
                    OldDer = movDerecha;
                }
                heEntrado = false;
            }
        }
    }

    void OnEnable()
    {
        // Restores the saved circuit index, with 0 by default. The circuit display is refreshed by
        // the delayed coroutine.
        indexCircuito = PersistentDataManager.GetInt("CircuitoCarreraRapida", 0);
        StartCoroutine(corotinaOnEnable());
        managerUI.ApagarObjetosBarraSuperior(false);
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = false;

        if (PersistentDataManager.GetInt("QuieroFusiones", 1) == 0)
        {
            quieroFusiones = false;
            checkFusiones.sprite = checkFalse;
        }
        else
        {
            quieroFusiones = true;
            checkFusiones.sprite = checkTrue;
        }
    }

}
