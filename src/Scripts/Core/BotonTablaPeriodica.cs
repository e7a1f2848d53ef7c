/*
 * A cell of a powerup grid that shows a padlock and a border overlay depending on whether its
 * powerup is unlocked and has been fused, and tells the screen manager when it becomes the current
 * cell. OnEnable looks up the child objects, sets the padlock from the player's progress and
 * starts a coroutine that waits one frame before reading the manager's fusion counts and recently
 * used list. Powerups in that list hide the cell image and, once per instance, add 200 coins to
 * the manager's total and register the cell as new.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotonTablaPeriodica : MonoBehaviour
{
    public bool desbloqueado;
    public GameObject candado;
    public ParticleSystem particulasDesbloqueo;
    public ParticleSystem particulasDesbloqueoCambio;
    bool yaHeAñadidoDinero;
    public Powerup.TipoPowerup miTipoPwUp;
    public bool soyPowerUpSimple;
    public bool bloqueado;
    public Sprite miSprite;
    public Sprite powerUp1;
    public Sprite powerUp2;
    public ManagerPantallaAchievements manager;
    public GameObject bloqueadoGO;

    /// <summary>
    /// Simple powerups are always unlocked; any other one follows the player's fusion progress for
    /// miTipoPwUp, and the padlock shows exactly when it is locked.
    /// </summary>
    public void DimeSiEstoyDesbloqueado()
    {
        bool desbloqueoTabla = manager.managerUI.playerProgreso.TengoDesbloqueadaLaFusionDeEStePowerup(miTipoPwUp);

        if (soyPowerUpSimple)
        {
            desbloqueado = true;
            candado.SetActive(false);
        }
        else
        {
            desbloqueado = desbloqueoTabla;

            if(desbloqueoTabla)
            {
                candado.SetActive(false);
            }
            else
            {
                candado.SetActive(true);
            }
        }
    }

    public void ApagarBloqueo()
    {
        bloqueadoGO.SetActive(false);
        GetComponent<Image>().enabled=true;
    }

    /// <summary>
    /// Tells the manager which cell is current before asking it to refresh the name and
    /// description, so the refresh reads this cell.
    /// </summary>
    public void AvisarAManagerQueSoyElBotonActual()
    {
        manager.CambiarBotonActual(this,soyPowerUpSimple);
        manager.ActualizarNombreYDescripcionDelPowerupActual();
    }

    /// <summary>
    /// The padlock must be found before DimeSiEstoyDesbloqueado, which toggles it; the border
    /// starts from the serialized bloqueado value and the coroutine may override it a frame later.
    /// </summary>
    void OnEnable()
    {
        candado = transform.Find("Candado").gameObject;
        DimeSiEstoyDesbloqueado();
        bloqueadoGO = transform.Find("Borde").gameObject;
        if (bloqueado)
        {
            bloqueadoGO.SetActive(true);
        }
        else
        {
           bloqueadoGO.SetActive(false);
        }
        StartCoroutine(CorotinaOnEnable());
    }

    /// <summary>
    /// Waiting one frame gives the manager time to fill fusionesHechasDeAntes and
    /// listaPowerUpsRecienUsados before they are indexed by the powerup's enum value.
    /// </summary>
    public IEnumerator CorotinaOnEnable()
    {
        //cargamos las fusiones hechas desde el principio de partida con variable privada
        yield return null;
        // With at least one earlier fusion the cell counts as unlocked, but a recently used
        // powerup still shows the border with its image hidden; with none, it is locked and
        // hidden.
        if (manager.fusionesHechasDeAntes[((int)miTipoPwUp)] > 0)
        {
            if (manager.listaPowerUpsRecienUsados.Contains(miTipoPwUp))
            {
                bloqueadoGO.SetActive(true);
                GetComponent<Image>().enabled=false;
            }
            bloqueado = false;
        }
        else
        {
            bloqueadoGO.SetActive(true);
            bloqueado = true;
            GetComponent<Image>().enabled=false;
        }

        // yaHeAñadidoDinero lasts for the life of the component, so re-enabling the cell does not
        // award the 200 coins or add it to botonesNuevos again.
        if (manager.listaPowerUpsRecienUsados.Contains(miTipoPwUp) && !yaHeAñadidoDinero)
        {
            manager.monedasTotalesGanadas += 200;
            manager.botonesNuevos.Add(this);
            yaHeAñadidoDinero = true;
        }
    }

    void Start()
    {
        particulasDesbloqueo = transform.Find("Confeti").GetComponent<ParticleSystem>();
        miSprite = transform.Find("Imagen").GetComponent<Image>().sprite;
        particulasDesbloqueoCambio = transform.Find("ParticulasDesbloqueo").GetComponent<ParticleSystem>();
    }
}
