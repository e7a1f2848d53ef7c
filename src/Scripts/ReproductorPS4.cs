using UnityEngine;

// Componente del reproductor de videos de la television del circuito en PS4 (videoPlayerPS4_GO de TelevisionManager).
// TelevisionManager solo guarda la referencia; ningun codigo del juego usa miembros suyos.
public class ReproductorPS4 : MonoBehaviour
{
}
