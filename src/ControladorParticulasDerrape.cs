/*
 * Drives a car's drift effects: particle emitters at the wheels, a looping drift sound, and a
 * turbo burst with a one-shot sound when the drift ends. ColocarParticulasEnSuSitio must run
 * first, because it caches the AudioSource and WindZone the other methods use and computes the
 * four wheel positions. After that, a drift calls InicioDerrape, then UpdateParticulas every frame
 * with a progress value, then FinDerrape. Each TipoParticula maps progress to its own particle
 * settings and sound names. When a GameManager exists, the emitters follow the camera mode through
 * its camera-change event.
 */
using UnityEngine;

public class ControladorParticulasDerrape : MonoBehaviour
{
    /// <summary>
    /// Set when the car is shown in a menu. The Delorean check then reads soyDeloreanMenu instead
    /// of the CochePhoton component, and the emitters are placed at the rear straight away.
    /// </summary>
    public bool estoyEnMenu;
    public bool soyDeloreanMenu;
    /// <summary>
    /// COUNT has no sound or particle case below, so it would play an empty sound name and change
    /// no particle settings.
    /// </summary>
    public enum TipoParticula
    {
        standard,
        money,
        bullets,
        confeti,
        burbujas,
        estrellas,
        flores,
        COUNT
    }
    public TipoParticula miTipoDeParticula;
    /// <summary>
    /// Index 0 is the right-side emitter and 1 the left; wherever they are positioned, the arrays
    /// need at least two entries.
    /// </summary>
    public ParticleSystem[] particulasPrincipales;
    /// <summary>
    /// Only standard, money, bullets and confeti use these in UpdateParticulas; positioning skips
    /// them for burbujas, estrellas and flores.
    /// </summary>
    public ParticleSystem[] particulasSecundarias;
    public ParticleSystem particulasBoostDelante;
    public ParticleSystem particulasBoostDetras;
    /// <summary>
    /// Child WindZone whose main strength follows the car's direction on each update.
    /// </summary>
    WindZone direccionParticulas;
    AudioSource m_audiosource;

    /// <summary>
    /// Positions in this object's local space, computed once in ColocarParticulasEnSuSitio and
    /// reused on every camera change.
    /// </summary>
    Vector3 posicionParticulaDerechaAdelante, posicionParticulaDerechaAtras;
    Vector3 posicionParticulaIzquierdaAdelante, posicionParticulaIzquierdaAtras;

    public float progresoDebug;

