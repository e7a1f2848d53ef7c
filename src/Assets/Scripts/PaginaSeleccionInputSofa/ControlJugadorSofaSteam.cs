using System.Collections;
using UnityEngine;
using Valve.VR;

// Controles de la escena del sofa con SteamVR: cada mando lleva un laser con el que se señala el control a elegir
// (C0..C6, rotaciones M/J/A/B, Btn_Atras) y el gatillo lo escoge. Con tracker y volante se muestran los pedestales:
// dejar el mando o tracker sobre uno durante unos segundos calibra la posicion de la mano y escoge esa mano.
public class ControlJugadorSofaSteam : ControlesJugadorSofa
{
    // Pedestales de calibracion de la escena del tracker
    public Transform pedestalDerecho, pedestalIzquierdo;
    // Tiempo que lleva un mando sobre cada pedestal
    public float tiempoConLaManoEnScannerDerecho, tiempoConLaManoEnScannerIzquierdo;
    const float maxTimeEscaneando = 3f;
    const float distanciaAlPedestal = 0.15f;

    ControladorSofaPc controladorSofa;
    SteamVR_ControllerManager controllerManager;
    SteamVR_TrackedObject mandoDerecho, mandoIzquierdo;
    bool exit;
    bool calibracionCompletada;

    IEnumerator Start()
    {
        // Indicamos que no están cogidos
        triggerSensorDer = false; triggerSensorIzq = false;

        controladorSofa = GetComponent<ControladorSofaPc>();
        if (goPlayer) controllerManager = goPlayer.GetComponent<SteamVR_ControllerManager>();
        if (controllerManager)
        {
            if (controllerManager.right) mandoDerecho = controllerManager.right.GetComponent<SteamVR_TrackedObject>();
            if (controllerManager.left) mandoIzquierdo = controllerManager.left.GetComponent<SteamVR_TrackedObject>();
        }

        yield return WaitsForCorutines.dameEspera(1f);

        // Iniciamos la corutina de chequeo de los laser
        StartCoroutine(CheckRaycasts());
    }

    void Update()
    {
        ActualizarMando(mandoDerecho, true);
        ActualizarMando(mandoIzquierdo, false);

        if (pedestalDerecho && pedestalIzquierdo && !calibracionCompletada)
        {
            ComprobarPedestales();
        }
    }

    void ActualizarMando(SteamVR_TrackedObject mando, bool derecho)
    {
        if (!mando || mando.index == SteamVR_TrackedObject.EIndex.None) return;

        // Al encenderse el mando le ponemos su laser
        if (derecho && !puntoLaserDerecho)
        {
            puntoLaserDerecho = CrearLaser(mando.transform);
            if (controladorSofa) controladorSofa.sensorDerechoDetectado = true;
        }
        else if (!derecho && !puntoLaserIzquierdo)
        {
            puntoLaserIzquierdo = CrearLaser(mando.transform);
            if (controladorSofa) controladorSofa.sensorIzquierdoDetectado = true;
        }

        SteamVR_Controller.Device dispositivo = SteamVR_Controller.Input((int)mando.index);
        if (dispositivo.GetPressDown(EVRButtonId.k_EButton_Axis1))
        {
            triggerSensorDer = derecho;
            triggerSensorIzq = !derecho;
        }
        if (dispositivo.GetPressDown(EVRButtonId.k_EButton_Grip))
        {
            cambioCamara = true;
        }
    }

    Transform CrearLaser(Transform mando)
    {
        Transform laser = null;
        if (controladorSofa && controladorSofa.prefabsMandos != null && controladorSofa.prefabsMandos.Length > 0 && controladorSofa.prefabsMandos[0])
        {
            GameObject modelo = Instantiate(controladorSofa.prefabsMandos[0]);
            modelo.transform.SetParent(mando);
            modelo.transform.localPosition = Vector3.zero;
            modelo.transform.localEulerAngles = Vector3.zero;
            laser = modelo.transform.Find("Model/Laser");
        }
        if (!laser)
        {
            laser = new GameObject("Laser").transform;
            laser.SetParent(mando);
            laser.localPosition = Vector3.zero;
            laser.localRotation = Quaternion.identity;
        }
        return laser;
    }

