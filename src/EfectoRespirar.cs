/*
 * Makes the object pulse by growing or shrinking its scale uniformly by speed per second and
 * reversing at max and min, measured on the x axis. It starts by shrinking because aMas begins
 * false.
 */
using UnityEngine;

public class EfectoRespirar : MonoBehaviour
{
    public float max = 0.0065f;
    public float min = 0.0055f;
    public float speed = 0.02f;

    private bool aMas;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (transform.localScale.x > max && aMas)
        {
            aMas = false;
        }
        else if (transform.localScale.x < min && !aMas)
        {
            aMas = true;
        }


        if (aMas)
            transform.localScale += Vector3.one * Time.deltaTime * speed;
        else
            transform.localScale -= Vector3.one * Time.deltaTime * speed;
    }
}
