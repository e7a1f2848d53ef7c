using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RootMotion.FinalIK;
using VolumetricFogAndMist;


public class JugadorEscogerCoche : MonoBehaviour
{
    public enum Estado
    {
        Moviendose,
        Parado,
        Quieto,
        EnUnCoche
    }
    

    public UIManager managerUI;

    public bool estoyMenuTK;
    public bool estoyCarreraRapida;
    public bool estoyEnMenuDefinitivo = false;

    private bool juegoVR;

    public Coches tipoDeCoche;

    private AudioSource _audio;

    public AudioClip audioCaballino;
    public AudioClip audioCamel;
    public AudioClip audioEagle;
    public AudioClip audioGallus;
    public AudioClip audioGerman;
    public AudioClip audioGrandToro;
    public AudioClip audioMcAlien;
    public AudioClip audioMiniToro;
    public AudioClip audioSnake;
    public AudioClip audioOlive;

    public GameObject[] cosasQueEliminarSiNoEsVR;


    private string ultimaPlataformaAlQueHeEntrado;
    private float momentoEnElQueLeHeDado;
    private bool comienzoCambioRapido;

    public AccionesJugador accionesJugador;

    public Material materialSnake;
    public Material materialCamel;
    public Material materialCaballino;
    public Material materialMcAlien;
    public Material materialGallus;
    public Material materialGrandToro;
    public Material materialEagle;
    public Material materialMiniToro;
    public Material materialOlive;
    public Material materialGerman;

    public GameObject meshCuerpoJugador;
    public GameObject[] meshesManos;
    public GameObject[] limbsIKManos;


    public GameObject raizCochesRecreativa;
    private bool yaHeElegidoCoche;

    [HideInInspector]
    public bool fovAcercado = false;

    public AnimationCurve curva;
    public Transform posicionCabeza;
    public Transform posicionCabezaNoVR;
    public Transform cabeza;

    public VolanteDios volanteDios;


    [HideInInspector]
    public bool cocheCambiado;

    public GameObject camaraGO;
    private Camera camara;

    private bool puedoMoverme = true;
    private PlataformaMenu[] plataformas;

    public TMP_FontAsset riffic;

    public bool esPantallaTutorial;
    public bool moviendomeAPunto;

    private Transform puntoA;
    private Transform puntoB;
    public Transform puntoRaycast;

    public Transform plataformaPadre;


    private RaycastHit hit;

    private Transform puntoCamaraAlQueMoverse;

    public PlataformaMenu PlataformaActual;
    public PlataformaMenu PlataformaAntigua;

    public PlataformaMenu plataformaActual
    {
        get
        {
            return PlataformaActual;
        }
        set
        {
            PlataformaActual = value;
        }
    }

    public PlataformaMenu plataformaAntigua
    {
        get
        {
            return PlataformaAntigua;
        }

        set
        {
            PlataformaAntigua = value;
        }
    }



    //en que momento estoy ahora mismo
    public Estado estadoActual = Estado.Parado;


    private float tiempoQueElJugadorTieneQueQuedarseQuietoParaEscogerCoche = 0.01f;
    private float timerDeEscogerActual = 1f;

    private float velocidadDeMovimientoHorizontal = 15f;


    private bool ultimaDireccionHaSidoDerecha = true;


    private Coches nombreCoche;
    public int numeroCoche;

    public ManagerPantallaCarreraRapida ManagerCarreraRapida;
    public ManagerNuevaPantallaTaller pantallaTaller;

    private void ReproducirSonidoEquipo(AudioClip clipSonido)
    {
        if (_audio.clip == clipSonido) _audio.Play();
        else
        {
            _audio.clip = clipSonido;
            _audio.Play();
        }
    }
    private void CambiarMaterialJugadorYReproduceSonidoEquipo(int numeroCoche)
    {

        bool audioCamaraEncendida = camaraGO.GetComponent<Camera>().enabled;
        switch (numeroCoche)
        {
            case (int)(Coches.F1_GrandToro):
            case (int)(Coches.Nascar_GrandToro):
            case (int)(Coches.Enduro_GrandToro):
                if (audioCamaraEncendida) ReproducirSonidoEquipo(audioGrandToro);
                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGrandToro;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGrandToro;
                }

                break;

            case (int)(Coches.F1_Gallus):
            case (int)(Coches.Nascar_Gallus):
            case (int)(Coches.Enduro_Gallus):
                if (audioCamaraEncendida) ReproducirSonidoEquipo(audioGallus);
                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGallus;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGallus;
                }

                break;

            case (int)(Coches.F1_Olive):
            case (int)(Coches.Nascar_Olive):
            case (int)(Coches.Enduro_Olive):
                if (audioCamaraEncendida) ReproducirSonidoEquipo(audioOlive);
                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {

                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialOlive;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialOlive;
                }

                break;

