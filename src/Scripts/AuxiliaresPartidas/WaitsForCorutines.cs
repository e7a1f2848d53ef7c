using System.Collections.Generic;
using UnityEngine;

public static class WaitsForCorutines {
    static Dictionary<float, WaitForSeconds> esperas = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds dameEspera(float segundos) {
        WaitForSeconds espera;
        if (!esperas.TryGetValue(segundos, out espera)) {
            espera = new WaitForSeconds(segundos);
            esperas[segundos] = espera;
        }
        return espera;
    }
}
