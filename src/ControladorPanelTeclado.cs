/*
 * Drives a text keyboard that edits the player's name, plate or a numeric friend id, and it also
 * copies physical key presses onto it. Inicializar caches the parent ControladorMenuPlayerInfo and
 * the input text, and it has to run before the other methods. AbrirTeclado then sets the mode, the
 * length limit and the starting text. Keys from UI buttons or from Update all go through
 * AccionBotonTeclaEscribe. AccionBotonAceptarTexto commits the text according to tipoTeclado. In
 * name mode, text shaped like a promo code is first sent to the server, and the reply re-enters
 * AccionBotonAceptarTexto through the promoCodeValido state.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using Progreso;

public class ControladorPanelTeclado : MonoBehaviour
{
    /// <summary>
    /// Starting text that AbrirTeclado loads for mode 2.
    /// </summary>
    string texto="";
    TextMeshProUGUI textoInput;
    public bool modoMayusculas = false;
    /// <summary>
    /// Raised with the current caps state whenever it is toggled or a shift key changes it.
    /// Inicializar creates it if none was assigned.
    /// </summary>
    [HideInInspector] public BoolEvent eventoCambioMayusculas;
    /// <summary>
    /// Upper bound on the text length, checked before each key is appended. AbrirTeclado sets it to
    /// 15 for a name, 5 for a plate and 6 for an id.
    /// </summary>
    int maximoLetras = 15;

    /// <summary>
    /// Selects the length limit, the numeric filter and the commit branch. With any value other
    /// than 0, 1 or 2, AccionBotonAceptarTexto does nothing.
    /// </summary>
    public int tipoTeclado = 0;

    RectTransform textArea;
    ControladorMenuPlayerInfo m_Controlador;

    bool heUtilizadoTeclado;
    /// <summary>
    /// 0 = Nombre
    /// 1 = Matricula
    /// </summary>
    /// <param name="tipoTeclado"></param>
    public void AbrirTeclado(int tipoTeclado)
    {
        // A mode other than 0, 1 or 2 only stores the mode, so the size, limit and text from the
        // previous opening stay in place.
        this.tipoTeclado = tipoTeclado;

        if (tipoTeclado == 0)
        {
            textArea.sizeDelta = new Vector2(350, 70);
            maximoLetras = 15;
            textoInput.text = m_Controlador.nombreJugador;
        }
        else if (tipoTeclado == 1)
        {
            textArea.sizeDelta = new Vector2(250, 70);
            maximoLetras = 5;
            textoInput.text = m_Controlador.matriculaJugador;
        }
        else if (tipoTeclado == 2)
        {
            textArea.sizeDelta = new Vector2(250, 70);
            maximoLetras = 6;
            textoInput.text = texto;
        }
    }

    /// <summary>
    /// Needs a parent carrying ControladorMenuPlayerInfo and a child path InputArea/Txt_Input. If
    /// either is missing, a null reference is thrown here.
    /// </summary>
    public void Inicializar()
    {
        m_Controlador = transform.parent.GetComponent<ControladorMenuPlayerInfo>();
        textArea = transform.Find("InputArea").GetComponent<RectTransform>();
        textoInput = transform.Find("InputArea/Txt_Input").GetComponent<TextMeshProUGUI>();
        textoInput.text = "";

        // Creates the event only when none exists, so an existing instance keeps its listeners.
        if (eventoCambioMayusculas == null)
        {
            eventoCambioMayusculas = new BoolEvent();
        }

    }

    /// <summary>
    /// Ignores the key once the text has reached the limit. For example, with the plate limit of 5
    /// and the text "AB123", further keys are dropped.
    /// </summary>
    public void AccionBotonTeclaEscribe(string tecla)
    {
        if (textoInput.text.Length >= maximoLetras)
        {
            return;
        }

        int temporal;
        // In mode 2, only keys that int.TryParse accepts get through: "7" passes, while "q" and "
        // " are dropped.
        bool pruebaSiEsNumero = int.TryParse(tecla, out temporal);
        if (tipoTeclado == 2 && !pruebaSiEsNumero)
        {
            return;
        }

        // Upper-casing happens here only, after the filter. Update always sends lowercase letters.
        if (modoMayusculas)
        {
            tecla = tecla.ToUpper();                
        }

        textoInput.text += tecla;
    }
    /// <summary>
    /// Entry point for physical key presses from Update. It marks heUtilizadoTeclado and then
    /// follows the same path as the UI buttons.
    /// </summary>
    void AccionBotonTeclaEscribeTeclado(string tecla)
    {
        heUtilizadoTeclado = true;
        AccionBotonTeclaEscribe(tecla);
    }
    
        

    /// <summary>
    /// Removes the last character and does nothing on empty text.
    /// </summary>
    public void AccionBotonBorrar()
    {
        if (textoInput.text.Length > 0)
        {
            textoInput.text = textoInput.text.Remove(textoInput.text.Length - 1);
        }
    }

    /// <summary>
    /// Flips the caps state and raises the event. The CapsLock call in Update binds to this
    /// overload, because C# prefers the candidate that needs no omitted optional argument.
    /// </summary>
    public void AccionBotonMayusculas()
    {
        modoMayusculas = !modoMayusculas;
        eventoCambioMayusculas.Invoke(modoMayusculas);
    }

    /// <summary>
    /// In name mode, promoCodeValido drives a small state machine. At -1, text shaped like a code
    /// triggers a server request and the method returns. Any other text sets the state to 1 in
    /// IsPromoCode, so the recursive call saves it as the name. At 0, a code was applied and the
    /// menu is left without saving. For example, "Pepe" is saved, while "e12345678" becomes
    /// "E12345678", is checked by the server, and with a YES reply awards all trophies but leaves
    /// the name unchanged.
    /// </summary>
    public void AccionBotonAceptarTexto()
    {
        if (tipoTeclado == 0)
        {
            if (promoCodeValido == -1)
            {
                if (IsPromoCode(textoInput.text))
                {
                    PreguntarServidorSiEsValido(promoCode);
                }
                else
                {
                    AccionBotonAceptarTexto();
                }


            }
            else if (promoCodeValido == 0)
            {
                promoCodeValido = -1;
                m_Controlador.AccionBotonVolverAPantallaPrincipal();
            }
            else
            {
                if (textoInput.text == "")
                {
                    // Int Random.Range excludes its maximum, so an empty name becomes "Player "
                    // plus a number from 10000 to 99998.
                    textoInput.text = "Player " + (Random.Range(10000, 99999));
                }
                m_Controlador.nombreJugador = textoInput.text;
                m_Controlador.txt_NombreJugador.text = textoInput.text;
                PlayerProgreso.instance.SetNombreDelJugador(m_Controlador.txt_NombreJugador.text);
                
                // Reset so that the next acceptance checks for a promo code again.
                promoCodeValido = -1;

                m_Controlador.AccionBotonVolverAPantallaPrincipal();
                            
            }
        }
        else if (tipoTeclado == 1)
        {
            // An empty plate defaults to "TK". The value is then copied to the controller, its
            // label, the menu info and the saved progress.
            if (textoInput.text == "")
            {
                textoInput.text = "TK";
            }
            m_Controlador.matriculaJugador = textoInput.text;
            m_Controlador.txt_MatriculaJugador.text = textoInput.text;
            m_Controlador.m_ControladorMenu.infoParaMenu.matriculaJugador = textoInput.text;
            PlayerProgreso.instance.SetMatriculaDelJugador(m_Controlador.txt_MatriculaJugador.text);

            m_Controlador.AccionBotonVolverAPantallaPrincipal();
        }else if(tipoTeclado == 2)
        {
            int idAmigos;
            // Text that does not parse, such as an empty string, leaves idOnlineConAmigos
            // unchanged, but the keyboard still returns to the calling screen.
            if (System.Int32.TryParse(textoInput.text, out idAmigos))
            {
                ManagerMenu.instance.idOnlineConAmigos = idAmigos;
            }
            
            m_Controlador.AccionBotonVolverAPantallaQueHaLLamadoAlTeclado();
        }
    }


    /// <summary>
    /// Upper-cased text last matched by IsPromoCode, read later by AccionPromoCode when the server
    /// accepts it.
    /// </summary>
    string promoCode = "";
    //-1 sin comprobar 
    // 0 valido
    // 1 no es valido
    int promoCodeValido = -1;
    /// <summary>
    /// Returns whether the upper-cased text has the promo code shape. As a side effect, a non-match
    /// sets promoCodeValido to 1, which the caller's retry relies on to save the name.
    /// </summary>
    bool IsPromoCode(string texto)
    {
        texto = texto.ToUpper();           
            
        if (ComprobarSiEsUnPromoCode(texto)!=-1)
        {
            promoCode = texto;
            return true;
        }

        promoCodeValido = 1;
        return false;
    }

    /// <summary>
    /// Returns 0 when the text is exactly 9 characters, starts with A, E, C or M, and continues
    /// with 8 numeric characters; otherwise it returns -1. For example, "C00000042" gives 0,
    /// "C0000004" (8 characters) gives -1, and "X12345678" gives -1.
    /// </summary>
    int ComprobarSiEsUnPromoCode(string texto)
    {
        if(texto.Length == 9)
        {
            if (texto[0] == 'A' || texto[0] == 'E' || texto[0] == 'C' || texto[0]=='M')
            {            
                for (int i = 1; i < texto.Length; i++)
                {
                    if (!char.IsNumber(texto, i))
                    {
                        return -1;
                    }
                }
             
            
                return 0;
             
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }
        
    }

    /// <summary>
    /// Subscribes before sending so the reply handler is in place when the answer arrives.
    /// </summary>
    void PreguntarServidorSiEsValido(string texto)
    {        
        m_Controlador.m_ControladorMenu.controlInfoServidor.onPromocodeComprobado.AddListener(RespuestaPromoCodeValido);
        m_Controlador.m_ControladorMenu.controlInfoServidor.PreguntarSiPromoCodeEsValido(texto);
    }

    /// <summary>
    /// Only "YES" applies the code and sets the state to 0; any other answer, including "Error",
    /// sets 1 so the text is saved as a name. The code's effect runs before the state is set. The
    /// re-entry below finds the state no longer at -1, so it does not send another request.
    /// </summary>
    void RespuestaPromoCodeValido()
    {
        if (m_Controlador.m_ControladorMenu.controlInfoServidor.infoPromoCode != "Error")
        {
            if(m_Controlador.m_ControladorMenu.controlInfoServidor.infoPromoCode == "YES")
            {
                AccionPromoCode();
                promoCodeValido = 0;
            }
            else
            {
                promoCodeValido = 1;
            }
        }
        else
        {
            promoCodeValido = 1;
        }

        AccionBotonAceptarTexto();
    }

    /// <summary>
    /// Applies the effect chosen by the code's first letter. A switches the monetization mode,
    /// stores it in PlayerPrefs and quits the application. E grants all trophies and refreshes the
    /// percentages. C adds 10 to a rank below 50 (45 becomes 55, 50 stays). M adds 20000 coins.
    /// </summary>
    void AccionPromoCode()
    {
        char primeraLetra = promoCode[0];
        switch (primeraLetra)
        {
            case ('A'):
                Config.monetizacion = Config.Monetizacion.ArcadeVR;
                PlayerPrefs.SetString("monetizacion", "ArcadeVR");
                Application.Quit();
                break;
            case ('E'):

                PlayerProgreso.instance.DarTodasLasCopas();
                m_Controlador.ActualizarPorcentajesTrofeosYAchievements();

                break;
            case ('C'):
                if(PlayerProgreso.instance.GetRango()<50)
                {
                    PlayerProgreso.instance.SetRango(PlayerProgreso.instance.GetRango() + 10);
                    PlayerProgreso.instance.RecalcularExperienciaRango();
                }
                
                break;
            case ('M'):

                PlayerProgreso.instance.monedas+=20000;
                break;

        }
        

    }

    /// <summary>
    /// With shift true, the state is not changed and only the event is raised. Update sets
    /// modoMayusculas itself just before this call.
    /// </summary>
    public void AccionBotonMayusculas(bool shift = false)
    {
        if (!shift)
        {
            modoMayusculas = !modoMayusculas;
        }
        eventoCambioMayusculas.Invoke(modoMayusculas);
    }

    /// <summary>
    /// Polls every handled key each frame. Digits come only from the top-row keys, and letters are
    /// always sent lowercase.
    /// </summary>
    void Update()
    {
        //Numeros
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            AccionBotonTeclaEscribeTeclado("0");
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            AccionBotonTeclaEscribeTeclado("1");
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            AccionBotonTeclaEscribeTeclado("2");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            AccionBotonTeclaEscribeTeclado("3");
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            AccionBotonTeclaEscribeTeclado("4");
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            AccionBotonTeclaEscribeTeclado("5");
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            AccionBotonTeclaEscribeTeclado("6");
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            AccionBotonTeclaEscribeTeclado("7");
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            AccionBotonTeclaEscribeTeclado("8");
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            AccionBotonTeclaEscribeTeclado("9");
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            AccionBotonTeclaEscribeTeclado("q");

        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            AccionBotonTeclaEscribeTeclado("w");

        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            AccionBotonTeclaEscribeTeclado("r");

        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            AccionBotonTeclaEscribeTeclado("e");

        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            AccionBotonTeclaEscribeTeclado("t");

        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            AccionBotonTeclaEscribeTeclado("y");

        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            AccionBotonTeclaEscribeTeclado("u");

        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            AccionBotonTeclaEscribeTeclado("i");

        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            AccionBotonTeclaEscribeTeclado("o");

        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            AccionBotonTeclaEscribeTeclado("p");

        }
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            AccionBotonBorrar();

        }
        // Holding either shift key forces caps on and releasing it forces caps off, which
        // overrides any CapsLock toggle.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            modoMayusculas = true;
            AccionBotonMayusculas(true);

        }
        else if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            modoMayusculas = false;
            AccionBotonMayusculas(true);

        }
        if (Input.GetKeyDown(KeyCode.RightShift))
        {
            modoMayusculas = true;
            AccionBotonMayusculas(true);

        }
        else if (Input.GetKeyUp(KeyCode.RightShift))
        {
            modoMayusculas = false;
            AccionBotonMayusculas(true);

        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            AccionBotonTeclaEscribeTeclado("a");

        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            AccionBotonTeclaEscribeTeclado("s");

        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            AccionBotonTeclaEscribeTeclado("f");

        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            AccionBotonTeclaEscribeTeclado("d");

        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            AccionBotonTeclaEscribeTeclado("g");

        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            AccionBotonTeclaEscribeTeclado("h");

        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            AccionBotonTeclaEscribeTeclado("j");

        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            AccionBotonTeclaEscribeTeclado("k");

        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            AccionBotonTeclaEscribeTeclado("l");

        }
        // CapsLock flips the current state instead of setting it.
        if (Input.GetKeyDown(KeyCode.CapsLock))
        {
            AccionBotonMayusculas();

        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            AccionBotonTeclaEscribeTeclado("z");

        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            AccionBotonTeclaEscribeTeclado("x");

        }
        if (Input.GetKeyDown(KeyCode.V))
        {
            AccionBotonTeclaEscribeTeclado("v");

        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            AccionBotonTeclaEscribeTeclado("c");

        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            AccionBotonTeclaEscribeTeclado("b");

        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            AccionBotonTeclaEscribeTeclado("n");

        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            AccionBotonTeclaEscribeTeclado("m");

        }
        // A space is sent like any other key, so mode 2's numeric filter drops it.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            AccionBotonTeclaEscribeTeclado(" ");

        }
    }
}
