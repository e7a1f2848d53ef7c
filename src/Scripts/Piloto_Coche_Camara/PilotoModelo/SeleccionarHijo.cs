/*
 * Shows only the hijos entry at the given index and hides the rest; an index outside the array
 * hides them all.
 */
using UnityEngine;

public class SeleccionarHijo : MonoBehaviour
{
    [SerializeField] private GameObject[] hijos;

    public void Init(int activarHijoNum)
    {
        for(int i = 0; i < hijos.Length; i++)
        {
            if (i == activarHijoNum)
            {
                hijos[i].SetActive(true);
            }
            else
            {
                hijos[i].SetActive(false);
            }
        }
    }
}
