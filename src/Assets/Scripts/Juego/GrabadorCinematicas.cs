/*
 * Drives an external camera for recording footage from the keyboard. F9 switches it on or off, Tab
 * switches between following the anchor destinoCamara and free flight, and G glides the camera to
 * the player's head. While the camera is on, this rig chases the player's kart every frame, and
 * the camera either copies the anchor or is moved directly with U/J/H/K/Y/I and turned with M/N.
 * All motion uses unscaled time, so it keeps working when game time is slowed or stopped.
 */
using UnityEngine;
using UnityEngine.XR;
using VolumetricFogAndMist;

public class GrabadorCinematicas : MonoBehaviour
{


    [SerializeField] Transform tCamaraExterna;

    Camera camaraExterna;

    [SerializeField] Camera camaraOjo;

    [SerializeField] Transform destinoCamara;

    [SerializeField] float velocidadMovimiento;

    Transform cocheDestino;

    [SerializeField] float velocidadRotacion;

    /// <summary>
    /// Degrees per second for M/N. The mouse wheel changes it in steps of 5, starting at 40, and it
    /// never goes below 5.
    /// </summary>
    private float rotacionCamaraSpeed = 40f;

    /// <summary>
    /// Units per second for free flight. Shift plus the wheel changes it by 1, and it never goes
    /// below 1.
    /// </summary>
    private float posCamaraSpeed = 15f;

    bool activado;

    bool fogPuesto;

    float renderScaleInicial;

    public VolumetricFogProfile profileDesierto;
    public float speedCamaraLerp = 1f;

    private void Start()
    {
        // Destroy takes effect at the end of the current frame and removes this GameObject and its
        // children.
        Destroy(gameObject);
     
    }
    /// <summary>
    /// Switching on detaches the external camera from this rig so it no longer inherits the rig's
    /// motion, targets the player's kart and starts in follow mode; switching off parents the
    /// camera back to the rig.
    /// </summary>
    void ActivarDesactivar()
    {
        

        if (activado)
        {
            activado = false;
            camaraExterna.enabled = false;
            XRSettings.eyeTextureResolutionScale = renderScaleInicial;
            tCamaraExterna.SetParent(transform);
        }
        else
        {
            activado = true;
            camaraExterna.enabled = true;
            siguiendoPunto = true;
            cocheDestino = GameManager.instance.tJugador;
            tCamaraExterna.SetParent(null);
            // Fog profiles are copied only on the first activation; later activations keep the
            // profiles set then.
            if (!fogPuesto)
            {
                fogPuesto = true;
                VolumetricFog miFogJugador = GameManager.instance.tCabeza.GetComponent<VolumetricFog>();
                VolumetricFog miFogNuevo = camaraExterna.gameObject.GetComponent<VolumetricFog>();

                // The race number is 1-based, hence the -1. The Sakhir circuit gets the desert
                // profile, and any other circuit copies the fog profile of the player's head
                // camera.
                if (Config.circuito[Config.numeroActualDeCarrera - 1] == "04_Sakhir_MD")
                {
                    miFogNuevo.preset = FOG_PRESET.Custom;
                    Debug.Log("---- " + profileDesierto);
                    miFogNuevo.profile = profileDesierto;
                }
                else
                {
                    
                    miFogNuevo.profile = miFogJugador.profile;
                }
                miFogNuevo = camaraOjo.gameObject.GetComponent<VolumetricFog>();
                if (Config.circuito[Config.numeroActualDeCarrera - 1] == "04_Sakhir_MD")
                {
                    miFogNuevo.profile = profileDesierto;
                }
                else
                {
                    miFogNuevo.profile = miFogJugador.profile;
                }
            }
        }

    }

