/*
 * Picks and spawns the cars for a race: it decides the player's car, builds the pool of car names
 * AI opponents may take, places the player and each AI on the grid, and registers each AI's
 * identity in PartidaSync under its Photon view ID. The lookup methods map a Coches value to a
 * short nick, a driver name and a country, and map a driver name back to a country;
 * InstanciarCoches uses them to fill each car's CochePhoton.datosPiloto. Pool choice and naming
 * read the shared Config mode flags and PlayerProgreso, so those must be set before
 * InstanciarCoches runs. Online events bypass the pool rules and read per-race lists indexed by
 * numeroActualDeCarrera minus one.
 */
using System.Collections.Generic;
using UnityEngine;
using Progreso;
using IRDS.AI;
using IRDS.Game;
using EVP;

public partial class GameManager : MonoBehaviour {

    /// <summary>
    /// Maps a car to its short nick. Road cars and an F1 car are grouped to share a nick, e.g.
    /// MercedesAMG and F1_German both give "KURTZ"; any value without a branch, such as
    /// KartDeRecreativa, falls through to "CPU".
    /// </summary>
    public string matriculaDelCoche(Coches coche)
    {
        if (coche == Coches.Gullwing)return "WOLF";
        if (coche == Coches.MercedesAMG)return "KURTZ";
        if (coche == Coches.F1_German) return "KURTZ";
        if (coche == Coches.Ferrari ) return "PASTA";
        if (coche == Coches.TestaRossa)  return "STALI";
        if (coche == Coches.F1_Caballino) return "PASTA";
        if (coche == Coches.CarlinoGT ) return "CLINT";
        if (coche == Coches.KITT ) return "KITT";
        if (coche == Coches.F1_GrandToro ) return "CLINT";
        if (coche == Coches.RenaultCopaTurbo ) return "POULE";
        if (coche == Coches.Competicion ) return "EGGY";
        if (coche == Coches.F1_Gallus ) return "EGGY";
        if (coche == Coches.Delorean) return "BACK";
        if (coche == Coches.McLaren ) return "XENO";
        if (coche == Coches.F1_McAlien) return "BACK";
        if (coche == Coches.JaguarCoupe) return "HIRO";
        if (coche == Coches.Bugatti) return "VERMU";
        if (coche == Coches.F1_Olive ) return "VERMU";
        if (coche == Coches.Mini) return "KAPUR";
        if (coche == Coches.Citroen2Caballos ) return "OASIS";
        if (coche == Coches.F1_Camel) return "OASIS";
        if (coche == Coches.Furgo) return "WOODY";
        if (coche == Coches.Escarabajo) return "BULLY";
        if (coche == Coches.F1_MiniToro) return "WOODY";
        if (coche == Coches.AlfaRomeo) return "SERP";
        if (coche == Coches.Bmw) return "BITE";
        if (coche == Coches.F1_Snake) return "SERP";
        if (coche == Coches.Kart) return "CLAW";
        if (coche == Coches.Mustang) return "BEAK";
        if (coche == Coches.F1_Eagle) return "CLAW";

        // Fallback for every Coches value not tested above.
        return "CPU";

    }

