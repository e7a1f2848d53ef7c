/*
 * Runs the achievements and fusions screen: it puts coins won elsewhere into the player's
 * progress, plays unlock effects for newly unlocked buttons, shows the coin card, and lets the
 * player buy fusions. Enabling the screen takes a snapshot of the fusions and recently used
 * powerups, then after one second starts the coin-and-confetti sequence if any coins were won.
 * That sequence ends in ActualizarMonedasYHacerAnimacion, which resets the won coins to zero so
 * they are added only once. Selecting a button through CambiarBotonActual stores it in
 * botonActual, which the display, description and purchase methods all read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;

public class ManagerPantallaAchievements : ManagerPantallaBase
{
    public TextMeshProUGUI nombrePwUp;
    public TextMeshProUGUI descripcionPwUp;
    public BotonUICursores botonSiComprarFusiones;
    public GameObject pantallaComprarFusion;
    /// <summary>
    /// Coins won before this screen opens. A value above zero starts the deposit and animation
    /// sequence on enable, and the coin card resets it to zero.
    /// </summary>
    public int monedasTotalesGanadas = 0;
    public TextMeshProUGUI textoCartaMonedas;
    public Animator animatorMonedas;
    public GameObject animatorMonedasGO;
    public TextMeshProUGUI textoAchievementsConseguidos;
    /// <summary>
    /// Snapshot of the player's fusion progress, rebuilt by LlenarArraysDeFusiones each time the
    /// screen is enabled and after each purchase.
    /// </summary>
    public int[] fusionesHechasDeAntes = new int[48];
    public bool[] fusionesHechasNuevas;
    /// <summary>
    /// Copy of the manager's recently used powerups, so later changes to the manager's list do not
    /// alter it.
    /// </summary>
    public List<Powerup.TipoPowerup> listaPowerUpsRecienUsados = new List<Powerup.TipoPowerup>();

    public Sprite tocho;
    //Sprites para las fusiones
    public Image producto1;
    public Image producto2;
    public Image resultado;
    public Image imagenPwUpSimple;

    public GameObject suma;
    public GameObject powerUpSimple;
    /// <summary>
    /// Button whose powerup is shown and can be bought. It must be set before ActualizarOperacion
    /// or ComprarEstaFusion run.
    /// </summary>
    public BotonTablaPeriodica botonActual;

    /// <summary>
    /// The 0.4 s wait comes after each unlock, and the 0.5 s wait comes between the confetti and
    /// removing the lock.
    /// </summary>
    private WaitForSeconds espera = new WaitForSeconds(0.4f);
    private WaitForSeconds esperaCorta = new WaitForSeconds(0.5f);

    public List<BotonTablaPeriodica> botonesNuevos = new List<BotonTablaPeriodica>();

    /// <summary>
    /// Plays the unlock effect for each new button in turn: confetti and sound, a 0.5 s wait, lock
    /// removal with the unlocked sound and a change burst, then a 0.4 s wait. Three buttons take
    /// about 2.7 s before the coin card appears. An empty list goes straight to the coin card.
    /// </summary>
    public IEnumerator CorotinaAnimacionConfetiPwUpsNuevos()
    {
        for (int i = 0; i < botonesNuevos.Count; i++)
        {
            botonesNuevos[i].particulasDesbloqueo.Play();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu", 1, 0, true);
            yield return esperaCorta;
            botonesNuevos[i].ApagarBloqueo();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementUnlocked", 1, 0, true);
            botonesNuevos[i].particulasDesbloqueoCambio.Play();
            yield return espera;
        }

        ActualizarMonedasYHacerAnimacion();

    }

    /// <summary>
    /// Sets the name text directly for the selected powerup type and sets the description through a
    /// localization key that LanguageManager resolves. Types without a case keep the initial
    /// BananaZooka name and its literal description, which is also passed to DameTexto.
    /// </summary>
    public void ActualizarNombreYDescripcionDelPowerupActual()
    {
        string nombre = "BananaZooka";
        string descripcion = "A bananized way to enjoy explosions";

        switch (botonActual.miTipoPwUp)
        {
            case Powerup.TipoPowerup.bazoka:
                nombre = "Bazooka";
                descripcion = "#DescripcionBazooka";
                break;
            case Powerup.TipoPowerup.bazokaEscudo:
                nombre = "Ghostly Bazooka";
                descripcion = "#DescripcionBazookaFantasma";
                break;
            case Powerup.TipoPowerup.bazokaHielo:
                nombre = "Frozen Bazooka";
                descripcion = "#DescripcionBazookaHielo";
                break;
            case Powerup.TipoPowerup.bazokaPlatano:
                nombre = "BananaZooka";
                descripcion = "#DescripcionBazookaPlatano";
                break;
            case Powerup.TipoPowerup.bazokaPocionmaxi:
                nombre = "Bazooka XL";
                descripcion = "#DescripcionBazookaMaxi";
                break;
            case Powerup.TipoPowerup.bazokaPocionmini:
                nombre = "Triple Bazooka";
                descripcion = "#DescripcionPocionMini";
                break;
            case Powerup.TipoPowerup.bazokaBrirero:
                nombre = "Red Bazooka";
                descripcion = "#DescripcionBazookaBrirero";
                break;
            case Powerup.TipoPowerup.escudo:
                nombre = "Shield";
                descripcion = "#DescripcionEscudo";
                break;
            case Powerup.TipoPowerup.escudoHieloPocionmini:
                nombre = "Ice Area Drink";
                descripcion = "#DescripcionHieloArea";
                break;
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
                nombre = "Monkey Hammer";
                descripcion = "#DescripcionMartilloMini";
                break;
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                nombre = "Banana Area Drink";
                descripcion = "#DescripcionPlatanoMini";
                break;
            case Powerup.TipoPowerup.escudoPocionmaxi:
                nombre = "Shield Cola XL";
                descripcion = "#DescripcionEscudoMaxi";
                break;
            case Powerup.TipoPowerup.escudoPocionmini:
                nombre = "Mini-Bomb Area Drink";
                descripcion = "#DescripcionEscudoMini";
                break;
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                nombre = "UFO Area Drink";
                descripcion = "#DescripcionMaxiMini";
                break;
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                nombre = "Big UFO";
                descripcion = "#DescripcionBrireroMini";
                break;
            case Powerup.TipoPowerup.gallina:
                nombre = "Chicken";
                descripcion = "#DescripcionGallina";
                break;
            case Powerup.TipoPowerup.gallinaBazoka:
                nombre = "Warrior Chicken";
                descripcion = "#DescripcionGallinaBazooka";
                break;
            case Powerup.TipoPowerup.gallinaEscudo:
                nombre = "Ghostly Chicken";
                descripcion = "#DescripcionGallinaEscudo";
                break;
            case Powerup.TipoPowerup.gallinaHielo:
                nombre = "Frozen Chicken";
                descripcion = "#DescripcionGallinaHielo";
                break;
            case Powerup.TipoPowerup.gallinaMartillo:
                nombre = "Chicken Hammer";
                descripcion = "#DescripcionGallinaMartillo";
                break;
            case Powerup.TipoPowerup.gallinaPlatano:
                nombre = "Yellow Chicken";
                descripcion = "#DescripcionGallinaPlatano";
                break;
            case Powerup.TipoPowerup.gallinaPocionmaxi:
                nombre = "Chicken XL";
                descripcion = "#DescripcionGallinaMaxi";
                break;
            case Powerup.TipoPowerup.gallinaPocionmini:
                nombre = "Triple Chicken";
                descripcion = "#DescripcionGallinaMini";
                break;
            case Powerup.TipoPowerup.gallinaBrirero:
                nombre = "Red Chicken";
                descripcion = "#DescripcionGallinaBrirero";
                break;
            case Powerup.TipoPowerup.hielo:
                nombre = "Ice Cube";
                descripcion = "#DescripcionHielo";
                break;
            case Powerup.TipoPowerup.hieloPocionmaxi:
                nombre = "Big Ice Cube";
                descripcion = "#DescripcionHieloMaxi";
                break;
            case Powerup.TipoPowerup.hieloBrirero:
                nombre = "Red Ice Cube";
                descripcion = "#DescripcionHieloBrirero";
                break;
            case Powerup.TipoPowerup.hieloEscudo:
                nombre = "Ghost Ice Cube";
                descripcion = "#DescripcionTocho";
                break;
            case Powerup.TipoPowerup.martillo:
                nombre = "Hammer";
                descripcion = "#DescripcionMartillo";
                break;
            case Powerup.TipoPowerup.martilloBazoka:
                nombre = "Explosive Hammer";
                descripcion = "#DescripcionMartilloBazoka";
                break;
            case Powerup.TipoPowerup.martilloEscudo:
                nombre = "Ghost Hammer";
                descripcion = "#DescripcionMartilloEscudo";
                break;
            case Powerup.TipoPowerup.martilloHielo:
                nombre = "Frozen Hammer";
                descripcion = "#DescripcionMartilloHielo";
                break;
            case Powerup.TipoPowerup.martilloPocionmaxi:
                nombre = "Hammer XL";
                descripcion = "#DescripcionMartilloMaxi";
                break;
            case Powerup.TipoPowerup.martilloBrirero:
                nombre = "Hammer God";
                descripcion = "#DescripcionMartilloRojo";
                break;
            case Powerup.TipoPowerup.platano:
                nombre = "Banana";
                descripcion = "#DescripcionPlatano";
                break;
            case Powerup.TipoPowerup.platanoEscudo:
                nombre = "Monkey Bananas";
                descripcion = "#DescripcionPlatanoEscudo";
                break;
            case Powerup.TipoPowerup.platanoHielo:
                nombre = "Hipnotic Monkey";
                descripcion = "#DescripcionPlatanoHielo";
                break;
            case Powerup.TipoPowerup.platanoMartillo:
                nombre = "Hammer Monkey";
                descripcion = "#DescripcionPlatanoMartillo";
                break;
            case Powerup.TipoPowerup.platanoPocionmaxi:
                nombre = "Banana XL";
                descripcion = "#DescripcionPlatanoMaxi";
                break;
            case Powerup.TipoPowerup.platanoBrirero:
                nombre = "Red Banana";
                descripcion = "#DescripcionPlatanoBrirero";
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                nombre = "Maxi Cola";
                descripcion = "#DescripcionMaxi";
                break;
            case Powerup.TipoPowerup.pocionmini:
                nombre = "Mini Bomb";
                descripcion = "#DescripcionBombaMini";
                break;
            case Powerup.TipoPowerup.brirero:
                nombre = "Turbo Cola";
                descripcion = "#DescripcionBrireRo";
                break;
            case Powerup.TipoPowerup.brireroEscudo:
                nombre = "Ghostly Turbo";
                descripcion = "#DescripcionBrireRoEscudo";
                break;
            case Powerup.TipoPowerup.brireropocionmaxi:
                nombre = "Turbo Cola XL";
                descripcion = "#DescripcionBrireRoMaxi";
                break;
            case Powerup.TipoPowerup.tocho:
                nombre = "Brick";
                descripcion = "#DescripcionTocho";
                break;
        }

        nombrePwUp.text = nombre;
        descripcionPwUp.text = LanguageManager.instance.DameTexto(descripcion, descripcionPwUp);
    }

    /// <summary>
    /// Shows the coin card with the amount and the number of achievements it counts as, at one per
    /// 200 coins with integer division. For example, 650 coins shows "650$" and replaces N with 3.
    /// It then clears the won coins and plays the card sound half a second later.
    /// </summary>
    public void ActualizarMonedasYHacerAnimacion()
    {
        textoCartaMonedas.text = monedasTotalesGanadas+"$";

        textoAchievementsConseguidos.text = LanguageManager.instance.DameTexto("#AchievementsUnlocked", textoAchievementsConseguidos);
        int numeroAchievementGanadosDeCartaMonedas = monedasTotalesGanadas / 200;
        // Replaces every "N" in the localized text with the count.
        textoAchievementsConseguidos.text = textoAchievementsConseguidos.text.Replace("N", numeroAchievementGanadosDeCartaMonedas.ToString());
        animatorMonedas.SetTrigger("Sacar");

        // Clears the coins only after they are displayed. CorotinaOnEnable has already added them
        // to the player, so a later enable will not add them again.
        monedasTotalesGanadas = 0;
        StartCoroutine(CorotinaSonidoCarta());
    }

    public IEnumerator CorotinaSonidoCarta()
    {
        yield return new WaitForSeconds(0.5f);
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementCartaMonedas", 1, 0, true);
    }

    /// <summary>
    /// Rebuilds the fusion snapshot as a fresh 48-slot array and copies the player's fusionesHechas
    /// into it by index. It also copies the manager's recent-powerup list.
    /// </summary>
    public void LlenarArraysDeFusiones()
    {
        fusionesHechasDeAntes = new int[48];
        for (int i = 0; i < managerUI.playerProgreso.fusionesHechas.Length; i++)
        {
            fusionesHechasDeAntes[i] = managerUI.playerProgreso.fusionesHechas[i];
        }

        listaPowerUpsRecienUsados = new List<Powerup.TipoPowerup>(managerUI.listaPowerUpsRecienUsados);
    }

    void OnEnable()
    {
        LlenarArraysDeFusiones();
        StartCoroutine(CorotinaOnEnable());
    }

    /// <summary>
    /// Waits one second after the screen opens. If coins were won, it shows the coin animator,
    /// waits a frame, adds the coins to the player's total, saves, and refreshes the top bar. It
    /// then shows the current button as a fusion and starts the confetti sequence after 0.4 s.
    /// </summary>
    public IEnumerator CorotinaOnEnable()
    {
        yield return new WaitForSeconds(1);
        if(monedasTotalesGanadas > 0)
        {
            animatorMonedasGO.SetActive(true);
            yield return null;
            managerUI.playerProgreso.monedas += monedasTotalesGanadas;
            managerUI.playerProgreso.GuardarSettings();
            managerUI.ActualizarBarraSuperior();
            ActualizarOperacion(false);
            yield return espera;
            StartCoroutine(CorotinaAnimacionConfetiPwUpsNuevos());
        }
    }

    public void BotonComprarFusion()
    {
        StartCoroutine(ComprarEstaFusion());
    }

    /// <summary>
    /// Buys the selected fusion only if it is a fusion, not a simple powerup, and is still locked;
    /// otherwise nothing happens. If the player has at least the price, looked up by the enum's
    /// integer value, it buys the fusion, refreshes the manager's powerup list and this screen's
    /// snapshot, plays both particle effects, and hides the button's "Precio" child. If the player
    /// cannot pay, the no-money panel opens instead.
    /// </summary>
    public IEnumerator ComprarEstaFusion()
    {
        if(!botonActual.soyPowerUpSimple && !botonActual.desbloqueado)
        {
            if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioDeLaFusion((int)botonActual.miTipoPwUp))
            {
                managerUI.playerProgreso.ComprarFusion(managerUI.playerProgreso.numeroDeFusionDeEstePowerup(botonActual.miTipoPwUp));
                managerUI.RellenarListaPWUPS();
                LlenarArraysDeFusiones();
                botonActual.particulasDesbloqueo.Play();
                botonActual.particulasDesbloqueoCambio.Play();

                botonActual.transform.Find("Precio").gameObject.SetActive(false);

                // The button re-checks its unlocked state one frame after the purchase.
                yield return null;

                botonActual.DimeSiEstoyDesbloqueado();
            }
            else
            {
                AbrirPanelNotienesDinero();
            }
        }

        yield return null;
    }

    public void AbrirPanelNotienesDinero()
    {
        managerUI.ActivarPanelSinDinero();
    }

    public void ApagarSumaPwUps()
    {
        suma.SetActive(false);
    }

    public void EncenderSumaPwUps()
    {
        suma.SetActive(true);
    }

    public void CambiarBotonActual(BotonTablaPeriodica boton, bool basico)
    {
        botonActual = boton;

        ActualizarOperacion(basico);
    }

    /// <summary>
    /// Switches the preview layout. Basic powerups show a single image and hide the sum. Fusions
    /// show "powerUp1 + powerUp2 = result", using the three sprites stored on botonActual.
    /// </summary>
    public void ActualizarOperacion(bool basico)
    {
        if(basico)
        {
            powerUpSimple.SetActive(true);
            suma.SetActive(false);

            imagenPwUpSimple.sprite = botonActual.miSprite;
        }
        else
        {
            powerUpSimple.SetActive(false);
            suma.SetActive(true);

            resultado.sprite = botonActual.miSprite;
            producto1.sprite = botonActual.powerUp1;
            producto2.sprite = botonActual.powerUp2;
        }
    }
}
