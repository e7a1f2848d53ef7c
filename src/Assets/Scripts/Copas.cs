/*
 * A cup that the player picks up by touching it with a hand. While the cup is loose, Update slides
 * it along its local z toward zFinal, which SetFinal places 1.5 units ahead. OnTriggerEnter checks
 * whether the touching collider is the player's right or left hand bone. If so, CogerCopa attaches
 * the cup to the matching hand in a pose chosen by copa and puts the hand into its driving,
 * gripping state.
 */
using UnityEngine;

public class Copas : MonoBehaviour
{
    /// <summary>
    /// 1 es horizontal: la de la izquierda.
    /// 2 es vertica: la del medio de la Mano abierta.
    /// 3 es la besada Lateral de arriba: la de la derecha.
    /// </summary>
    public int copa = 1;
    public Piloto piloto;
    /// <summary>
    /// Starts true, so the cup ignores touches and does not move until something sets this to
    /// false.
    /// </summary>
    public bool cogida = true;

    void Start()
    {
        
    }


    public void SetFinal()
    {
        // If this is never called, zFinal stays 0.
        zFinal = transform.localPosition.z + 1.5f; 
    }
    private float zFinal;
    void Update()
    {
        // Movement only runs in VR with hand controls, for a human pilot, while the cup is loose.
        if (Config.juegoSinVR) return;
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza) return;
        
        if (cogida) return;
        if (!piloto) return;
        if (piloto.EsPilotoDeIA())
        {
            return;
        }

        if (transform.localPosition.z < zFinal)
        {
            // At 0.5 units per second, the 1.5-unit offset from SetFinal takes about 3 seconds to
            // cover.
            transform.localPosition += new Vector3(0, 0, Time.deltaTime * 0.5f);
        }
        else
        {
            // Between zFinal and zFinal + 2 the cup stays still. Beyond that range it is pulled
            // back until it is inside it again.
            if (transform.localPosition.z > zFinal + 2)
            {
                transform.localPosition -= new Vector3(0, 0, Time.deltaTime * 0.5f);
                return;
            }
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (cogida) return;
        // The hand bone is matched against the player's piloto. The cup is then parented to the
        // separate ManoRayman hand object.
        if (other.transform == GameManager.instance.configKartJugador.piloto.tHuesoManoDcha)
        {
            CogerCopa(true, GameManager.instance.movimientoManos.manoRaymanDcha.transform);
        }
        else if (other.transform ==
            GameManager.instance.configKartJugador.piloto.tHuesoManoIzda)
        {
            CogerCopa(false, GameManager.instance.movimientoManos.manoRaymanIzda.transform);
        }
    }

    void CogerCopa(bool derecha, Transform mano)
    {
        
        // Each side has its own local offset and rotation for copa values 2 and 3. Copa 1 uses the
        // same pose on both hands, and any value other than 1 or 2 gets the copa 3 pose.
        if (derecha)
        {
            Vector3 triToqueUnoPos;
            Vector3 triToqueUnoRot;
            
            if (copa == 1)
            {
                //Copa cae de lado horizontal
                triToqueUnoPos = new Vector3(0.11f, -0.271f, 0.166f); 
                triToqueUnoRot = new Vector3(11.62f, -69.32f, -33.02f);
            }
            else if (copa == 2)
            {
                //Copa colocada recta dentro de la mano
                triToqueUnoPos = new Vector3(-0.052f, -0.191f, 0.185f);
                triToqueUnoRot = new Vector3(-9.25f, -91.56f, -31.49f); 
            }
            else
            {
                //Copa encima del pulgar de la mano - De lado e invertida verticalmente
                triToqueUnoPos = new Vector3(0f, -0.11f, 0.165f);
                triToqueUnoRot = new Vector3(181.24f, 270.19f, -152.96f); 
            }

            // The parent is set before the local pose, so the offsets are measured in the hand's
            // space.
            transform.SetParent(mano);
            transform.localPosition = triToqueUnoPos;
            transform.localEulerAngles = triToqueUnoRot;

            // The hand object must carry a ManoRayman component. Its state and its Agarrar
            // animator flag make it hold the cup.
            mano.GetComponent<ManoRayman>().estadoMano = ManoRayman.EstadoMano.conduce;
            
            mano.GetComponent<ManoRayman>().miAnimator.SetBool("Agarrar", true);
            cogida = true;
        }
        else
        {
            Vector3 triToqueDosPos;
            Vector3 triToqueDosRot;

            if (copa == 1)
            {
                //Copa cae de lado horizontal
                triToqueDosPos = new Vector3(0.11f, -0.271f, 0.166f);
                triToqueDosRot = new Vector3(11.62f, -69.32f, -33.02f);
            }
            else if (copa == 2)
            {
                //Copa colocada recta dentro de la mano
                triToqueDosPos = new Vector3(0.026f, -0.184f, 0.232f);
                triToqueDosRot = new Vector3(29.068f, -116.72f, -36.146f);
            }
            else
            {
                //Copa encima del pulgar de la mano - De lado e invertida verticalmente
                triToqueDosPos = new Vector3(-0.019f, -0.15f, 0.11f);
                triToqueDosRot = new Vector3(197.252f, 235.59f, -126.785f);
            }

            transform.SetParent(mano);
            
            transform.localPosition = triToqueDosPos;
            transform.localEulerAngles = triToqueDosRot; 

            mano.GetComponent<ManoRayman>().estadoMano = ManoRayman.EstadoMano.conduce;

            mano.GetComponent<ManoRayman>().miAnimator.SetBool("Agarrar", true);
            cogida = true;
        }

        // After pickup, the cup is tied to the player's pilot.
        piloto = GameManager.instance.configKartJugador.piloto;
    }

}
