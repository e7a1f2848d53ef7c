using System.Collections;
using UnityEngine;

// Sesion de la carrera online de espera: el master la crea como objeto de escena de Photon mientras se juega la carrera
// de espera. Cuando se acaba el tiempo de espera (o se llena la sala) y todos los jugadores tienen coche, cierra la sala
// y todos pasan a la carrera de verdad, que se carga de nuevo con sus vueltas. El GameManager la fuerza si tarda.
public class GameSession : Photon.PunBehaviour
{
    const string RPC_EmpezarCarrera = "EventoEmpezarCarreraTrasEspera";

    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f);
    Coroutine corEsperar;
    bool carreraEmpezada;

    void Awake()
    {
        if (GameManager.instance) GameManager.instance.gameSession = this;
    }

    void Start()
    {
        if (GameManager.instance && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            EmpezarFuncionEsperarALosJugadoresEnCarreraEspera();
        }
    }

    /// <summary>
    /// El master espera a los jugadores de la carrera de espera; se vuelve a llamar en el nuevo master si el anterior se va.
    /// </summary>
    public void EmpezarFuncionEsperarALosJugadoresEnCarreraEspera()
    {
        if (!PhotonNetwork.isMasterClient || carreraEmpezada) return;

        if (corEsperar != null) StopCoroutine(corEsperar);
        corEsperar = StartCoroutine(EsperarALosJugadores());
    }

    IEnumerator EsperarALosJugadores()
    {
        while (!carreraEmpezada && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            bool salaLlena = PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount >= Config.kJugadoresParaComenzarPartida;
            bool tiempoAcabado = GameManager.instance.tiempoEsperaOnline <= 0;

            if ((salaLlena || tiempoAcabado) && TodosLosJugadoresTienenCoche())
            {
                corEsperar = null;
                ForzarEmpezarCarrera();
                yield break;
            }
            yield return espera;
        }
        corEsperar = null;
    }

    bool TodosLosJugadoresTienenCoche()
    {
        foreach (PhotonPlayer jugador in PhotonNetwork.playerList)
        {
            if (jugador.ID == PhotonNetwork.player.ID) continue;

            PartidaSync.EstadoCliente estado;
            if (!GameManager.instance.datosClientes.TryGetValue(jugador.ID, out estado) || estado != PartidaSync.EstadoCliente.conCocheAsignado)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// El master cierra la sala y manda a todos empezar la carrera, esten o no todos preparados.
    /// </summary>
    public void ForzarEmpezarCarrera()
    {
        if (!PhotonNetwork.isMasterClient || carreraEmpezada) return;

        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
        }
        photonView.RPC(RPC_EmpezarCarrera, PhotonTargets.All);
    }

    [PunRPC]
    void EventoEmpezarCarreraTrasEspera()
    {
        if (carreraEmpezada) return;
        carreraEmpezada = true;

        if (corEsperar != null) StopCoroutine(corEsperar);

        GameManager.instance.carreraDeEspera = false;
        GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera);
        GameManager.instance.CargarEscenaCircuitoEInicializarPartida();
    }
}