    // Control de los laser y los objetos seleccionados
    IEnumerator CheckRaycasts()
    {
        while (!exit)
        {
            bool volverDer = MirarLaser(puntoLaserDerecho, true);
            bool volverIzq = MirarLaser(puntoLaserIzquierdo, false);
            volver = volverDer || volverIzq;

            // Reseteamos trigger de coger objeto
            triggerSensorDer = false; triggerSensorIzq = false;
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
    }

    /// <summary>
    /// Mira a que apunta el laser y apunta el control señalado; devuelve si señala el boton de volver.
    /// </summary>
    bool MirarLaser(Transform laser, bool derecho)
    {
        if (!laser) return false;

        int tipo = -1;
        bool atras = false;
        RaycastHit hit;

        if (laser.gameObject.activeInHierarchy && Physics.Raycast(laser.position, laser.forward, out hit) && hit.transform)
        {
            string nombre = hit.transform.name;
            if (nombre.Length == 2 && nombre[0] == 'C' && nombre[1] >= '0' && nombre[1] <= '6')
            {
                tipo = nombre[1] - '0';
            }
            else
            {
                switch (nombre)
                {
                    case "M": rotacionSeleccionada = true; tipoDeRotacion = 2; tipo = 5; break;
                    case "J": rotacionSeleccionada = true; tipoDeRotacion = 1; tipo = 5; break;
                    case "A": tipoDeRotacion = 1; tipo = 23; break;
                    case "B": tipoDeRotacion = 2; tipo = 24; break;
                    case "Btn_Atras": atras = true; break;
                }
            }
        }
        else if (derecho)
        {
            tipoDeRotacion = 0;
        }

        if (derecho) tipoDeControlDer = tipo;
        else tipoDeControlIzq = tipo;

        return atras;
    }

    void ComprobarPedestales()
    {
        Transform mandoDer, mandoIzq;
        tiempoConLaManoEnScannerDerecho = TiempoEnPedestal(pedestalDerecho, tiempoConLaManoEnScannerDerecho, out mandoDer);
        tiempoConLaManoEnScannerIzquierdo = TiempoEnPedestal(pedestalIzquierdo, tiempoConLaManoEnScannerIzquierdo, out mandoIzq);

        if (tiempoConLaManoEnScannerDerecho >= maxTimeEscaneando)
        {
            CalibrarMano(pedestalDerecho, mandoDer, true);
        }
        else if (tiempoConLaManoEnScannerIzquierdo >= maxTimeEscaneando)
        {
            CalibrarMano(pedestalIzquierdo, mandoIzq, false);
        }
    }

    /// <summary>
    /// Suma tiempo si algun objeto seguido (mando o tracker) esta sobre el pedestal y lo enseña en su barra; si no, vuelve a cero.
    /// </summary>
    float TiempoEnPedestal(Transform pedestal, float tiempo, out Transform mandoEncima)
    {
        mandoEncima = null;
        Transform referencia = pedestal.Find("PuntoReferencia");
        if (!referencia) referencia = pedestal;

        if (controllerManager && controllerManager.objects != null)
        {
            foreach (GameObject objeto in controllerManager.objects)
            {
                if (objeto && objeto.activeInHierarchy && Vector3.Distance(objeto.transform.position, referencia.position) < distanciaAlPedestal)
                {
                    mandoEncima = objeto.transform;
                    break;
                }
            }
        }

        tiempo = mandoEncima ? tiempo + Time.deltaTime : 0f;

        Transform barra = pedestal.Find("DetectorVisual/Barra");
        if (barra)
        {
            Vector3 escala = barra.localScale;
            escala.y = Mathf.Clamp01(tiempo / maxTimeEscaneando);
            barra.localScale = escala;
        }
        return tiempo;
    }

    /// <summary>
    /// Guarda el offset de la mano respecto al objeto seguido que esta en el pedestal y escoge esa mano.
    /// </summary>
    void CalibrarMano(Transform pedestal, Transform mando, bool derecha)
    {
        if (!mando) return;
        calibracionCompletada = true;

        Transform manoMenu = pedestal.Find("OffsetManoMenu");
        Transform manoJuego = pedestal.Find("OffsetManoJuego");
        if (manoMenu)
        {
            PlayerSteamVR.posicionOffsetMenuTracker = mando.InverseTransformPoint(manoMenu.position);
            PlayerSteamVR.rotacionOffsetMenuTracker = (Quaternion.Inverse(mando.rotation) * manoMenu.rotation).eulerAngles;
        }
        if (manoJuego)
        {
            PlayerSteamVR.posicionOffsetJuegoTracker = mando.InverseTransformPoint(manoJuego.position);
            PlayerSteamVR.rotacionOffsetJuegoTracker = (Quaternion.Inverse(mando.rotation) * manoJuego.rotation).eulerAngles;
        }

        triggerSensorDer = true;
        Config.modoZurdo = !derecha;
    }

    void OnDisable()
    {
        exit = true;
    }
}