    /// <summary>
    /// Needs a child "DireccionParticulas", the parent's "helper-turboDelante" and turbo
    /// transforms, and, for non-Delorean cars, the parent's four wheel colliders. Find returns null
    /// when a path is absent, so the access that follows would throw.
    /// </summary>
    public void ColocarParticulasEnSuSitio(GameObject coche)
    {
        m_audiosource = GetComponent<AudioSource>();
        direccionParticulas = transform.Find("DireccionParticulas").GetComponent<WindZone>();

        if (!estoyEnMenu)
        {
            if (coche.GetComponent<CochePhoton>().soyDelorean)
            {
                // The Delorean uses fixed local offsets instead of its wheel colliders.
                posicionParticulaDerechaAdelante = new Vector3(1.25f, 0.46f, 0.716f);
                posicionParticulaIzquierdaAdelante = new Vector3(-1.25f, 0.46f, 0.716f);
                posicionParticulaDerechaAtras = new Vector3(1.25f, 0.46f, -0.847f);
                posicionParticulaIzquierdaAtras = new Vector3(-1.25f, 0.46f, -0.847f);
            }
            else
            {
                // The offset is added in world space, 0.147 outward and 0.38 down from each wheel
                // collider, and the result is then converted into this object's local space.
                posicionParticulaDerechaAdelante = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelFR").position + new Vector3(0.147f, -0.38f, 0));
                posicionParticulaIzquierdaAdelante = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelFL").position + new Vector3(-0.147f, -0.38f, 0));
                posicionParticulaDerechaAtras = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelRR").position + new Vector3(0.147f, -0.38f, 0));
                posicionParticulaIzquierdaAtras = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelRL").position + new Vector3(-0.147f, -0.38f, 0));
            }
        }
        else
        {
            if (soyDeloreanMenu)
            {
                posicionParticulaDerechaAdelante = new Vector3(1.25f, 0.46f, 0.716f);
                posicionParticulaIzquierdaAdelante = new Vector3(-1.25f, 0.46f, 0.716f);
                posicionParticulaDerechaAtras = new Vector3(1.25f, 0.46f, -0.847f);
                posicionParticulaIzquierdaAtras = new Vector3(-1.25f, 0.46f, -0.847f);
            }
            else
            {
                posicionParticulaDerechaAdelante = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelFR").position + new Vector3(0.147f, -0.38f, 0));
                posicionParticulaIzquierdaAdelante = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelFL").position + new Vector3(-0.147f, -0.38f, 0));
                posicionParticulaDerechaAtras = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelRR").position + new Vector3(0.147f, -0.38f, 0));
                posicionParticulaIzquierdaAtras = transform.InverseTransformPoint(transform.parent.Find("WheelColliders/WheelRL").position + new Vector3(-0.147f, -0.38f, 0));
            }
            // In a menu the rear positions are applied here directly; in game they are applied by
            // MoverParticulasSegunCamara, which runs only when a GameManager exists.
            particulasPrincipales[0].transform.localPosition = posicionParticulaDerechaAtras;
            particulasPrincipales[1].transform.localPosition = posicionParticulaIzquierdaAtras;
            if (miTipoDeParticula != TipoParticula.burbujas && miTipoDeParticula != TipoParticula.estrellas && miTipoDeParticula != TipoParticula.flores)
            {
                particulasSecundarias[0].transform.localPosition = posicionParticulaDerechaAtras;
                particulasSecundarias[1].transform.localPosition = posicionParticulaIzquierdaAtras;
            }
        }

        if (GameManager.instance)
        {
            MoverParticulasSegunCamara();
        }

        particulasBoostDelante.transform.position = transform.parent.Find("helper-turboDelante").position;
        particulasBoostDetras.transform.position = transform.parent.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo").position;

        if (GameManager.instance)
        {
            // Re-runs the placement whenever the camera changes.
            GameManager.instance.eventoCambioCamara.AddListener(MoverParticulasSegunCamara);
        }
        // The emitters start out stopped; InicioDerrape or UpdateParticulas starts them.
        foreach (ParticleSystem pd in particulasPrincipales)
        {
            pd.Stop();
        }

    }


