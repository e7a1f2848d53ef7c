/*
 * Reports any collision of this hand to the ChocolateLenteja at the root of its hierarchy, if
 * there is one, by setting its colision flag.
 */
using UnityEngine;

public class ChocolateMano : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision != null)
        {
            if (transform.root.GetComponent<ChocolateLenteja>() != null)
            {
                transform.root.GetComponent<ChocolateLenteja>().colision = true;
            }
        }
    }
}
