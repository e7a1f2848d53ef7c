/*
 * Forwards its Lanzado call to the MonoZepelin on the parent, which releases a bomb.
 */
using UnityEngine;

public class MonoZepelinLanzarAnim : MonoBehaviour
{

    MonoZepelin mono;

    void Start()
    {
        mono = ((transform.parent).GetComponent<MonoZepelin>());
    }

    public void Lanzado()
    {
        mono.FinAnimLanzar();
    }

}