    /// <summary>
    /// Entering follow mode saves the free-flight pose and snaps to the anchor. Leaving it restores
    /// the saved pose unless that position equals Vector3.zero, which covers both "nothing saved
    /// yet" and a pose saved exactly at the origin.
    /// </summary>
    void SeguirONO()
    {
        siguiendoPunto = !siguiendoPunto;

        if (siguiendoPunto)
        {
            ultimaPosicionSinSeguir = tCamaraExterna.position;
            ultimaRotacion = tCamaraExterna.rotation;
            tCamaraExterna.position = destinoCamara.position;
            tCamaraExterna.rotation = destinoCamara.rotation;
        }
        else
        {
            if (ultimaPosicionSinSeguir != Vector3.zero)
            {
                tCamaraExterna.position = ultimaPosicionSinSeguir;
                tCamaraExterna.rotation = ultimaRotacion;
            }

        }
    }

    public bool siguiendoPunto;

    Vector3 ultimaPosicionSinSeguir;
    Quaternion ultimaRotacion;

    bool lookAt;

    bool irACasco;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            ActivarDesactivar();
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            SeguirONO();
        }

        // G starts or cancels the glide and restarts it from the camera's current position.
        if (Input.GetKeyDown(KeyCode.G))
        {
            irACasco = !irACasco;
            tLerp = 0;
            posInicialLerp = camaraExterna.transform.position;
        }

        if (irACasco)
        {
            // tLerp grows by speedCamaraLerp per unscaled second, and Lerp clamps at 1. With speed
            // 1 the camera reaches the head after 1 s and holds there until tLerp hits 2 at 2 s.
            tCamaraExterna.position = Vector3.Lerp(posInicialLerp, GameManager.instance.tCabeza.position, tLerp);
            tLerp += Time.unscaledDeltaTime * speedCamaraLerp;
            tCamaraExterna.LookAt(GameManager.instance.tCabeza);
            // After this, the anchor is the camera itself, so follow mode then reads the camera's
            // own pose.
            destinoCamara = tCamaraExterna;
            if (tLerp >= 2)
            {
                irACasco = false;
            }
        }
        else
        {
            if (activado)
            {
                // A factor of unscaled delta times 50 reaches 1 at frames of 0.02 s or longer, so
                // the rig snaps onto the kart; shorter frames move it part of the way.
                transform.position = Vector3.Lerp(transform.position, cocheDestino.position, Time.unscaledDeltaTime * 50);
                // rotacionExtra adds a yaw offset around the kart's up axis and is set with M/N in
                // follow mode.
                transform.rotation = Quaternion.Lerp(transform.rotation, cocheDestino.rotation * Quaternion.Euler(Vector3.up * rotacionExtra), Time.unscaledDeltaTime * 50);
                // In follow mode, U/J/H/K/Y/I move the anchor at a fixed 2 units per second along
                // its own axes, and the camera copies it each frame; with lookAt set, it copies
                // only the position and aims at the kart.
                if (siguiendoPunto)
                {
                    tCamaraExterna.position = destinoCamara.position;
                    if (!lookAt)
                    {
                        tCamaraExterna.rotation = destinoCamara.rotation;
                    }
                    else
                    {
                        tCamaraExterna.LookAt(cocheDestino);
                    }
                    if ((Input.GetKey(KeyCode.U)))
                    {
                        destinoCamara.position += destinoCamara.forward * Time.unscaledDeltaTime * 2f;
                    }
                    if ((Input.GetKey(KeyCode.J)))
                    {
                        destinoCamara.position -= destinoCamara.forward * Time.unscaledDeltaTime * 2f;
                    }

                    if ((Input.GetKey(KeyCode.H)))
                    {
                        destinoCamara.position -= destinoCamara.right * Time.unscaledDeltaTime * 2f;
                    }
                    if ((Input.GetKey(KeyCode.K)))
                    {
                        destinoCamara.position += destinoCamara.right * Time.unscaledDeltaTime * 2f;
                    }
                    if ((Input.GetKey(KeyCode.I)))
                    {
                        destinoCamara.position -= destinoCamara.up * Time.unscaledDeltaTime * 2f;
                    }
                    if ((Input.GetKey(KeyCode.Y)))
                    {
                        destinoCamara.position += destinoCamara.up * Time.unscaledDeltaTime * 2f;
                    }
                    if ((Input.GetKey(KeyCode.M)))
                    {
                        rotacionExtra -= Time.unscaledDeltaTime * rotacionCamaraSpeed;
                    }
                    if ((Input.GetKey(KeyCode.N)))
                    {
                        rotacionExtra += Time.unscaledDeltaTime * rotacionCamaraSpeed;
                    }

                    if (Input.GetAxis("Mouse ScrollWheel") > 0)
                    {
                        rotacionCamaraSpeed += 5;

                    }
                    else if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        if (rotacionCamaraSpeed - 5 > 0) { rotacionCamaraSpeed -= 5; }

                    }

                    if (Input.GetKeyDown(KeyCode.Return))
                    {
                        lookAt = !lookAt;
                    }
                }
                else
                {
                    // In free flight, the camera itself moves at posCamaraSpeed along its own
                    // axes, and M/N spin it at rotacionCamaraSpeed.
                    if (lookAt)
                    {
                        tCamaraExterna.LookAt(cocheDestino);
                    }
                    if ((Input.GetKey(KeyCode.U)))
                    {
                        tCamaraExterna.position += tCamaraExterna.forward * Time.unscaledDeltaTime * posCamaraSpeed;
                    }
                    if ((Input.GetKey(KeyCode.J)))
                    {
                        tCamaraExterna.position -= tCamaraExterna.forward * Time.unscaledDeltaTime * posCamaraSpeed;
                    }

                    if ((Input.GetKey(KeyCode.H)))
                    {
                        tCamaraExterna.position -= tCamaraExterna.right * Time.unscaledDeltaTime * posCamaraSpeed;
                    }
                    if ((Input.GetKey(KeyCode.K)))
                    {
                        tCamaraExterna.position += tCamaraExterna.right * Time.unscaledDeltaTime * posCamaraSpeed;
                    }

                    if ((Input.GetKey(KeyCode.I)))
                    {
                        tCamaraExterna.position -= tCamaraExterna.up * Time.unscaledDeltaTime * posCamaraSpeed;
                    }
                    if ((Input.GetKey(KeyCode.Y)))
                    {
                        tCamaraExterna.position += tCamaraExterna.up * Time.unscaledDeltaTime * posCamaraSpeed;
                    }

                    if ((Input.GetKey(KeyCode.M)))
                    {
                        tCamaraExterna.Rotate(transform.up * Time.unscaledDeltaTime * rotacionCamaraSpeed);

                    }
                    if ((Input.GetKey(KeyCode.N)))
                    {
                        tCamaraExterna.Rotate(-transform.up * Time.unscaledDeltaTime * rotacionCamaraSpeed);
                    }

                    // Holding Left Shift makes the wheel tune movement speed instead of rotation
                    // speed; Return toggles lookAt either way.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.LeftShift))
                    {
                        if (Input.GetAxis("Mouse ScrollWheel") > 0)
                        {
                            posCamaraSpeed += 1;
                        }
                        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
                        {
                            if (posCamaraSpeed - 1 > 0) { posCamaraSpeed -= 1; }

                        }
                        if (Input.GetKeyDown(KeyCode.Return))
                        {
                            lookAt = !lookAt;
                        }
                    }
                    else
                    {

                        if (Input.GetAxis("Mouse ScrollWheel") > 0)
                        {
                            rotacionCamaraSpeed += 5;

                        }
                        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
                        {
                            if (rotacionCamaraSpeed - 5 > 0) { rotacionCamaraSpeed -= 5; }

                        }

                        if (Input.GetKeyDown(KeyCode.Return))
                        {
                            lookAt = !lookAt;
                        }

                    }

                }

                // P pulls both the anchor and the camera 2 units back along their own forward
                // axes, in either mode.
                if (Input.GetKeyDown(KeyCode.P))
                {
                    destinoCamara.position -= destinoCamara.forward * 2f;
                    tCamaraExterna.position -= tCamaraExterna.forward * 2f;
                }
            }

        }
    }

    /// <summary>
    /// Yaw offset in degrees; it is never reset, so it carries over between activations.
    /// </summary>
    private float rotacionExtra;

    /// <summary>
    /// Glide progress: it runs from 0 to 2, and the position reaches the head at 1.
    /// </summary>
    private float tLerp;
    private Vector3 posInicialLerp;
}
