/*
 * Declares the shared base for player karts: VR control mode, head, play-area, sensor and ear
 * transforms, and vibration strength and state flags. How a vibration is produced is left to each
 * subclass through Vibra. Nested types describe input: JoyInput names one joystick and its device
 * kind, and Dispositivo bundles an input configuration with two joysticks, axis indexes and axis
 * name strings.
 */
using UnityEngine;

public abstract class PlayerGenerico : MonoBehaviour
{
    public enum TipoControlesVR { dosManos, unaMano, soloCabeza };

    /// <summary>
    /// Defaults to one-hand VR control.
    /// </summary>
    public TipoControlesVR tipoControlesVR = TipoControlesVR.unaMano;

    public Transform tCabeza, tHelperIKCabeza, tZonaDeJuego, tSensorDerechoCorregido, tSensorIzquierdoCorregido, tOrejas;
    public float fuerzaVibracion = 1f;

    public bool manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR;

    public bool vibracionPermitida = true;

    /// <summary>
    /// Starts as ninguno, the enum's first member and therefore its default value.
    /// </summary>
    public TipoVibracion tipoVibracionActual;
    public bool pararVibracion;
    public bool vibracionIniciada;

    /// <summary>
    /// Each concrete player decides how to produce the given vibration; the base class holds only
    /// the strength and flags it can read.
    /// </summary>
    public abstract void Vibra(TipoVibracion tipoVibracion);


    public struct JoyInput
    {
        public string name;
        public int joyNumber;
        public DispositivosPosibles soyTipo;

        public JoyInput(string nombre, int num, DispositivosPosibles tipo)
        {
            name = nombre;
            joyNumber = num;
            soyTipo = tipo;
        }
    }

    public enum DispositivosPosibles { volante, SensorDerecho, SensorIzquierdo, mando }

    /// <summary>
    /// Groups what one input setup needs: the configuration in use, up to two joysticks, the
    /// indexes of the left and right stick axes, and the axis names for steering, gas, brake and
    /// the right stick.
    /// </summary>
    public struct Dispositivo
    {
        public Config.ConfigsInput jugandoConInput;

        public JoyInput dis1, dis2;
        public int indexMovHorizontal, indexMovVertical, indexJoyDerHorizontal, indexJoyDerVertical;
        public string inputHorIzqStr, inputVerIzqStr, inputGasStr, inputFrenoStr, inputHorDerStr, inputVerDerStr;

        public Dispositivo(
            Config.ConfigsInput jugandoConInput_,
            int indexMovHorizontal_, int indexMovVertical_,
            int indexJoyDerHorizontal_, int indexJoyDerVertical_, JoyInput dis1_, JoyInput dis2_,
            string hor, string ver, string gas, string freno, string horDer, string verIzq)
        {
            jugandoConInput = jugandoConInput_;
            indexMovHorizontal = indexMovHorizontal_;
            indexMovVertical = indexMovVertical_;
            indexJoyDerHorizontal = indexJoyDerHorizontal_;
            indexJoyDerVertical = indexJoyDerVertical_;
            dis2 = dis2_;
            dis1 = dis1_;
            inputHorIzqStr = hor;
            inputVerIzqStr = ver;
            inputGasStr = gas;
            inputFrenoStr = freno;
            inputHorDerStr = horDer;
            inputVerDerStr = verIzq;
        }
    }

    public enum TipoVibracion
    {
        ninguno,
        chafado,
        platanoHielo,
        explosion,
        choqueFuerte,
        cogerPw,
        beber,
        dispararLanzar,
        derrape,
        turboDerrape,
        rampaSalto,
        turboAzul,
        caerAlAgua,
        respawn,
        meDanConAlgo,
        pegarConElMartillo,
        arranque,
        cesped
    }
}