    /// <summary>
    /// Uses the same grouping as matriculaDelCoche but yields the full driver name. PaisSegunPiloto
    /// searches these strings, so editing a name here can change that driver's country there.
    /// Unlisted cars get "CPU driver".
    /// </summary>
    public string pilotoDelCoche(Coches coche)
    {
        if (coche == Coches.Gullwing) return "Wolfgang Hunddog";
        if (coche == Coches.MercedesAMG) return "Kürtz Rottweiler";
        if (coche == Coches.F1_German) return "Kürtz Rottweiler";
        if (coche == Coches.Ferrari) return "Marco Pastafiori";
        if (coche == Coches.TestaRossa) return "Mark 'Stallion' Rampante";
        if (coche == Coches.F1_Caballino) return "Marco Pastafiori";
        if (coche == Coches.CarlinoGT) return "Clint Fastwood";
        if (coche == Coches.KITT) return "Johnny Hornyman";
        if (coche == Coches.F1_GrandToro) return "Clint Fastwood";
        if (coche == Coches.RenaultCopaTurbo) return "Jean François Poulet";
        if (coche == Coches.Competicion) return "Luc Les Oeufs";
        if (coche == Coches.F1_Gallus) return "Luc Les Oeufs";
        if (coche == Coches.Delorean) return "General Zorg";
        if (coche == Coches.McLaren) return "Xenomporh Rodríguez";
        if (coche == Coches.F1_McAlien) return "General Zorg";
        if (coche == Coches.JaguarCoupe) return "Hirohito Yakamura";
        if (coche == Coches.Bugatti) return "Giovanni Vermutti";
        if (coche == Coches.F1_Olive) return "Giovanni Vermutti";
        if (coche == Coches.Mini) return "Rajnesh Kapur";
        if (coche == Coches.Citroen2Caballos) return "Kenzaburo 'Oasis' Yuiko";
        if (coche == Coches.F1_Camel) return "Kenzaburo 'Oasis' Yuiko";
        if (coche == Coches.Furgo) return "Gunnar Woodrow";
        if (coche == Coches.Escarabajo) return "Paulo 'Matador' Sousa";
        if (coche == Coches.F1_MiniToro) return "Gunnar Woodrow";
        if (coche == Coches.AlfaRomeo)return "Lawrence 'Serpent' O'Hara";
        // The returned name ends with a space; PaisSegunPiloto matches by substring on "Ernesto",
        // so the space has no effect there.
        if (coche == Coches.Bmw) return "Ernesto 'Reptile' López ";
        if (coche == Coches.F1_Snake) return "Lawrence 'Serpent' O'Hara";
        if (coche == Coches.Kart) return "Tony 'The Claw' McMadden";
        if (coche == Coches.Mustang) return "Michael Acker";
        if (coche == Coches.F1_Eagle) return "Tony 'The Claw' McMadden";



        return "CPU driver";

    }

