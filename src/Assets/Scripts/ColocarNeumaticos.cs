#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;


public class ColocarNeumaticos : MonoBehaviour
{
    public GameObject prefabNeumatico1;
    public GameObject prefabNeumatico2;
    Transform nuevoPadre;
    [ContextMenu("GO"), ExecuteInEditMode]
    void CrearNeumaticos()
    {
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
