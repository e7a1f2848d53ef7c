// Escuderias. El valor entero es el indice de su cartel en los boxes, de su logo y de su material de piloto;
// NONE va al final para que los recorridos hasta Length - 1 cubran solo los equipos.
public enum Equipos
{
    CaballinoTeam,
    CamelTeam,
    EagleTeam,
    GallusTeam,
    GrandToro,
    GermanTeam,
    MCAlien,
    MiniToro,
    OliveTeam,
    SnakeTeam,
    NONE
}
