/*
 * A palm tree that turns constantly around its Y axis. IniciarAtaque makes it spin up, and once
 * its speed passes a third of the maximum it launches the coconuts of the current phase a single
 * time. It then eases back to the starting speed. The first slow-down starts a second round using
 * phase 2, and the second ends the attack. Twenty seconds after each IniciarAtaque call, a
 * coroutine shrinks every coconut, puts them back in their slots as kinematic, resets the phase to
 * 1 and grows them again.
 */
using UnityEngine;
using System.Collections;

public class PalmeraComportamiento : EnemigoEspecial
{
    [System.Serializable]
    public struct FaseCocos
    {
        public GameObject padresCocos;
        public Transform[] posicionCocos;
        public GameObject[] cocos;
        public TrailRenderer[] trailsCocos;
    }

    public float velocidad;

    public float maxVelocidad;

    public float minVelocidad;

    public float velocidadIncremeno;

    public int fuerza = -10;

    public bool iniciarAtaque;

    public bool incrementandoVelocidad;

    public bool disminuyendoVelocidad;

    public bool lanzarCocos;

    public bool segundaVuelta;

    private int fase;

    public PalmeraComportamiento.FaseCocos[] fasesCocos;

    private AudioSource sonidoLanzar;

    private void Start()
    {
        // The inspector value of minVelocidad is replaced by the starting speed, so each slow-down
        // returns to the initial spin.
        this.minVelocidad = this.velocidad;
        this.incrementandoVelocidad = true;
        this.fase = 1;
        this.sonidoLanzar = base.GetComponent<AudioSource>();
    }

    private void Update()
    {
        base.transform.localEulerAngles += new Vector3(0f, Time.deltaTime * this.velocidad, 0f);
        if (this.iniciarAtaque)
        {
            if (this.incrementandoVelocidad)
            {
                this.velocidad += Time.deltaTime * this.velocidadIncremeno;
                if (this.velocidad > this.maxVelocidad)
                {
                    this.incrementandoVelocidad = false;
                    this.disminuyendoVelocidad = true;
                }
                // With maxVelocidad 900, coconuts fly once speed passes 300; lanzarCocos keeps it
                // to one launch per round.
                if (this.velocidad > this.maxVelocidad / 3f && !this.lanzarCocos)
                {
                    this.LanzarCocos(this.fase);
                }
            }
            if (this.disminuyendoVelocidad)
            {
                // Subtracts Lerp(min, vel, dt) = min + (vel - min)·dt each frame: with min 50, vel
                // 900 and dt 0.02 that is 67, leaving 833.
                this.velocidad -= Mathf.Lerp(this.minVelocidad, this.velocidad, Time.deltaTime);
                if (this.velocidad <= this.minVelocidad)
                {
                    this.velocidad = this.minVelocidad;
                    this.iniciarAtaque = false;
                    this.disminuyendoVelocidad = false;
                    this.incrementandoVelocidad = true;
                    // At the end of the first round the attack is re-armed with phase 2 and
                    // lanzarCocos cleared, so phase 2's coconuts launch. At the end of the second
                    // round iniciarAtaque stays false.
                    if (!this.segundaVuelta)
                    {
                        this.segundaVuelta = true;
                        this.iniciarAtaque = true;
                        this.lanzarCocos = false;
                        this.fase = 2;
                    }
                    else
                    {
                        this.segundaVuelta = false;
                        this.fase = 2;
                    }
                }
            }
        }
    }

    public void LanzarCocos(int fase)
    {
        // Phases are numbered from 1 and turned here into an array index.
        fase--;
        for (int i = 0; i < this.fasesCocos[fase].posicionCocos.Length; i++)
        {
            // Each coconut is taken as the first child of its slot, and its trail as the coconut's
            // first child; the arrays are overwritten with them.
            this.fasesCocos[fase].cocos[i] = this.fasesCocos[fase].posicionCocos[i].GetChild(0).gameObject;
            this.fasesCocos[fase].trailsCocos[i] = this.fasesCocos[fase].cocos[i].transform.GetChild(0).GetComponent<TrailRenderer>();
            this.fasesCocos[fase].trailsCocos[i].enabled = true;
            Rigidbody component = this.fasesCocos[fase].cocos[i].GetComponent<Rigidbody>();
            component.isKinematic = false;
            // Unparenting lets the coconut fly free of the spinning tree. VelocityChange ignores
            // mass, and the default fuerza of -10 pushes along the coconut's negative local Z.
            component.transform.parent = null;
            component.AddRelativeForce(new Vector3(0f, 0f, (float)this.fuerza), ForceMode.VelocityChange);
        }
        this.sonidoLanzar.Play();
        this.lanzarCocos = true;
    }

    private IEnumerator AnimacionCocos()
    {
        // Shrinks all coconuts by 12 per frame: 120, 108, …, 12, ten frames.
        float scale = 120f;
        while (scale > 0f)
        {
            if (scale < 12f)
            {
                scale = 0f;
            }
            for (int i = 0; i < this.fasesCocos.Length; i++)
            {
                for (int j = 0; j < this.fasesCocos[i].posicionCocos.Length; j++)
                {
                    this.fasesCocos[i].cocos[j].transform.localScale = new Vector3(scale, scale, scale);
                }
            }
            yield return null;
            scale -= 12f;
        }
        // Restores one phase per frame: trails off, kinematic again, and reparented to its slot
        // with zero rotation and position.
        for (int k = 0; k < this.fasesCocos.Length; k++)
        {
            for (int l = 0; l < this.fasesCocos[k].posicionCocos.Length; l++)
            {
                Rigidbody component = this.fasesCocos[k].cocos[l].GetComponent<Rigidbody>();
                this.fasesCocos[k].trailsCocos[l].enabled = false;
                component.isKinematic = true;
                this.fasesCocos[k].cocos[l].transform.parent = this.fasesCocos[k].posicionCocos[l];
                this.fasesCocos[k].cocos[l].transform.localEulerAngles = Vector3.zero;
                this.fasesCocos[k].posicionCocos[l].GetChild(0).localPosition = Vector3.zero;
                this.lanzarCocos = false;
            }
            yield return null;
        }
        this.fase = 1;
        scale = 0f;
        // Grows the coconuts back by 0.5 per frame: 0, 0.5, …, 4.5.
        while (scale < 5f)
        {
            if (scale > 4.5f)
            {
                scale = 5f;
            }
            for (int m = 0; m < this.fasesCocos.Length; m++)
            {
                for (int n = 0; n < this.fasesCocos[m].posicionCocos.Length; n++)
                {
                    this.fasesCocos[m].cocos[n].transform.localScale = new Vector3(scale, scale, scale);
                }
            }
            yield return null;
            scale += 0.5f;
        }
        yield break;
    }

    public override void IniciarAtaque()
    {
        this.iniciarAtaque = true;
        // Each call starts the spin and schedules its own restoration 20 seconds later.
        base.StartCoroutine(this.VolverAPonerCocos());
    }

    private IEnumerator VolverAPonerCocos()
    {
        yield return new WaitForSeconds(20f);
        base.StartCoroutine(this.AnimacionCocos());
        yield break;
    }
}