    /// <summary>
    /// A first-person camera puts the emitters at the front wheels, and every other camera type
    /// puts them at the rear. GameManager.instance is read without a null check, and every call
    /// shown here happens only when one exists.
    /// </summary>
    void MoverParticulasSegunCamara()
    {
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            particulasPrincipales[0].transform.localPosition = posicionParticulaDerechaAdelante;
            particulasPrincipales[1].transform.localPosition = posicionParticulaIzquierdaAdelante;
            if (miTipoDeParticula != TipoParticula.burbujas && miTipoDeParticula != TipoParticula.estrellas && miTipoDeParticula != TipoParticula.flores)
            {
                particulasSecundarias[0].transform.localPosition = posicionParticulaDerechaAdelante;
                particulasSecundarias[1].transform.localPosition = posicionParticulaIzquierdaAdelante;
            }

        }
        else
        {
            particulasPrincipales[0].transform.localPosition = posicionParticulaDerechaAtras;
            particulasPrincipales[1].transform.localPosition = posicionParticulaIzquierdaAtras;
            if (miTipoDeParticula != TipoParticula.burbujas && miTipoDeParticula != TipoParticula.estrellas && miTipoDeParticula != TipoParticula.flores)
            {
                particulasSecundarias[0].transform.localPosition = posicionParticulaDerechaAtras;
                particulasSecundarias[1].transform.localPosition = posicionParticulaIzquierdaAtras;
            }
        }
    }

    public void InicioDerrape(bool soyJugador)
    {
        // Flores reuses the estrellas loop, and COUNT leaves the name empty.
        string sonidoAEscuchar = "";
        switch (miTipoDeParticula)
        {
            case TipoParticula.standard:
                sonidoAEscuchar = "loopDerrapeEstandard";
                break;
            case TipoParticula.money:
                sonidoAEscuchar = "loopDerrapeMoney";
                break;
            case TipoParticula.bullets:
                sonidoAEscuchar = "loopDerrapeBullets";
                break;
            case TipoParticula.confeti:
                sonidoAEscuchar = "loopDerrapeConfeti";
                break;
            case TipoParticula.burbujas:
                sonidoAEscuchar = "loopDerrapeBurbujas";
                break;
            case TipoParticula.estrellas:
                sonidoAEscuchar = "loopDerrapeEstrellas";
                break;
            case TipoParticula.flores:
                sonidoAEscuchar = "loopDerrapeEstrellas";
                break;
        }
        // Looping is set before playback, so the drift sound repeats until FinDerrape stops the
        // source.
        m_audiosource.loop = true;
        if (ManagerSonidos.instance)
        {
            // Without a ManagerSonidos the drift stays silent, but the particles still start.
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audiosource, sonidoAEscuchar, 1, 0, true, soyJugador);
        }
        foreach (ParticleSystem pd in particulasPrincipales)
        {
            pd.Play();
        }
    }

    /// <summary>
    /// Called each frame during a drift. Any stopped emitter it touches is restarted, so a call
    /// after FinDerrape resumes the effect. Secondary emitters started above a threshold keep
    /// running if progreso falls back below it; only FinDerrape stops them.
    /// </summary>
    public void UpdateParticulas(float progreso, float direccionCoche)
    {
        progresoDebug = progreso;
        switch (miTipoDeParticula)
        {
            case TipoParticula.standard:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.MainModule psmain = pd.main;
                    // The start-size multiplier equals the progress directly.
                    psmain.startSizeMultiplier = progreso;
                }
                if (progreso > 0.5f)
                {
                    foreach (ParticleSystem pd in particulasSecundarias)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.MainModule psmain = pd.main;
                        // The secondary speed begins at 0 at the threshold: progreso 0.75 gives
                        // 1.5, and 1 gives 3.
                        psmain.startSpeedMultiplier = (progreso - 0.5f) * 6;
                    }
                }
                break;


            case TipoParticula.money:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.EmissionModule psemission = pd.emission;
                    // Progress 0 gives 7.5 particles per second and 1 gives 22.5. The secondaries
                    // use (p-0.5)*20, so 0.75 gives 5 and 1 gives 10.
                    psemission.rateOverTime = (progreso + 0.5f) * 15;
                }
                if (progreso > 0.5f)
                {
                    foreach (ParticleSystem pd in particulasSecundarias)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.EmissionModule psemission = pd.emission;
                        psemission.rateOverTime = (progreso - 0.5f) * 2 * 10;
                    }
                }
                break;


            case TipoParticula.bullets:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.MainModule psmain = pd.main;
                    // Lifetime goes from 1 at progreso 0 to 3 at progreso 1, and speed goes from 4
                    // to 8.
                    psmain.startLifetime = (progreso + 0.5f) * 2;
                    psmain.startSpeed = (progreso + 1) * 4;
                }
                if (progreso > 0.1f)
                {
                    foreach (ParticleSystem pd in particulasSecundarias)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.MainModule psmain = pd.main;
                        // The secondaries start past 0.1 with lifetime (p-0.1)*6, so progreso 0.6
                        // gives 3.
                        psmain.startLifetime = (progreso - 0.1f) * 2 * 3;
                    }
                }

                break;


            case TipoParticula.confeti:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.EmissionModule psmain = pd.emission;
                    // The rate rises from 25 at progreso 0 to 50 at 1. Above 0.5 the secondaries
                    // emit progreso*10, so 5 to 10 per second.
                    psmain.rateOverTime = (progreso + 1) * 25;
                }
                if (progreso > 0.5f)
                {
                    foreach (ParticleSystem pd in particulasSecundarias)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.EmissionModule psemission = pd.emission;
                        psemission.rateOverTime = (progreso) * 10;
                    }
                }
                break;


            case TipoParticula.burbujas:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.MainModule psmain = pd.main;
                    // Lifetime is progreso plus 2 seconds; this type touches no secondary
                    // emitters.
                    psmain.startLifetime = progreso + 1 + 1;
                }
                break;
            case TipoParticula.estrellas:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.EmissionModule psemission = pd.emission;
                    // The rate is progreso*30. The colour stays yellow up to 0.5, then blends
                    // toward red: 0.75 gives halfway and 1 gives pure red.
                    psemission.rateOverTime = (progreso) * 30;
                }
                if (progreso > 0.5f)
                {
                    foreach (ParticleSystem pd in particulasPrincipales)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.MainModule psmain = pd.main;
                        psmain.startColor = Color.Lerp(Color.yellow, Color.red, (progreso - 0.5f) * 2);
                    }
                }
                else
                {
                    foreach (ParticleSystem pd in particulasPrincipales)
                    {
                        if (!pd.isPlaying)
                        {
                            pd.Play();
                        }
                        ParticleSystem.MainModule psmain = pd.main;
                        psmain.startColor = Color.yellow;
                    }

                }


                break;
            case TipoParticula.flores:
                foreach (ParticleSystem pd in particulasPrincipales)
                {
                    if (!pd.isPlaying)
                    {
                        pd.Play();
                    }
                    ParticleSystem.EmissionModule psemission = pd.emission;
                    psemission.rateOverTime = (progreso) * 20;
                }
                // Trails are on above progreso 0.5 and off otherwise; each flag is written only
                // when it differs.
                if (progreso > 0.5f)
                {
                    foreach (ParticleSystem pd in particulasPrincipales)
                    {
                        var trail = pd.trails;
                        if (!trail.enabled)
                        {
                            var trailenabler = pd.trails;
                            trailenabler.enabled = true;
                        }
                    }
                }
                else
                {
                    foreach (ParticleSystem pd in particulasPrincipales)
                    {
                        var trail = pd.trails;
                        if (trail.enabled)
                        {
                            var trailenabler = pd.trails;
                            trailenabler.enabled = false;
                        }
                    }

                }
                break;
        }
        // Set after the switch, so it applies to every particle type.
        direccionParticulas.windMain = direccionCoche;
    }

    public void FinDerrape(bool finConTurbo, bool soyJugador)
    {
        foreach (ParticleSystem pd in particulasPrincipales)
        {
            pd.Stop();
        }
        // The secondaries are left alone for burbujas and estrellas, while flores still stops
        // them.
        if (miTipoDeParticula != TipoParticula.burbujas && miTipoDeParticula != TipoParticula.estrellas)
        {
            foreach (ParticleSystem pd in particulasSecundarias)
            {
                pd.Stop();
            }
        }
        m_audiosource.Stop();

        // With turbo, the player's car in a first-person camera gets the front burst, and any
        // other case gets the rear one. GameManager.instance is read only when soyJugador is true.
        if (finConTurbo)
        {
            if (soyJugador && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                particulasBoostDelante.Play();
            }
            else
            {
                particulasBoostDetras.Play();
            }
            string sonidoAEscuchar = "";
            switch (miTipoDeParticula)
            {
                case TipoParticula.standard:
                    // Random.Range(1, 3) with ints returns 1 or 2, so the names end in 01 or 02.
                    // Flores has no case and keeps an empty name.
                    sonidoAEscuchar = "turboDerrapeEstandard0" + UnityEngine.Random.Range(1, 3);
                    break;
                case TipoParticula.money:
                    sonidoAEscuchar = "turboDerrapeMoney0" + UnityEngine.Random.Range(1, 3);
                    break;
                case TipoParticula.bullets:
                    sonidoAEscuchar = "turboDerrapeBullets0" + UnityEngine.Random.Range(1, 3);
                    break;
                case TipoParticula.confeti:
                    sonidoAEscuchar = "turboDerrapeConfeti0" + UnityEngine.Random.Range(1, 3);
                    break;
                case TipoParticula.burbujas:
                    sonidoAEscuchar = "turboDerrapeBurbujas0" + UnityEngine.Random.Range(1, 3);
                    break;
                case TipoParticula.estrellas:
                    sonidoAEscuchar = "turboDerrapeEstrellas0" + UnityEngine.Random.Range(1, 3);
                    break;
            }
            // Looping is turned off, so the turbo sound plays once on the same AudioSource the
            // drift loop used.
            m_audiosource.loop = false;
            if (ManagerSonidos.instance)
            {
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audiosource, sonidoAEscuchar, 1, 0, false, soyJugador);
            }
        }
    }
}
