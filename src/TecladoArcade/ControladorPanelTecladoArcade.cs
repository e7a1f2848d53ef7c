/*
 * Runs an on-screen arcade keyboard panel that edits one text field in three modes: player name,
 * plate, or a numeric online code. Inicializar must run first, because it is the only place that
 * finds textArea and textoInput, which every other method uses. AbrirTeclado then sets the mode,
 * field width, length limit and starting text. Key presses arrive from UI buttons or from Update
 * polling the physical keyboard, and both paths go through the same AccionBoton methods, sharing
 * modoMayusculas. AccionBotonAceptarTexto writes the result to m_Controlador, the progress
 * singleton or ManagerMenu, and asks m_Controlador to close the panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Concrete subclass of the generic UnityEvent, marked serializable; AccionBotonMayusculas uses it
/// to send listeners the current capitals flag.
/// </summary>
[System.Serializable]
public class BoolEvent : UnityEngine.Events.UnityEvent<bool> { }

public class ControladorPanelTecladoArcade : MonoBehaviour
{
    private TextMeshProUGUI textoInput;


    /// <summary>
    /// Only read in mode 2, where it becomes the starting text of the field.
    /// </summary>
    string texto = "";
    /// <summary>
    /// Starts at 15 and is overwritten by AbrirTeclado for each mode.
    /// </summary>
    int maximoLetras = 15;
    public bool modoMayusculas = false;
    /// <summary>
    /// Hidden from the inspector; Inicializar creates it if nothing has assigned it.
    /// </summary>
    [HideInInspector] public BoolEvent eventoCambioMayusculas;
    public int tipoTeclado = 0; //0 Teclado nombre 15 letras, 1 matricula 5 letras, 2 codigo online 6 numeros

    RectTransform textArea;

    private string promoCode = "";
    int promoCodeValido = -1;

    public SeleccionArcade m_Controlador;

    /// <summary>
    /// Any mode other than 0, 1 or 2 still stores tipoTeclado but leaves size, limit and text
    /// unchanged, so accepting then does nothing.
    /// </summary>
    public void AbrirTeclado( int tipoTeclado)
    {
        this.tipoTeclado = tipoTeclado;
        if (tipoTeclado == 0)
        {
            textArea.sizeDelta = new Vector2(350, 70);
            maximoLetras = 15;
            // Preloads the saved name so editing continues from it; the limit is not applied here,
            // so preloaded text longer than the limit blocks typing until enough is deleted.
            textoInput.text = m_Controlador.nombreJugador;
        }
        else if (tipoTeclado == 1)
        {
            textArea.sizeDelta = new Vector2(250, 70);
            maximoLetras = 5;
            textoInput.text = m_Controlador.matriculaJugador;
        }
        else if(tipoTeclado == 2)
        {
            textArea.sizeDelta = new Vector2(250, 70);
            maximoLetras = 6;
            textoInput.text = texto;
        }
    }

    public void Inicializar()
    {
        // transform.Find returns null for a missing child, so a renamed child makes GetComponent
        // throw here.
        textArea = transform.Find("InputArea").GetComponent<RectTransform>();
        textoInput= transform.Find("InputArea/Txt_Input").GetComponent<TextMeshProUGUI>();

        textoInput.text = "";

        // Keeps listeners already attached and only creates the event when none exists.
        if (eventoCambioMayusculas == null)
        {
            eventoCambioMayusculas = new BoolEvent();
        }
    }

    public void AccionBotonTeclaEscribe(string tecla)
    {

        // The limit is checked before appending and counts the displayed text, spaces included.
        // With limit 5 and 4 characters, one more key is accepted and the next is refused.
        if (textoInput.text.Length >= maximoLetras)
        {
            return;
        }


        if (tipoTeclado == 2) //Comprobar que solo pueden introducir numeros
        {
            // A space or a letter fails int.TryParse and is dropped, so mode 2 accepts only digits
            // from Update.
            bool isANumber = int.TryParse(tecla, out int numero); //Comprmobar si la tecla que quieren escribir es un numero

            if (!isANumber)
            {
                return;
            }
        }

        // Digits and spaces are unchanged by ToUpper, so the flag only affects letters.
        if (modoMayusculas)
        {
            tecla = tecla.ToUpper();
        }

        textoInput.text = textoInput.text + tecla;

    }

    public void AccionBotonBorrar()
    {
        if (textoInput.text.Length > 0)
        {
            // Drops only the last character; an empty field is left as is.
            textoInput.text = textoInput.text.Remove(textoInput.text.Length - 1);
        }
    }

    /// <summary>
    /// With shift true the caller has already set modoMayusculas, and this only broadcasts it. With
    /// the default false, for caps lock or the on-screen button, the flag is toggled first.
    /// </summary>
    public void AccionBotonMayusculas(bool shift = false)
    {
        if(shift == false)
        {
            modoMayusculas = !modoMayusculas;
        }
        eventoCambioMayusculas.Invoke(modoMayusculas);
    }

    public void AccionBotonAceptarTexto()
    {
        if(tipoTeclado==0) {
            // An empty name is replaced by the default before storing, so the field also shows it.
            if (textoInput.text == "")
            {
                textoInput.text = "PLAYER";
            }
            m_Controlador.nombreJugador = textoInput.text;
            m_Controlador.text_nombre.text = textoInput.text;
            // Saved through the label text, which was just set equal to the input text.
            Progreso.PlayerProgreso.instance.SetNombreDelJugador(m_Controlador.text_nombre.text);
            m_Controlador.CerrarTeclado();
        }
        else if(tipoTeclado == 1)
        {
            if(textoInput.text == "")
            {
                // An empty plate falls back to its own default, the same way as the name in mode
                // 0.
                textoInput.text = "TK";
            }
            m_Controlador.matriculaJugador = textoInput.text;
            m_Controlador.text_matricula.text = textoInput.text;

            Progreso.PlayerProgreso.instance.SetMatriculaDelJugador(m_Controlador.text_matricula.text);
            m_Controlador.CerrarTeclado();
        } else if (tipoTeclado == 2)
        {
            // Empty or non-numeric text returns without closing, leaving the panel open. Typed
            // input is at most 6 digits, so it fits in an int.
            if (!int.TryParse(textoInput.text, out int idOnline))
            {
                return;
            }
            ManagerMenu.instance.idOnlineConAmigos = idOnline;
            m_Controlador.CerrarTeclado();
        }
    }


    private bool IsPromoCode(string texto)
    {
        // Uppercasing first makes "a12345678" pass and be stored as "A12345678".
        texto = texto.ToUpper();
        if (ComprobarSiEsUnPromoCode(texto) != -1)
        {
            promoCode = texto;
            return true;
        }
        else
        {
            // A failed check sets promoCodeValido to 1 and leaves promoCode untouched.
            promoCodeValido = 1;
            return false;
        }

    }

    /// <summary>
    /// Returns 0 for exactly 9 characters starting with A, E, C or M followed by 8 characters that
    /// char.IsNumber accepts, and -1 otherwise. For example, "M12345678" gives 0 and "M1234567X"
    /// gives -1.
    /// </summary>
    private int ComprobarSiEsUnPromoCode(string texto)
    {
        if (texto.Length == 9)
        {
            if (texto[0] == 'A' || texto[0] == 'E' || texto[0] == 'C' || texto[0] == 'M')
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
        }
        return -1;

    }

    /// <summary>
    /// Polls the physical keyboard every frame. Several keys pressed in the same frame are handled
    /// in the order of this chain, not the order in which they were pressed.
    /// </summary>
    private void Update()
    {

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                AccionBotonTeclaEscribe("0");
            }
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                AccionBotonTeclaEscribe("1");
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                AccionBotonTeclaEscribe("2");
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                AccionBotonTeclaEscribe("3");
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                AccionBotonTeclaEscribe("4");
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                AccionBotonTeclaEscribe("5");
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                AccionBotonTeclaEscribe("6");
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                AccionBotonTeclaEscribe("7");
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                AccionBotonTeclaEscribe("8");
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                AccionBotonTeclaEscribe("9");
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                AccionBotonTeclaEscribe("q");
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                AccionBotonTeclaEscribe("w");
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                AccionBotonTeclaEscribe("r");
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                AccionBotonTeclaEscribe("e");
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                AccionBotonTeclaEscribe("t");
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                AccionBotonTeclaEscribe("y");
            }
            if (Input.GetKeyDown(KeyCode.U))
            {
                AccionBotonTeclaEscribe("u");
            }
            if (Input.GetKeyDown(KeyCode.I))
            {
                AccionBotonTeclaEscribe("i");
            }
            if (Input.GetKeyDown(KeyCode.O))
            {
                AccionBotonTeclaEscribe("o");
            }
            if (Input.GetKeyDown(KeyCode.P))
            {
                AccionBotonTeclaEscribe("p");
            }
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                AccionBotonBorrar();
            }
            // Holding shift sets capitals and releasing it clears them. The broadcast passes true
            // so the flag is not toggled again. Releasing one shift key clears capitals even while
            // the other is still held.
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
                AccionBotonTeclaEscribe("a");
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                AccionBotonTeclaEscribe("s");
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                AccionBotonTeclaEscribe("f");
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                AccionBotonTeclaEscribe("d");
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                AccionBotonTeclaEscribe("g");
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                AccionBotonTeclaEscribe("h");
            }
            if (Input.GetKeyDown(KeyCode.J))
            {
                AccionBotonTeclaEscribe("j");
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                AccionBotonTeclaEscribe("k");
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                AccionBotonTeclaEscribe("l");
            }
            // Keys earlier in this chain that are pressed in the same frame are typed before the
            // text is accepted. Keys later in the chain, from Z onward, are typed afterwards into
            // the still-open field.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                AccionBotonAceptarTexto();
            }
            // Caps lock uses the toggling path, unlike the shift keys.
            if (Input.GetKeyDown(KeyCode.CapsLock))
            {
                AccionBotonMayusculas();
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                AccionBotonTeclaEscribe("z");
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                AccionBotonTeclaEscribe("x");
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                AccionBotonTeclaEscribe("v");
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                AccionBotonTeclaEscribe("c");
            }
            if (Input.GetKeyDown(KeyCode.B))
            {
                AccionBotonTeclaEscribe("b");
            }
            if (Input.GetKeyDown(KeyCode.N))
            {
                AccionBotonTeclaEscribe("n");
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                AccionBotonTeclaEscribe("m");
            }
            // A space is typed in modes 0 and 1 and refused in mode 2 by the digit check.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                AccionBotonTeclaEscribe(" ");
            }

    }
    
}
