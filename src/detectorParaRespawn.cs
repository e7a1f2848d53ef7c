/*
 * Counts the objects on the coche layer currently inside this trigger, adding one on enter and
 * removing one on exit; Start resets the count to 0.
 */
using UnityEngine;

public class detectorParaRespawn : MonoBehaviour
{
    [HideInInspector]
    public int cochesDentro;

    // Use this for initialization
    void Start()
    {
        cochesDentro = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            cochesDentro += 1;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            cochesDentro -= 1;
        }
    }
}
