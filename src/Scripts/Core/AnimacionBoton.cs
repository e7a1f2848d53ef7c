using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for button animations. Subclasses supply focus, unfocus, the click coroutine and arrow
/// colouring.
/// </summary>
public abstract class AnimacionBoton : MonoBehaviour
{
    //caso si es un boton que modifica algo podria tener cada animacion unos valores dependiendo del caso que se le asigna
    public int caso;
    public abstract void AnimacionFocus(bool porRayo,bool esFlechaDerecha); 
    public abstract void AnimacionUnfocus();
    public abstract IEnumerator AnimacionClick();
    public abstract void FlechaColor(bool Derecha);
}
