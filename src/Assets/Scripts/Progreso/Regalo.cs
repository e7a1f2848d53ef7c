namespace Progreso
{
    // Un regalo de la lista de regalos (regalos.json) que se van entregando al completar misiones.
    [System.Serializable]
    public class Regalo
    {
        // El valor entero es el de ManagerPantallaFinalCarrera.EstadoBotonCarta; tipo - 1 es el reverso de su carta
        public enum TipoRegalo
        {
            Nada = 0,
            Coche = 1,
            Accesorio = 2,
            Claxon = 3,
            Derrape = 4,
            Circuito = 5,
            Rango = 6,
            Monedas = 7,
            Fusion = 8
        }

        public TipoRegalo tipo;
    }
}