    /// <summary>
    /// Finds a country by substring search in the order written, the first match winning, so order
    /// matters if a name ever holds two keys. Example: "Kenzaburo 'Oasis' Yuiko" fails every test
    /// until "Kenzaburo" and returns "South Korea"; "CPU driver" matches nothing and gets "Spain".
    /// A null name throws NullReferenceException at the first Contains.
    /// </summary>
    public string PaisSegunPiloto(string nombrePiloto)
    {
        if (nombrePiloto.Contains("Wolfgang")) return "Germany";
            if (nombrePiloto.Contains("Kürtz"))return "Netherlands";
        if (nombrePiloto.Contains("Pastafiori")) return "Italy";
        if (nombrePiloto.Contains("Stallion")) return "United States of America";
        if (nombrePiloto.Contains("Fastwood")) return "United Kingdom";
        if (nombrePiloto.Contains("Hornyman")) return "United States of America";
        if (nombrePiloto.Contains("François")) return "France";
        if (nombrePiloto.Contains("Oeufs"))return "Belgium";
        if (nombrePiloto.Contains("Zorg")) return "Mars";
        if (nombrePiloto.Contains("Xenomporh")) return "Mars";
        if (nombrePiloto.Contains("Hirohito")) return "Japan";
        if (nombrePiloto.Contains("Giovanni")) return "Italy";
        if (nombrePiloto.Contains("Rajnesh")) return "India";
        if (nombrePiloto.Contains("Kenzaburo")) return "South Korea";
        if (nombrePiloto.Contains("Woodrow")) return "Iceland";
        if (nombrePiloto.Contains("Sousa")) return "Brazil";
        if (nombrePiloto.Contains("Lawrence")) return "Ireland";
        if (nombrePiloto.Contains("Ernesto")) return "Spain";
        if (nombrePiloto.Contains("McMadden")) return "United Kingdom";
        if (nombrePiloto.Contains("Acker")) return "Australia";


        // Fallback for any name that matches no key.
        return "Spain";
    }
    /// <summary>
    /// For every listed car this equals PaisSegunPiloto(pilotoDelCoche(coche)), e.g. Bmw gives
    /// "Ernesto 'Reptile' López " and then "Spain" either way; unlisted cars get "Mars" here but
    /// "Spain" through that route.
    /// </summary>
    public string paisDelCoche(Coches coche)
    {
        if (coche == Coches.Gullwing) return "Germany";
        if (coche == Coches.MercedesAMG) return "Netherlands";
        if (coche == Coches.F1_German) return "Netherlands";
        if (coche == Coches.Ferrari) return "Italy";
        if (coche == Coches.TestaRossa) return "United States of America";
        if (coche == Coches.F1_Caballino) return "Italy";
        if (coche == Coches.CarlinoGT) return "United Kingdom";
        if (coche == Coches.KITT) return "United States of America";
        if (coche == Coches.F1_GrandToro) return "United Kingdom";
        if (coche == Coches.RenaultCopaTurbo) return "France";
        if (coche == Coches.Competicion) return "Belgium";
        if (coche == Coches.F1_Gallus) return "Belgium";
        if (coche == Coches.Delorean) return "Mars";
        if (coche == Coches.McLaren) return "Mars";
        if (coche == Coches.F1_McAlien) return "Mars";
        if (coche == Coches.JaguarCoupe) return "Japan";
        if (coche == Coches.Bugatti) return "Italy";
        if (coche == Coches.F1_Olive) return "Italy";
        if (coche == Coches.Mini) return "India";
        if (coche == Coches.Citroen2Caballos) return "South Korea";
        if (coche == Coches.F1_Camel) return "South Korea";
        if (coche == Coches.Furgo) return "Iceland";
        if (coche == Coches.Escarabajo) return "Brazil";
        if (coche == Coches.F1_MiniToro) return "Iceland";
        if (coche == Coches.AlfaRomeo) return "Ireland";
        if (coche == Coches.Bmw) return "Spain";
        if (coche == Coches.F1_Snake) return "Ireland";
        if (coche == Coches.Kart) return "United Kingdom";
        if (coche == Coches.Mustang) return "Australia";
        if (coche == Coches.F1_Eagle) return "United Kingdom";

        return "Mars";

    }

    /// <summary>
    /// Returns the car names AI opponents may be given, as strings that callers turn back into
    /// Coches with Enum.Parse. Outside online events it walks the enum values from desde up to but
    /// not including hasta, leaving out any value in porSeparado.
    /// </summary>
    string[] DameArrayDeCochesDisponibles(bool forzarF1=false)
    {
        if(Config.modoDeJuego==Config.ModosDeJuego.carreraOnline && Config.modoEventoOnline == true)
        {
           // Online events use the list configured for the current race; numeroActualDeCarrera
           // counts from 1.
           return Config.cochesPermitidos[Config.numeroActualDeCarrera - 1];
        }


        // The default range 0 to 29 covers road and F1 cars together; online races that are not
        // events keep it.
        int desde = 0;
        int hasta = 30;
        List<Coches> porSeparado = new List<Coches>();

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline || Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
        {
            // Road cars 0 to 19 apply only when F1 isn't forced, difficulty is below 3 and Formula
            // mode is off; any other offline or quick race uses F1 cars 20 to 29.
            if (forzarF1 == false && PlayerProgreso.instance.dificultadActual < 3 && Config.modoFormulaTK==false)
            {
                desde = 0;
                hasta = 20;

                // At difficulty 2 these five cars are removed from the road-car range.
                if(PlayerProgreso.instance.dificultadActual == 2)
                {
                    porSeparado.Add(Coches.Mini);
                    porSeparado.Add(Coches.Furgo);
                    porSeparado.Add(Coches.Escarabajo);
                    porSeparado.Add(Coches.Citroen2Caballos);
                    porSeparado.Add(Coches.Kart);
                }
            }
            else
            {
                desde = 20;
                hasta = 30;
            }
        }

        int contador = 0;
        // Size is the range length minus the excluded cars, e.g. difficulty 2 gives 20 - 0 - 5 =
        // 15 slots, filled in enum order by the loop below; this count matches only while every
        // excluded car lies inside the range.
        string[] posibles = new string[hasta-desde- porSeparado.Count];
        for(int i=desde; i<hasta; i++)
        {
            if (!porSeparado.Contains((Coches)i))
            {
                posibles[contador] = ((Coches)i).ToString();
                contador++;
            }
        }

        return posibles;
    }


