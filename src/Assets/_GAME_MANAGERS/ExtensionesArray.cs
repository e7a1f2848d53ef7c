// Extensiones de los arrays que usa el GameManager para repartir coches y pilotos al azar.
public static class ExtensionesArray
{
    /// <summary>
    /// Baraja el array en su sitio (Fisher-Yates) con el Random de Unity, asi la semilla de la partida decide el orden.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        if (array == null) return;

        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T aux = array[i];
            array[i] = array[j];
            array[j] = aux;
        }
    }
}
