using System.Collections;
using UnityEngine;

// Zepelin que sobrevuela el circuito soltando bombas. Un misil o un powerup que le da lo rompe: explota en el punto
// del impacto, deja de recibir golpes, su mono deja de atacar y cae escorandose hacia ese lado hasta desaparecer.
public class Zepelin : MonoBehaviour
{
    // Version rota que se enseña al romperse (opcional)
    public GameObject zepelinRoto;
    public float tiempoCaida = 3f;
    public float alturaCaida = 40f;
    public float anguloCaida = 35f;

    [HideInInspector]
    public bool roto;

    public void Romperse(Vector3 puntoImpacto)
    {
        if (roto) return;
        roto = true;

        if (AssetsBundlesManager.instance)
        {
            GameObject explosion = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Explosion_V2");
            if (explosion) explosion.transform.position = puntoImpacto;
        }

        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            col.enabled = false;
        }

        // El mono de dentro deja de lanzar cosas
        foreach (MonoZepelin mono in GetComponentsInChildren<MonoZepelin>())
        {
            mono.StopAllCoroutines();
            mono.enabled = false;
        }

        if (zepelinRoto)
        {
            zepelinRoto.transform.SetParent(null);
            zepelinRoto.SetActive(true);
        }

        StartCoroutine(Caer(puntoImpacto));
    }

    IEnumerator Caer(Vector3 puntoImpacto)
    {
        Vector3 posInicial = transform.position;
        Quaternion rotInicial = transform.rotation;

        // Se escora hacia el lado del impacto
        float lado = Vector3.Dot(puntoImpacto - posInicial, transform.right) >= 0 ? -1f : 1f;
        Quaternion rotFinal = rotInicial * Quaternion.Euler(0, 0, anguloCaida * lado);

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / tiempoCaida;
            if (t > 1) t = 1;

            transform.position = posInicial + Vector3.down * alturaCaida * t * t;
            transform.rotation = Quaternion.Slerp(rotInicial, rotFinal, t);
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