    /// <summary>
    /// Builds the grid. On the first race of a quick race or an online quick or friends session it
    /// deals out seven AI nicks, then spawns the player's car, then one AI per
    /// Config.cantidadDeIAs, and finally, while an online race waits for players, starts spawning
    /// the other Photon players' cars.
    /// </summary>
    private void InstanciarCoches()
    {
        if(Config.modoDeJuego == Config.ModosDeJuego.carreraRapida || 
            (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraRapidaOnline 
            || Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)))
        {
            if (Config.numeroActualDeCarrera == 1)
            {

                // Nicks are rebuilt only on race 1, so later races of the same session keep them.
                PlayerProgreso.instance.nicksPilotosIAEnTorneo = new string[7];
                // Indices run from 0 to the number of Coches names minus two, so the last declared
                // car is never drawn; after shuffling, the first seven indices give the nicks,
                // which needs at least seven entries.
                int numeroDecoches = System.Enum.GetNames(typeof(Coches)).Length - 1;
                int[] nums = new int[numeroDecoches];
                for (int i = 0; i < numeroDecoches; i++)
                {
                    nums[i] = i;
                }
                nums.Shuffle();
                for (int i = 0; i < 7; i++)
                {
                    PlayerProgreso.instance.nombresPilotosIAEnTorneo[i] = PlayerProgreso.instance.nombresPilotosIAEnTorneo[i];
                    PlayerProgreso.instance.nicksPilotosIAEnTorneo[i] = matriculaDelCoche((Coches)nums[i]);
                }
               

            }
        }

        // A new dictionary for this race's cars replaces any earlier one.
        cochesEnCircuito = new Dictionary<int, IRDSCarControllerAI>();
        IRDSPlaceCars col = IRDSPlaceCars.Instance;

        string cocheSeleccionado = DimeMiCoche().ToString();
        // The player starts behind all AIs, e.g. in slot 8 with 7 AIs.
        int posSalidaJugador = Config.cantidadDeIAs + 1;

        if(Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            if (estadoActualDelJuego == estadosDelJuego.EsperandoJugadoresEnCarrera && PlayerProgreso.instance.partidaConAmigosSinBots == true)
            {
                // In an online friends game without bots the slot equals the number of players in
                // the room instead.
                posSalidaJugador = PhotonNetwork.playerList.Length;
            }
            else
            {
                posSalidaJugador = Config.cantidadDeIAs + 1;
            }
        }

        GameObject jugador = InstanciarCocheJugador(col, cocheSeleccionado, posSalidaJugador);
        eleccionCartelEnBoxes.AñadirCartel(posSalidaJugador, jugador.transform);

        bool forzarF1Tk = false;
      
