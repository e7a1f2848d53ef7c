namespace Progreso
{
    // Un tipo de mision del catalogo tiposMisiones.json: su numero, el texto (la N se cambia por el parametro de la mision) y la ayuda.
    [System.Serializable]
    public class TipoMision
    {
        public int tipo;
        public string descripcion = "";
        public string ayuda = "";
        public string parametro = "";
    }
}
