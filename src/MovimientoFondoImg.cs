/*
 * Cycles a RawImage through an array of background textures and pulses its alpha between 0.2 and
 * 0.8. Each time the object is enabled, it moves to the next texture. When a ManagerMenu instance
 * exists, the pulse value lives in its shared alphaFondo, so each new background continues the
 * same fade. Without one, a local value driven by unscaled time is used instead. OnEnable sets the
 * texture and starting alpha, and Update advances the value at 0.2 per second, reversing at 0 and
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovimientoFondoImg : MonoBehaviour
{
    public RawImage fondoImg;
    public Texture[] fondos;

    /// <summary>
    /// Starting at 100 means the first OnEnable increments to 101, which wraps to index 0 for any
    /// array of up to 101 textures.
    /// </summary>
    int indexImagenFondo = 100;
    float suma;
    int mult = 1;
    bool primera = true;

    private void OnEnable()
    {
        if (fondos.Length != 0)
        {
            indexImagenFondo++;
            if (indexImagenFondo >= fondos.Length)
            {
                indexImagenFondo = 0;
            }

            fondoImg.texture = fondos[indexImagenFondo];

            suma = 0;
            mult = 1;
            primera = true;

            Color col = fondoImg.color;
            if (ManagerMenu.instance)
            {
                col.a = ManagerMenu.instance.alphaFondo;
                suma = col.a;
            }
            else
            {
                col.a = 0;
            }
            fondoImg.color = col;

        }   
    }

    // Update is called once per frame
    void Update()
    {
        Color col = fondoImg.color;
        float valor;
        if (ManagerMenu.instance)
        {
            if (primera)
            {
                suma += Time.deltaTime * 0.2f * mult;
                if (suma >= 1 && mult > 0 || suma <= 0 && mult < 0)
                {
                    mult *= -1;
                }
                if ( suma - 0.2f < ManagerMenu.instance.alphaFondo && suma + 0.2f > ManagerMenu.instance.alphaFondo)
                {
                    primera = false;
                }
                else
                {
                    return;
                }
            }

            ManagerMenu.instance.alphaFondo += Time.deltaTime * 0.2f * mult;
            valor = ManagerMenu.instance.alphaFondo;
        }
        else
        {
            suma += Time.unscaledDeltaTime * 0.2f * mult;
            valor = suma;
        }

        float alpha = Mathf.Lerp(0.2f, 0.8f, valor);


        if (valor >= 1 && mult > 0 || valor <= 0 && mult < 0)
        {
            mult *= -1;
        }

        col.a = alpha;
        fondoImg.color = col;
    }
}
