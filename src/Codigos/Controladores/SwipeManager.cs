using UnityEngine;
using UnityEngine.Events;

// Detecta deslizamientos del dedo en la pantalla tactil y avisa con onSwipeCompletado (lanzar powerups en el movil,
// pasar de coche en el garaje).
public class SwipeManager : MonoBehaviour
{
    public enum Swipes { None, Left, Right, Up, Down }

    // Total: toda la pantalla; ParcialIzquierda: sin la mitad izquierda, que es la de los controles de giro
    public enum Areas { Total, ParcialIzquierda }

    public Areas areasDeAccion = Areas.Total;

    // Recorrido minimo del dedo, en proporcion del alto de la pantalla
    public float distanciaMinima = 0.15f;

    public UnityEvent onSwipeCompletado = new UnityEvent();

    const int kMaxDedos = 10;

    [HideInInspector] public Swipes direction = Swipes.None;
    // Direccion normalizada del ultimo deslizamiento
    [HideInInspector] public Vector2 direccion;
    [HideInInspector] public Vector2[] fingerStart = new Vector2[kMaxDedos];
    [HideInInspector] public Vector2[] fingerEnd = new Vector2[kMaxDedos];
    // Dedo del ultimo deslizamiento (indice en fingerStart/fingerEnd)
    [HideInInspector] public int numSwipe;

    bool[] dedoValido = new bool[kMaxDedos];

    void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch toque = Input.GetTouch(i);
            int dedo = Mathf.Clamp(toque.fingerId, 0, kMaxDedos - 1);

            switch (toque.phase)
            {
                case TouchPhase.Began:
                    fingerStart[dedo] = toque.position;
                    fingerEnd[dedo] = toque.position;
                    dedoValido[dedo] = EstaEnElArea(toque.position);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    fingerEnd[dedo] = toque.position;
                    break;
                case TouchPhase.Ended:
                    fingerEnd[dedo] = toque.position;
                    if (dedoValido[dedo]) ComprobarSwipe(dedo);
                    dedoValido[dedo] = false;
                    break;
                case TouchPhase.Canceled:
                    dedoValido[dedo] = false;
                    break;
            }
        }
    }

    bool EstaEnElArea(Vector2 posicion)
    {
        if (areasDeAccion == Areas.ParcialIzquierda)
        {
            return posicion.x >= Screen.width * 0.5f;
        }
        return true;
    }

    void ComprobarSwipe(int dedo)
    {
        Vector2 recorrido = fingerEnd[dedo] - fingerStart[dedo];
        if (recorrido.magnitude < Screen.height * distanciaMinima) return;

        if (Mathf.Abs(recorrido.x) > Mathf.Abs(recorrido.y))
        {
            direction = recorrido.x > 0 ? Swipes.Right : Swipes.Left;
        }
        else
        {
            direction = recorrido.y > 0 ? Swipes.Up : Swipes.Down;
        }

        direccion = recorrido.normalized;
        numSwipe = dedo;
        onSwipeCompletado.Invoke();
    }
}