        // If the tutorial flag was never saved, the offline pool is forced to F1 cars.
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            forzarF1Tk = true;
        }

       

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            
            // The online branch ignores forzarF1Tk; shuffling the pool varies opponents from race
            // to race.
            string[] cochesDisponibles = DameArrayDeCochesDisponibles(false);
            cochesDisponibles.Shuffle();
            int cochesRestantes = Config.cantidadDeIAs;
            int indice = 0;
            for (int i = 0; i < cochesRestantes; i++)
            {
                // Wraps round when there are more AIs than names, so cars repeat; e.g. with 7 AIs
                // and a 3-car event list the fourth AI takes the first name again.
                if (indice >= cochesDisponibles.Length)
                {
                    indice = 0;
                }
                int pos = indice;
                indice++;



                Coches cocheEnCuestion = (Coches)System.Enum.Parse(typeof(Coches), cochesDisponibles[pos]);

                // An AI drawn with the player's car takes the next name in the shuffled pool
                // instead, wrapping to index 0 past the end.
                if (cocheEnCuestion == DimeMiCoche())
                {
                    pos++;
                    if (pos >= cochesDisponibles.Length) pos = 0;
                    cocheEnCuestion = (Coches)System.Enum.Parse(typeof(Coches), cochesDisponibles[pos]);
                }

                string nombrePiloto = pilotoDelCoche(cocheEnCuestion);

                if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraRapidaOnline ||
                    Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
                {
                    
                   // In online quick or friends sessions the name comes from the session's
                   // tournament list, indexed by AI number.
                   nombrePiloto = PlayerProgreso.instance.nombresPilotosIAEnTorneo[i];
                    
                }


                // posicionSalida holds this AI's grid slot and is advanced once the AI is placed.
                IRDSCarControllerAI ia = InstanciarCocheIA(col, posicionSalida, cochesDisponibles[pos], nombrePiloto);
                CochePhoton cph = ia.transform.GetComponent<CochePhoton>();
                cph.posSalida = posicionSalida;
                cph.datosPiloto.nombre = nombrePiloto;
                

                if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraRapidaOnline ||
                                    Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
                {
                   
                    // Here nick and country follow the tournament name; in other online modes they
                    // follow the car.
                    cph.datosPiloto.nick = PlayerProgreso.instance.nicksPilotosIAEnTorneo[i];
                    cph.datosPiloto.pais = PaisSegunPiloto(PlayerProgreso.instance.nombresPilotosIAEnTorneo[i]);
                }
                else
                {
                    cph.datosPiloto.nick = matriculaDelCoche(cocheEnCuestion);
                    cph.datosPiloto.pais = paisDelCoche(cocheEnCuestion);
                }

                int numParticulas = 0;

                // Random.Range on ints excludes the upper bound, so ran is 0 to 2 and on average
                // one AI in three gets a random drift-particle type from 0 to 5; the rest keep
                // type 0.
                int ran = Random.Range(0, 3);
                if (ran < 1) numParticulas = Random.Range(0, 6);

                cph.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)numParticulas;

                // Every AI gets helmet 1.
                int numCasco = 1;

                cph.cascoPiloto = numCasco;


                eleccionCartelEnBoxes.AñadirCartel(posicionSalida, ia.transform);

                posicionSalida++;
                VehicleController vctl = ia.GetComponent<VehicleController>();
                ConfiguracionKart cfg = ia.transform.GetComponent<ConfiguracionKart>();
                // Links the kart configuration to this car's VehicleController before cfg is
                // handed to AplicarDificultadIA.
                cfg.m_VehicelCtl = vctl;

                AplicarDificultadIA(cph, cocheEnCuestion, cfg);

                // PartidaSync keeps each AI's data in dictionaries keyed by Photon view ID;
                // Dictionary.Add throws ArgumentException if the ID is already present, so each
                // car may be registered only once.
                PartidaSync.instance.nicksPilotos.Add(cph.photonView.viewID, cph.datosPiloto.nick);
                PartidaSync.instance.nombresPilotos.Add(cph.photonView.viewID, cph.datosPiloto.nombre);

                PartidaSync.instance.particulasDerrapePilotos.Add(cph.photonView.viewID, (int)cph.particulaDerrape);
                PartidaSync.instance.cascosPilotos.Add(cph.photonView.viewID, cph.cascoPiloto);

                PartidaSync.instance.rangosPilotos.Add(cph.photonView.viewID, cph.datosPiloto.rango);
                PartidaSync.instance.rangosCoche.Add(cph.photonView.viewID, cph.datosPiloto.rangoCoche);
                PartidaSync.instance.banderasPilotos.Add(cph.photonView.viewID, cph.datosPiloto.pais);
                

                // Runs only when a pause screen is assigned; Unity's object truth test is also
                // false for a destroyed component.
                if (pantallaPausa)
                {

                    pantallaPausa.ActualizarJugadorPs4Online(-1);
                 

                }

                // Copies the car's total stats into the live physics limits; brakes are scaled to
                // a tenth, e.g. frenosTotal 800 gives maxBrakeForce 80, and the rigidbody mass
                // takes pesoTotal.
                vctl.maxSpeedForward = vctl.velocidadTotal;
                vctl.maxDriveForce = vctl.motorTotal;
                vctl.maxBrakeForce = vctl.frenosTotal * 0.1f;
                vctl.tireFriction = vctl.neumaticosTotal;
                ia.GetComponent<Rigidbody>().mass = vctl.pesoTotal;

                // In a friends game without bots the AI still exists and is registered, but is
                // parked far from the track with respawn blocked and physics paused so it takes no
                // part in the race.
                if(PlayerProgreso.instance.partidaConAmigosSinBots == true)
                {
                    cfg.transform.position = new Vector3(5000, 5000, 5000);
                    cfg.GetComponent<ColisionesCoche>().bloquearRespawnIA = true;
                    cfg.GetComponent<RigidbodyPause>().pause = true;
                }



            }


        }
        else // SI NO ES ONLINE
        {

            // The offline pool honours forzarF1Tk, so a player who has not done the tutorial races
            // against F1 cars.
            string[] cochesDisponibles = DameArrayDeCochesDisponibles(forzarF1Tk);
            cochesDisponibles.Shuffle();
            int indice = 0;
            for (int i = 0; i < Config.cantidadDeIAs; i++)
            {
                if (indice >= cochesDisponibles.Length)
                {
                    indice = 0;
                }
                int pos = indice;
                indice++;

                Coches cocheEnCuestion = (Coches)System.Enum.Parse(typeof(Coches), cochesDisponibles[pos]);

                // Same substitution as online, but indice also advances so the next AI moves past
                // the substituted name.
                if (cocheEnCuestion == DimeMiCoche())
                {
                    pos++;
                    indice++;
                    if (pos >= cochesDisponibles.Length) pos = 0;
                    cocheEnCuestion = (Coches)System.Enum.Parse(typeof(Coches), cochesDisponibles[pos]);
                }

                string nombrePiloto = pilotoDelCoche(cocheEnCuestion);

                if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
                {
                    
                    // Quick races name AIs from the tournament list set up on race 1 and derive
                    // the country from that name below.
                    nombrePiloto = PlayerProgreso.instance.nombresPilotosIAEnTorneo[i];
                    
                }

                

                // Offline AIs take grid slots 1 to cantidadDeIAs in order, ahead of the player's
                // slot.
                IRDSCarControllerAI ia = InstanciarCocheIA(col, i + 1, cochesDisponibles[pos], nombrePiloto);
                CochePhoton cph = ia.transform.GetComponent<CochePhoton>();
                cph.datosPiloto.nombre = nombrePiloto;
                cph.datosPiloto.nick = matriculaDelCoche(cocheEnCuestion);
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
                {
                    
                    cph.datosPiloto.pais = PaisSegunPiloto(nombrePiloto);
                    
                }
                else
                {
                    cph.datosPiloto.pais= paisDelCoche(cocheEnCuestion);
                }

                int numParticulas = 0;

                int ran = Random.Range(0, 3);
                if (ran < 1) numParticulas = Random.Range(0, 6);

                cph.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)numParticulas;

                int numCasco = 1;

                cph.cascoPiloto = numCasco;

                eleccionCartelEnBoxes.AñadirCartel(i + 1, ia.transform);


                VehicleController vctl = ia.GetComponent<VehicleController>();
                ConfiguracionKart cfg = ia.transform.GetComponent<ConfiguracionKart>();
                cfg.m_VehicelCtl = vctl;

                AplicarDificultadIA(cph, cocheEnCuestion, cfg);


                PartidaSync.instance.nicksPilotos.Add(cph.photonView.viewID, cph.datosPiloto.nick);
                PartidaSync.instance.nombresPilotos.Add(cph.photonView.viewID, cph.datosPiloto.nombre);
                PartidaSync.instance.rangosPilotos.Add(cph.photonView.viewID, cph.datosPiloto.rango);
                PartidaSync.instance.rangosCoche.Add(cph.photonView.viewID, cph.datosPiloto.rangoCoche);
                PartidaSync.instance.banderasPilotos.Add(cph.photonView.viewID, cph.datosPiloto.pais);

                PartidaSync.instance.particulasDerrapePilotos.Add(cph.photonView.viewID, (int)cph.particulaDerrape);
                PartidaSync.instance.cascosPilotos.Add(cph.photonView.viewID, cph.cascoPiloto);

                if (pantallaPausa != null)
                {
                    pantallaPausa.ActualizarJugadorPs4Online(-1);
                   
                }

                // If the mobile controller isn't available yet, EsperarAControladorMobile is
                // called instead of updating it now.
                if (controladorMobile != null)
                {
                    controladorMobile.ActualizarJugadorOnline(-1);
                }
                else
                {
                    EsperarAControladorMobile();
                }

                vctl.maxSpeedForward = vctl.velocidadTotal;
                vctl.maxDriveForce = vctl.motorTotal;
                vctl.maxBrakeForce = vctl.frenosTotal * 0.1f;
                vctl.tireFriction = vctl.neumaticosTotal;
                ia.GetComponent<Rigidbody>().mass = vctl.pesoTotal;

                if (PlayerProgreso.instance.partidaConAmigosSinBots == true)
                {
                    cfg.transform.position = new Vector3(5000, 5000, 5000);
                    cfg.GetComponent<ColisionesCoche>().bloquearRespawnIA = true;
                    cfg.GetComponent<RigidbodyPause>().pause = true;
                }


           

            }
        }

        // Remote players' cars are spawned by coroutines, so they appear after this method has
        // returned.
        if(Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && estadoActualDelJuego == estadosDelJuego.EsperandoJugadoresEnCarrera)
        {
           


            int posSalidaPlayer = 1;

            foreach (PhotonPlayer remot in PhotonNetwork.otherPlayers)
            {
                // Without bots remote players get consecutive slots counting from 1; otherwise -1
                // is passed as the slot.
                if (PlayerProgreso.instance.partidaConAmigosSinBots == true)
                {
                    StartCoroutine(GenerarNuevoCochePlayerPhoton(remot, posSalidaPlayer));
                    posSalidaPlayer++;
                }
                else
                {
                    StartCoroutine(GenerarNuevoCochePlayerPhoton(remot, -1));
                }
            }

        }
    }

    /// <summary>
    /// Chooses the player's car: online events use the car set for the current race; other modes
    /// read the saved choice, with a different key for quick races, and the Kinect arcade build
    /// overrides everything but events with KartDeRecreativa.
    /// </summary>
    public Coches DimeMiCoche()
    {
        int coche = 0;
        Coches cocheDecidido = Coches.Bmw;

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoEventoOnline == true)
        {
            cocheDecidido = (Coches)Config.cocheEvento[Config.numeroActualDeCarrera - 1];
            return cocheDecidido;
        }

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
        {
            // Quick races fall back to the value 28 when nothing has been saved.
            coche = PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28); 
        }
        else
        {
            // Other modes use -1 to mean nothing saved, which leaves the Bmw default, so a fresh
            // profile races the Bmw.
            coche = PersistentDataManager.GetInt("CochePersonal", -1);
        }

        

        // The arcade flag is checked before the saved value, so it wins over any stored choice.
        if(versionRecreativaConKinect==true)
        {
            cocheDecidido = Coches.KartDeRecreativa;
        }
        else if (coche != -1)
        {
            cocheDecidido = (Coches)coche;
        }

        return cocheDecidido;
    }

    
}
