using UnityEngine;

// Calidad grafica del juego: la guarda el menu de opciones y la aplican los objetos que dependen de ella.
public class ManagerCalidad : MonoBehaviour
{
    public static ManagerCalidad Instance;

    public enum Calidades
    {
        baja,
        media,
        alta,
        muyAlta
    }

    public Calidades calidadActual = Calidades.alta;

    [HideInInspector]
    public bool retrovisoresBuenos;

    [HideInInspector]
    public bool niebla;

    [HideInInspector]
    public bool particulasBuff;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        calidadActual = (Calidades)PersistentDataManager.GetInt("valorInicialCalidades", (int)calidadActual);
        AplicarCalidad();
    }

    public void AplicarCalidad()
    {
        QualitySettings.SetQualityLevel((int)calidadActual, true);
        retrovisoresBuenos = calidadActual >= Calidades.alta;
        niebla = calidadActual >= Calidades.alta;
        particulasBuff = calidadActual >= Calidades.media;
        PersistentDataManager.SetInt("valorInicialCalidades", (int)calidadActual);
    }
}
