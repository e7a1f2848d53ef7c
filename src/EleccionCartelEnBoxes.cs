/*
 * Shows one team sign per pit. Each child of this object is a pit whose children are signs, and
 * Start flattens them into equiposCartel so that sign j of pit p sits at p × numcarteles + j.
 * AñadirCartel records a car's team for a pit and lights that team's sign, and EncontrarBox looks
 * up a car's pit from those records.
 */
using UnityEngine;

public class EleccionCartelEnBoxes : MonoBehaviour {
    
    public Transform[] pits;
    private Transform[] equiposCartel;
    private int numPits;
    private int numcarteles;
    private int numTotalCartelesEquipos;
    

    private Equipos[] equipos;

    // Use this for initialization
    void Start()
    {
        GameManager.instance.eleccionCartelEnBoxes = this;
        numPits = this.transform.childCount;
        numcarteles = this.transform.GetChild(0).childCount;
        // Assumes every pit has as many signs as the first one; otherwise the flattened indexes no
        // longer line up.
        numTotalCartelesEquipos = numPits * numcarteles;

        pits = new Transform[this.transform.childCount];
        equipos = new Equipos[this.transform.childCount];
        equiposCartel = new Transform[numTotalCartelesEquipos];

        int contTotalEquiposCartel = 0;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            pits[i] = this.transform.GetChild(i);
            for (int j = 0; j < pits[i].childCount; j++)
            {
                equiposCartel[contTotalEquiposCartel] = pits[i].GetChild(j);
                contTotalEquiposCartel += 1;
            }
            ApagarHijos(i);

            // Lights sign i of pit i, e.g. with 10 signs per pit, pit 2 shows index 2 × 10 + 2 =
            // 22.
            int hijoAEncender = i * numcarteles + i;
            equiposCartel[hijoAEncender].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// pos is 1-based, so pos 1 updates pit 0, and all of the pit's signs are switched off before
    /// the team's sign is lit.
    /// </summary>
    public void AñadirCartel(int pos, Transform coche)
    {
        ApagarHijos(pos-1);
        Equipos equ = GameManager.instance.gestorMejoras.DimeMiEquipo(coche.GetComponent<CochePhoton>().miTipoDeCoche);
        equipos[pos - 1] = equ;
        EncenderHijo(pos - 1, equ);
    }

    /// <summary>
    /// Te dice en que pit se aloja ese coche
    /// </summary>
    /// <param name="coche"></param>
    /// <returns></returns>
    public int EncontrarBox(Transform coche)
    {
        Equipos equ = GameManager.instance.gestorMejoras.DimeMiEquipo(coche.GetComponent<CochePhoton>().miTipoDeCoche);
        // Returns the first pit holding the same team; with no match it returns 0, the same result
        // as a match in pit 0.
        for(int i = 0; i < equipos.Length; i++)
        {
            if (equipos[i] == equ)
            {
                return i;
            }
        }
        return 0;
    }

    private void ApagarHijos(int pit)
    {
        // Pits above 7 are ignored, so only pits 0 to 7 are switched.
        if (pit > 7)
            return;

        int posInicial = pit * numcarteles;
        int posFinal = posInicial + numcarteles;
        for (int i = posInicial; i < posFinal; i++)
        {
            equiposCartel[i].gameObject.SetActive(false);
        }
    }

    private void EncenderHijo(int pit, Equipos cartel)
    {
        if (pit > 7)
            return;

        int posActual = pit * numcarteles;
        // Each team maps to a fixed offset from 0 to 9 inside the pit, and any other value keeps
        // offset 0.
        switch (cartel)
        {
            case Equipos.CaballinoTeam:
                posActual += 0;
                break;
            case Equipos.CamelTeam:
                posActual += 1;
                break;
            case Equipos.EagleTeam:
                posActual += 2;
                break;
            case Equipos.GallusTeam:
                posActual += 3;
                break;
            case Equipos.GrandToro:
                posActual += 4;
                break;
            case Equipos.GermanTeam:
                posActual += 5;
                break;
            case Equipos.MCAlien:
                posActual += 6;
                break;
            case Equipos.MiniToro:
                posActual += 7;
                break;
            case Equipos.OliveTeam:
                posActual += 8;
                break;
            case Equipos.SnakeTeam:
                posActual += 9;
                break;
        }

        equiposCartel[posActual].gameObject.SetActive(true);
    }
}