            case (int)(Coches.F1_McAlien):
            case (int)(Coches.Nascar_McAlien):
            case (int)(Coches.Enduro_McAlien):
                if (audioCamaraEncendida) ReproducirSonidoEquipo(audioMcAlien);
                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {

                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialMcAlien;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialMcAlien;
                }

                break;

            case (int)(Coches.F1_MiniToro):
            case (int)(Coches.Nascar_MiniToro):
            case (int)(Coches.Enduro_MiniToro):
                if (audioCamaraEncendida)
                    ReproducirSonidoEquipo(audioMiniToro);


                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialMiniToro;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialMiniToro;
                }

                break;

            case (int)(Coches.F1_Eagle):
            case (int)(Coches.Nascar_Eagle):
            case (int)(Coches.Enduro_Eagle):
                if (audioCamaraEncendida)
                    ReproducirSonidoEquipo(audioEagle);

                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialEagle;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialEagle;
                }

                break;

            case (int)(Coches.F1_Camel):
            case (int)(Coches.Nascar_Camel):
            case (int)(Coches.Enduro_Camel):
                if (audioCamaraEncendida)
                    ReproducirSonidoEquipo(audioCamel);

                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialCamel;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialCamel;
                }

                break;

            case (int)(Coches.F1_Snake):
            case (int)(Coches.Nascar_Snake):
            case (int)(Coches.Enduro_Snake):
                if (audioCamaraEncendida) ReproducirSonidoEquipo(audioSnake);
                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialSnake;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialSnake;
                }

                break;

            case (int)(Coches.F1_Caballino):
            case (int)(Coches.Nascar_Caballino):
            case (int)(Coches.Enduro_Caballino):
                if (audioCamaraEncendida)
                    ReproducirSonidoEquipo(audioCaballino);

                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialCaballino;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialCaballino;
                }

                break;

            case (int)(Coches.F1_German):
            case (int)(Coches.Nascar_German):
            case (int)(Coches.Enduro_German):
                if (audioCamaraEncendida)
                    ReproducirSonidoEquipo(audioGerman);


                if (juegoVR)
                {
                    for (int i = 0; i < meshesManos.Length; i++)
                    {
                        meshesManos[i].GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGerman;
                    }

                    meshCuerpoJugador.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialGerman;
                }

                break;
        }
    }

    private void RecolocarCamara(bool rotar)
    {
        if (!cabeza) return;
        AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas = false;
        if (esPantallaTutorial && Config.juegoSinVR)
        {
            Transform padreOriginal = cabeza.parent.parent;

            cabeza.parent.SetParent(posicionCabeza);
            cabeza.parent.localEulerAngles = Vector3.zero;
            cabeza.parent.localPosition = Vector3.zero;
            cabeza.parent.SetParent(padreOriginal);
        }
        else
        {
            float dif = -cabeza.transform.localRotation.eulerAngles.y;

            if (rotar)
            {
                cabeza.parent.rotation = posicionCabeza.rotation;
                cabeza.parent.Rotate(Vector3.up, dif);
                cabeza.parent.transform.eulerAngles = new Vector3(0, cabeza.parent.transform.eulerAngles.y, 0);
            }

            cabeza.parent.position = posicionCabeza.position;
            var posDif = cabeza.transform.position - posicionCabeza.position;

            cabeza.parent.position -= posDif;
        }
    }

    public void PuedoMoverme()
    {
        puedoMoverme = true;
    }

    public void NoPuedoMoverme()
    {
        puedoMoverme = false;
    }


    public IEnumerator AnimacionMovimientoCamara(float numeroInicial, float numeroFinal)
    {
        float t = 0;

        //no quiero que la animacion de la camara se ejecute si ya estoy encima de un coche que no sea carrera rapida
        if (!fovAcercado)
        {
            while (t < 1)
            {
                t += Time.deltaTime * 2;

                if (t > 1)
                    t = 1;

                camaraGO.transform.position = new Vector3(Mathf.Lerp(numeroInicial, numeroFinal, curva.Evaluate(t)), camaraGO.transform.position.y, camaraGO.transform.position.z);
                yield return null;
            }
        }
    }

    private Coroutine corutinaFov;
    private Coroutine corutinaMovimientoCamara;

    private void AcercarFOV()
    {
        if (!estoyMenuTK)
        {
            corutinaFov = StartCoroutine(AnimacionFov(false));
        }
        else
        {
            if (managerUI && managerUI.estoyEscogiendoCocheCarreraRapida)
                corutinaFov = StartCoroutine(AnimacionFov(false));
        }


        if (!plataformaActual) plataformaActual = EncontrarPlataforma(GameManager.instance.DimeMiCoche());


        corutinaMovimientoCamara = StartCoroutine(AnimacionMovimientoCamara(camaraGO.transform.position.x, plataformaActual.puntoCamara.position.x));

        fovAcercado = true;
    }
    private void AlejarFOV()
    {
        if (corutinaFov != null) StopCoroutine(corutinaFov);
        if (corutinaMovimientoCamara != null) StopCoroutine(corutinaMovimientoCamara);

        if (!estoyMenuTK)
        {
            camara.fieldOfView = 90;
        }
        else
        {
            if (managerUI.estoyEscogiendoCocheCarreraRapida) camara.fieldOfView = 90;
            return;
        }
    }


    public void actualizarPivotCabeza()
    {
        string nombreCocheUltra = ((Coches)numeroCoche).ToString();
        posicionCabeza.position = raizCochesRecreativa.transform.Find(nombreCocheUltra + "-VolanteDios(Clone)/Offset/helper-conduccion").position;
    }

    public void ActualizarAccesoriosVolanteDios()
    {
        if (esPantallaTutorial)
            return;

        ManagerNuevaPantallaTaller manager = managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>();
        bool[] accesorios = new bool[5];

        for (int i = 0; i < 5; i++)
        {
            accesorios[i] = Progreso.DataController.instance.AccesorioMontadoPorDefecto(
                manager.DimeNumeroDeAccesorioEnFuncionDeLaCasilla(i + 1));
        }

        managerUI.mejorasTaller.personalizarAccesoriosCoche(
            volanteDios.cocheInstanciadoEnMenu,
            accesorios[0], accesorios[1], accesorios[2], accesorios[3], accesorios[4], true);

        volanteDios.cocheInstanciadoEnMenu.GetComponent<PintorDeCoche>().PonerMaterialConNumero(
            accesorios, managerUI.playerProgreso.GetRango(), true);
    }

    public void ActualizaCoche()
    {

        if (!cocheCambiado)
        {
            if (volanteDios.cocheInstanciadoEnMenu)
                Destroy(volanteDios.cocheInstanciadoEnMenu.gameObject);

            Coches cocheActual = (Coches)numeroCoche;

            volanteDios.PonerCambiarCocheRecreativa(cocheActual);
            cocheCambiado = true;

            if (!esPantallaTutorial)
                actualizarPivotCabeza();
        }

    }


    private IEnumerator AnimacionFov(bool subiendo)
    {
        float t = 0;

        float fovInicial = 0;
        float fovFinal = 0;

        if (subiendo)
        {
            fovInicial = 60;
            fovFinal = 90;
        }
        else
        {
            fovInicial = 90;
            fovFinal = 60;
        }

        while (t < 1)
        {
            t += Time.deltaTime * 2;

            if (t > 1)
                t = 1;

            camara.fieldOfView = Mathf.Lerp(fovInicial, fovFinal, curva.Evaluate(t));
            yield return null;
        }
    }


    public void ElegirCoche()
    {
        numeroCoche = (int)nombreCoche;

        if (esPantallaTutorial)
        {
            if(PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
            {
                numeroCoche = (int)Coches.F1_Caballino;
            }
            else if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 1)
            {
                numeroCoche = (int)Progreso.PlayerProgreso.instance.TipoDeCocheConEsteCodigo(Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]);
                Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeCodigo(Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]);
            }
        }
        
        if (estoyMenuTK)
        {

            if (estoyCarreraRapida)
            {
                Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador(numeroCoche, false, true);
            }
            else
            {
                if (Progreso.PlayerProgreso.instance.cochesDesbloqueados.Contains(Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(nombreCoche.ToString())))
                {
                    Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador(numeroCoche);
                }
            }
        }
        else
        {
            Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador(numeroCoche);
        }

        yaHeElegidoCoche = true;

        CambiarMaterialJugadorYReproduceSonidoEquipo(numeroCoche);
    }

    public string QuePlataformaTengoDelanteAhora()
    {
        Physics.Raycast(camaraGO.transform.position, puntoRaycast.forward, out hit);



        if (hit.transform != null)
        {

            if (hit.transform.gameObject.CompareTag("PlataformaMenu"))
            {
                return hit.transform.gameObject.GetComponent<PlataformaMenu>().cocheAInstanciar.name;
            }
        }

        return "ninguna";
    }

    void DefinirEstadoDelJugador(bool movimiento)
    {

        if ((Mathf.Abs(accionesJugador.movimientoEnUI.x) > 0.1f && puedoMoverme && (!managerUI.pantallaTaller.gameObject.activeInHierarchy || (managerUI.controladorCursores.botonAcual.noSoyFlecha || managerUI.controladorCursores.botonAcual.botonFlechas))) && movimiento)
        {

            //se ha movido a la derecha - se ha movido a la izquierda
            ultimaDireccionHaSidoDerecha = accionesJugador.movimientoEnUI.x > 0 ? true : false;


            bool movIzqEnBmw = !ultimaDireccionHaSidoDerecha && ultimaPlataformaAlQueHeEntrado == "Bmw";
            bool MovDerEnMercedes = ultimaDireccionHaSidoDerecha && ultimaPlataformaAlQueHeEntrado == "MercedesAMG";


            //si estoy en carrera rapida, ver el coche escogido
            if (ManagerCarreraRapida && ManagerCarreraRapida.gameObject.activeSelf)
                ManagerCarreraRapida.movDerecha = ultimaDireccionHaSidoDerecha;

            //si esto activo el taller, entonces tendre que hacer algo parecido
            if (pantallaTaller && pantallaTaller.gameObject.activeSelf)
            {

                if (ultimaDireccionHaSidoDerecha && direccion != 1)
                {
                    pantallaTaller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(false);
                    direccion = 1;

                }
                else if (!ultimaDireccionHaSidoDerecha && direccion != -1)
                {
                    pantallaTaller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(false);
                    direccion = -1;
                }
            }

            if (!movIzqEnBmw && !MovDerEnMercedes)
            {
                estadoActual = Estado.Moviendose; //moviendome horizontal
            }
            else
            {
                accionesJugador.movimientoEnUI.x = 0;
            }
        }
        else if (Mathf.Abs(accionesJugador.movimientoEnUI.x) < 0.1f && timerDeEscogerActual > 0 && puedoMoverme)
        {

            direccion = 0;
            if (estadoActual == Estado.Moviendose)
            {
                //me pongo aqui para cuando acabemos de movernos en horizontal,
                //lo hago de esta forma para tener siempre el efecto de animacion de las luces parpadeando dependiendo de
                //si estoy dentro o fuera de la plataforma,teniendo asi esto separado del input

                string plataformaQueHayDelante = QuePlataformaTengoDelanteAhora();

                //asegurarme de que no es un caso tan especifico
                if (ultimaPlataformaAlQueHeEntrado == plataformaQueHayDelante)
                {
                    if (!ultimaDireccionHaSidoDerecha && plataformaQueHayDelante == "Bmw") estadoActual = Estado.Parado;
                    else if (ultimaDireccionHaSidoDerecha && plataformaQueHayDelante == "MercedesAMG") estadoActual = Estado.Parado;
                    else accionesJugador.movimientoEnUI.x = ultimaDireccionHaSidoDerecha ? 1 : -1;
                }
                else
                {
                    ultimaPlataformaAlQueHeEntrado = plataformaQueHayDelante;
                    estadoActual = Estado.Parado;
                }

            }

        }
        else if (timerDeEscogerActual <= 0)
            estadoActual = Estado.Quieto; //me he quedado quieto el tiempo suficiente - puedo elegir coche
    }


    private void MovimientoHorizontal()
    {
        if (camaraGO.transform.position.x + accionesJugador.movimientoEnUI.x <= puntoA.position.x && camaraGO.transform.position.x + accionesJugador.movimientoEnUI.x >= puntoB.position.x)
        {
            camaraGO.transform.position = new Vector3(
       camaraGO.transform.position.x + accionesJugador.movimientoEnUI.x * Time.deltaTime * velocidadDeMovimientoHorizontal,
       camaraGO.transform.position.y,
       camaraGO.transform.position.z);
        }
        else if (camaraGO.transform.position.x + accionesJugador.movimientoEnUI.x < puntoB.position.x)
        {
            camaraGO.transform.position = new Vector3(puntoB.position.x, camaraGO.transform.position.y,
                camaraGO.transform.position.z);
        }
        else if (camaraGO.transform.position.x + accionesJugador.movimientoEnUI.x > puntoA.position.x)
        {
            camaraGO.transform.position = new Vector3(puntoA.position.x, camaraGO.transform.position.y,
                camaraGO.transform.position.z);
        }




    }

    public void EncenderApagarCamara(bool estado)
    {
        if (!camara) camara = camaraGO.GetComponent<Camera>();

        camara.enabled = estado;

       

    }


    private void AccionJugador()
    {
        //no te mueves? te cuento cuanto llevas aqui quieto
        if (estadoActual == Estado.Parado)
        {
            timerDeEscogerActual -= Time.deltaTime;
            meHeMovido = false;
        }


        if (estadoActual == Estado.Moviendose)
        {
            yaHeElegidoCoche = false;

            if (!meHeMovido)
            {
                plataformaActual.animacionesPersonaje.SoyDesEscogido();
                AlejarFOV();
                fovAcercado = false;
                cocheCambiado = false;
                BajarUnaPlataforma();

                meHeMovido = true;

            }

            timerDeEscogerActual = tiempoQueElJugadorTieneQueQuedarseQuietoParaEscogerCoche;
            MovimientoHorizontal();
        }

        if (estadoActual == Estado.Quieto)
        {
            meHeMovido = false;
            //cae un ray magico que te dice en que plataforma estas ahora mismo
            Physics.Raycast(camaraGO.transform.position, puntoRaycast.forward, out hit);


            if (hit.transform && hit.transform.gameObject.CompareTag("PlataformaMenu"))
            {
                plataformaActual = hit.transform.gameObject.GetComponent<PlataformaMenu>();
                puntoCamaraAlQueMoverse = plataformaActual.puntoCamara;
                nombreCoche = plataformaActual.tipoDeCoche;

                //hago que esa plataforma suba
                SubirUnaPlataforma();

                //si estoy en el tuturial, borro todas las demas plataformas
                if (esPantallaTutorial)
                {
                    PlataformaMenu[] plataformasDelureles = plataformaActual.transform.parent.GetComponentsInChildren<PlataformaMenu>();
                    for (int i = 0; i < plataformasDelureles.Length; i++)
                    {

                        if (plataformaActual != plataformasDelureles[i])
                        {
                            Destroy(plataformasDelureles[i].gameObject);
                        }
                    }
                }

                estadoActual = Estado.EnUnCoche;

                //en cuanto se mueve de coche se actualizan las cosas
                if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy)
                {
                    pantallaTaller.Actualizar();
                }
                //actualizar los accesorios cada vez que cambio de coches
                ActualizarAccesoriosVolanteDios();

                timerDeEscogerActual = 1f;
            }
            else
            {
                moviendomeAPunto = false;
            }

        }

        if (estadoActual == Estado.EnUnCoche)
        {
            meHeMovido = false;
            plataformaActual.animacionesPersonaje.SoyEscogido();

            if (!yaHeElegidoCoche)
            {
                if (!pantallaTaller || !pantallaTaller.enCorutinaEnable)
                {
                    ElegirCoche();

                }

                if (juegoVR)
                {
                    cocheCambiado = false;
                    ActualizaCoche();
                }
            }



            if (!fovAcercado)
            {
                AcercarFOV();
            }

           

            if (AccionesJugador.instance.aceptar || Input.GetKeyDown(KeyCode.Return))
            {

                if (!cargandoEscena && !estoyMenuTK)
                {
                    cargandoEscena = true;

                    StartCoroutine(CargarEscana());
                }




            }
        }


    }

    public void SubirUnaPlataforma()
    {
        platafomaArriba = false;
        plataformaActual.SubirPlataforma();
    }

    public void BajarUnaPlataforma()
    {
        platafomaArriba = false;
        plataformaActual.BajarPlataforma();
    }

    
    bool cargandoEscena = false;
    private IEnumerator CargarEscana()
    {

        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);

        nombreCoche = plataformaActual.tipoDeCoche;

        Destroy(GameManager.instance.gameObject);

        yield return null;

        LoadingCamera.instance.CargarEscena("Inicio");
    }


    private WaitForSeconds esperaReiniciarIKS = new WaitForSeconds(.1f);

    private IEnumerator reiniciarIKSManos()
    {
        for (int i = 0; i < limbsIKManos.Length - 1; i++)
        {
            limbsIKManos[i].SetActive(false);
        }

        yield return esperaReiniciarIKS;


        (limbsIKManos[2].GetComponent<LimbIK>() as LimbIK).solver.target = cabeza.Find("helper-ik-cabeza");
        yield return esperaReiniciarIKS;
        for (int i = 0; i < limbsIKManos.Length - 1; i++)
        {
            limbsIKManos[i].SetActive(true);
        }
    }

    private void CambiarEscenaEnFuncionDeSiEsVRONo()
    {
        for (int i = 0; i < cosasQueEliminarSiNoEsVR.Length; i++)
        {
            Destroy(cosasQueEliminarSiNoEsVR[i]);
        }
    }

    /// <summary>
    /// Encuentra la plataforma en el array de Plataformas, para instanciar el jugador
    /// </summary>
    /// <param name="tipo"></param>
    /// <returns></returns>
    public PlataformaMenu EncontrarPlataforma(Coches tipo)
    {
        for (int i = 0; i < plataformas.Length; i++)
        {
            if (plataformas[i].tipoDeCoche == tipo)
            {
                return plataformas[i];
            }
        }
        return null;
    }
    

    private void Awake()
    {
        LanguageManager.instance.fuenteOccidental = riffic;
        camara = camaraGO.GetComponent<Camera>();
    }


 
    private void InstanciarPlayerSegunPlataforma()
    {
        GameObject PlayerPlataforma = null;

        GameManager.instance.plataforma = Config.plataforma;


        if (Config.juegoSinVR && esPantallaTutorial)
        {
            posicionCabeza = posicionCabezaNoVR;
        }


        switch (GameManager.instance.plataforma)
        {
            case GameManager.PlataformaJuego.SteamVR:
                string nombrePrefab = "PlayerSteam";
                PlayerPlataforma = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombrePrefab);
                break;

            case GameManager.PlataformaJuego.Oculus:
                PlayerPlataforma = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerOpenVR");
                break;

            case GameManager.PlataformaJuego.PS4:
                PlayerPlataforma = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerPS4");
                break;

            case GameManager.PlataformaJuego.Ios:
                PlayerPlataforma = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerIOS");
                break;
        }

        PlayerPlataforma.transform.localScale = Vector3.one;
        cabeza = PlayerPlataforma.transform.Find("Camera (eye)");

        if (!cabeza)
            cabeza = PlayerPlataforma.transform.Find("Camera (head)/Camera (eye)");

        GameManager.instance.tCabeza = cabeza;

        if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
        {
            cabeza.GetComponent<VolumetricFog>().enabled = false;
        }

        if (!estoyEnMenuDefinitivo)
        {
            cabeza.GetComponent<VolumetricFog>().enabled = false;  
        }

        RecolocarCamara(true);


        var pilotoEnRecreativa = volanteDios.transform.GetChild(0).GetComponent<PilotoEnRecreativa>();

        if (!esPantallaTutorial)
        {
            if (Config.configInput == Config.ConfigsInput.Sensores || 
                Config.configInput == Config.ConfigsInput.VolanteSensor || 
                Config.configInput == Config.ConfigsInput.SensorTeclado)
            {
                GameObject lasser = GameObject.Find("Laser");
                lasser.transform.SetParent(pilotoEnRecreativa.manoDerecha);
                lasser.transform.localPosition = new Vector3(0.066f, 0.256f, -0.017f);
                lasser.transform.localEulerAngles = new Vector3(-100, 10, -10);
            }
        }

        pilotoEnRecreativa.player = PlayerPlataforma.transform;


    }

    

    public Coches DameMiCocheEnFuncionDelNombre(string nombreCoche)
    {
        return (Coches)System.Enum.Parse(typeof(Coches), nombreCoche);
    }

    private IEnumerator Start()
    {
        InstanciarPlayerSegunPlataforma();

        if (!esPantallaTutorial)
        {
            posicionCabeza = volanteDios.posicionCabeza;
        }

        if (Config.juegoSinVR)
        {
            juegoVR = false;
            for (int i = 0; i < meshesManos.Length; i++)
            {
                meshesManos[i].transform.parent = null;
            }

            for (int i = 0; i < cosasQueEliminarSiNoEsVR.Length; i++)
            {
                Destroy(cosasQueEliminarSiNoEsVR[i]);
            }
        }
        else
        {
            StartCoroutine(reiniciarIKSManos());
            juegoVR = true;
        }





        plataformas = plataformaPadre.GetComponentsInChildren<PlataformaMenu>();

        _audio = GetComponent<AudioSource>();

        accionesJugador = AccionesJugador.instance;

        if (esPantallaTutorial)
        {
            if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
            {
                PersistentDataManager.SetInt("CochePersonalCarreraRapida", (int)DameMiCocheEnFuncionDelNombre("F1_Caballino"));
                numeroCoche = (int)DameMiCocheEnFuncionDelNombre("F1_Caballino");
            }
            else
            {
                numeroCoche = PersistentDataManager.GetInt("CochePersonal",Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]);
            }
            
        }
        else
        {
            numeroCoche = PersistentDataManager.GetInt("CochePersonal",Progreso.PlayerProgreso.instance.cochesDesbloqueados[0]);
        }
            



        Coches cocheNuevo = (Coches)numeroCoche;



        if (esPantallaTutorial)
        {

            
            if (!plataformaActual) plataformaActual = EncontrarPlataforma(cocheNuevo);
            
            PlataformaMenu[] plataformasDelureles = plataformaActual.transform.parent.GetComponentsInChildren<PlataformaMenu>();
            
            for (int i = 0; i < plataformasDelureles.Length; i++)
            {

                if (plataformaActual != plataformasDelureles[i])
                {
                    Destroy(plataformasDelureles[i].gameObject);
                }
            }
        }

        yield return null;
        puntoA = transform.Find("PuntoA");
        puntoB = transform.Find("PuntoB");
        puntoRaycast = transform.Find("PuntoRaycast");

        volanteDios.PonerCambiarCocheRecreativa(cocheNuevo);

        yield return WaitsForCorutines.dameEspera(.2f);



        camaraGO.transform.position = new Vector3(plataformaActual.transform.position.x, 
            camaraGO.transform.position.y,
            camaraGO.transform.position.z);

        ultimaPlataformaAlQueHeEntrado = QuePlataformaTengoDelanteAhora();

            RecolocarCamara(true);

        cargandoEscena = false;
        if (esPantallaTutorial)
        {
            //cae un ray magico que te dice en que plataforma estas ahora mismo
            Physics.Raycast(camaraGO.transform.position, puntoRaycast.forward, out hit);


            if (hit.transform.gameObject.CompareTag("PlataformaMenu"))
            {
                plataformaActual = hit.transform.gameObject.GetComponent<PlataformaMenu>();
                puntoCamaraAlQueMoverse = plataformaActual.puntoCamara;
                nombreCoche = plataformaActual.tipoDeCoche;

                //hago que esa plataforma suba
                SubirUnaPlataforma();

                estadoActual = Estado.EnUnCoche;


                timerDeEscogerActual = 1f;
            }
            else
            {
                moviendomeAPunto = false;
            }

        }
       
        AcercarFOV();

        if (managerUI)
        {

            managerUI.selectorCoche.estadoActual = Estado.EnUnCoche;
        }

        CambiarMaterialJugadorYReproduceSonidoEquipo(numeroCoche);

        CargarTutorialControles();

        yield return WaitsForCorutines.dameEspera(1);

        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1);


        if(GameManager.instance.plataforma == GameManager.PlataformaJuego.Ios && esPantallaTutorial)
        {
            cabeza.GetComponent<FlareLayer>().enabled = true;
            Camera playerIOScamera = cabeza.GetComponent<Camera>();
            playerIOScamera.cullingMask = -1;
            playerIOScamera.clearFlags = CameraClearFlags.Skybox;
            playerIOScamera.backgroundColor = Color.blue;
            cabeza.parent.gameObject.SetActive(true);
        }

    }

    private Sprite fondo;
    public TutorialControles tutorialControles;

    void CargarTutorialControles()
    {
        string RutaFondo = "FondosEscogerControl/";

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            RutaFondo += "assigns_CONTROLS_mobile";
        }
        else
        {
            switch (Config.configInput)
            {
                case Config.ConfigsInput.Mando:

                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                    {
                        RutaFondo += "MANDOS/STEAM";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                    {
                        RutaFondo += "MANDOS/SWITCH";
                    }
                    else {
                        RutaFondo += "MANDOS/XBOX";
                    }

                    break;

                case Config.ConfigsInput.Sensores:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        RutaFondo += "INDEX/INDEX_only";
                    }

                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        RutaFondo += "WMR/WMR_only";
                    }

                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        RutaFondo += "VIVE/VIVE_only";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        RutaFondo += "COSMOS/COSMOS_only";
                    }
                    else
                    {
                        RutaFondo += "Oculus/Oculus_only";
                    }

                    break;


                case Config.ConfigsInput.SensorTeclado:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        RutaFondo += "INDEX/INDEX_keyboard";
                    }

                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        RutaFondo += "WMR/WMR_KEYBOARD";
                    }

                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        RutaFondo += "VIVE/VIVE_KEYBOARD";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        RutaFondo += "COSMOS/COSMOS_keyboard";
                    }
                    else
                    {
                        RutaFondo += "Oculus/Oculus_KEYBOARD";
                    }

                    break;
                case Config.ConfigsInput.teclado:
                    RutaFondo += "keyboard_only";
                    break;
                case Config.ConfigsInput.Volante:
                    RutaFondo += "Volante_Only";
                    break;

                case Config.ConfigsInput.VolanteSensor:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        RutaFondo += "INDEX/INDEX_WHEEL";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        RutaFondo += "WMR/WMR_WHEEL";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        RutaFondo += "VIVE/VIVE_WHEEL";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                    {
                        RutaFondo += "wheel_tracker";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        RutaFondo += "COSMOS/COSMOS_WHEEL";
                    }
                    else
                    {
                        RutaFondo += "Oculus/Oculus_WHEEL";
                    }

                    break;


                case Config.ConfigsInput.Rudder:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        RutaFondo += "INDEX/INDEX_RUDDER";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        RutaFondo += "WMR/WMR_RUDDER";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        RutaFondo += "VIVE/VIVE_RUDDER";
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        RutaFondo += "COSMOS/COSMOS_RUDDER";
                    }
                    else
                    {
                        RutaFondo += "Oculus/Oculus_RUDDER";
                    }
                    break;
            }
        }
        

        fondo = Resources.Load<Sprite>(RutaFondo);

        if (fondo == null)
        {
            fondo = Resources.Load<Sprite>("FondosEscogerControl/FondoLimpio");
        }

        Image pintatutorial = null;



        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            pintatutorial = tutorialControles.panel_movil.transform.GetChild(0).GetComponent<Image>();
        }
        else
        {
            switch (Config.configInput)
            {
                case Config.ConfigsInput.Mando:

                    if(InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                    {
                        pintatutorial = tutorialControles.panelMando_steam.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                    {
                        pintatutorial = tutorialControles.panelMando_Switch.transform.GetChild(0).GetComponent<Image>();
                    }
                    else
                    {
                        pintatutorial = tutorialControles.panelMando_Xbox.transform.GetChild(0).GetComponent<Image>();
                    }
                      

                    break;

                case Config.ConfigsInput.Sensores:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        pintatutorial = tutorialControles.panelIndex_only.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        pintatutorial = tutorialControles.panelWMR_only.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        pintatutorial = tutorialControles.panelVive_Only.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        pintatutorial = tutorialControles.panelCosmos_only.transform.GetChild(0).GetComponent<Image>();
                    }
                    else
                    {
                        pintatutorial = tutorialControles.panelOculus_only.transform.GetChild(0).GetComponent<Image>();
                    }

                    break;


                case Config.ConfigsInput.SensorTeclado:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        pintatutorial = tutorialControles.panleIndex_teclado.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        pintatutorial = tutorialControles.panelWMR_Teclado.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        pintatutorial = tutorialControles.panelVive_teclado.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        pintatutorial = tutorialControles.panelCosmos_teclado.transform.GetChild(0).GetComponent<Image>();
                    }
                    else
                    {
                        pintatutorial = tutorialControles.panelOculus_teclado.transform.GetChild(0).GetComponent<Image>();
                    }

                    break;
                case Config.ConfigsInput.teclado:
                    pintatutorial = tutorialControles.panelTeclado.transform.GetChild(0).GetComponent<Image>();
                    break;
                case Config.ConfigsInput.Volante:
                    pintatutorial = tutorialControles.panelVolante.transform.GetChild(0).GetComponent<Image>();
                    break;

                case Config.ConfigsInput.VolanteSensor:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        pintatutorial = tutorialControles.PanelIndex_Volante.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        pintatutorial = tutorialControles.panelWMR_volante.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        pintatutorial = tutorialControles.panelVive_volante.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                    {
                        pintatutorial = tutorialControles.panelTrackervolante.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        pintatutorial = tutorialControles.PanelCosmos_Volante.transform.GetChild(0).GetComponent<Image>();
                    }
                    else
                    {
                        pintatutorial = tutorialControles.PanelOculus_Volante.transform.GetChild(0).GetComponent<Image>();
                    }

                    break;


                case Config.ConfigsInput.Rudder:
                    if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                    {
                        pintatutorial = tutorialControles.panelIndex_Rudder.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                    {
                        pintatutorial = tutorialControles.panelWMR_rudder.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                    {
                        pintatutorial = tutorialControles.panelVive_rudder.transform.GetChild(0).GetComponent<Image>();
                    }
                    else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                    {
                        pintatutorial = tutorialControles.panelCosmos_rudder.transform.GetChild(0).GetComponent<Image>();
                    }
                    else
                    {
                        pintatutorial = tutorialControles.panelOculus_rudder.transform.GetChild(0).GetComponent<Image>();
                    }
                    break;
            }
        }
            
        if (pintatutorial)
        {
            pintatutorial.sprite = fondo;
        }
        




    }

    public bool enPantallaDeSeleccionDeCoche;
    public bool noMover;
    
    // Update is called once per frame
    void Update()
    {
        if (accionesJugador.recolocarCamaraUp || AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas)
        {
            RecolocarCamara(true);
        }

        if (!esPantallaTutorial && enPantallaDeSeleccionDeCoche)
        {
            //esto sirve para que si estoy moviendome en una direccion en un coche  me vaya a la otra puerta
            bool restriccion = !noMover && !managerUI.controladorCursores.enBarraSuperior && platafomaArriba;
            DefinirEstadoDelJugador(restriccion);

            AccionJugador();

            //PAra ver si el Jugador se mueve 
            if (!esPantallaTutorial && ((Mathf.Abs(accionesJugador.movimientoEnUI.x) > 0.1f && puedoMoverme)) && restriccion) AlejarFOV();
 
        }

    }


    public bool noPuedoMovermePorqueVengoDeRecibirRegalo;
    private bool meHeMovido;
    public bool platafomaArriba = false;

    private WaitForSeconds esperaCambioRapido = new WaitForSeconds(1);
    private int direccion;

    private float DameXCamaraEnFuncionDelCoche(Coches nombreCoche)
    {
        if (!pantallaTaller) return -1.0f;

        for (int i = 0; i < pantallaTaller.plataformasTaller.Length; i++)
        {
            if (nombreCoche == pantallaTaller.plataformasTaller[i].tipoDeCoche)
            {
                return pantallaTaller.plataformasTaller[i].transform.position.x;
            }
        }

        return -1;
    }
    public void ForzarCoche(Coches cocheNuevo, bool carreraRapida=false)
    {
        if (gameObject && gameObject.activeInHierarchy)
            StartCoroutine(ForzarCocheCorrutina(cocheNuevo, carreraRapida));
    }

    private WaitForSeconds espera = WaitsForCorutines.dameEspera(.2f);
    private IEnumerator ForzarCocheCorrutina(Coches cocheNuevo, bool carreraRapida=false)
    {
        
        volanteDios.PonerCambiarCocheRecreativa(cocheNuevo);
        
        camaraGO.transform.position = new Vector3(DameXCamaraEnFuncionDelCoche(cocheNuevo), camaraGO.transform.position.y, camaraGO.transform.position.z);


        yield return espera;


        ultimaPlataformaAlQueHeEntrado = QuePlataformaTengoDelanteAhora();
        RecolocarCamara(true);

        AcercarFOV();

        if (managerUI)
        {

            managerUI.selectorCoche.estadoActual = Estado.EnUnCoche;
        }

        cocheCambiado = false;
        numeroCoche = (int)cocheNuevo;
        ActualizaCoche();
        CambiarMaterialJugadorYReproduceSonidoEquipo(numeroCoche);
        
    }
}
