/*
 * Provides a per-platform base for achievements, leaderboards and a few lookup tables, as a Unity
 * component of which at most one copy is meant to stay alive. In Awake, each copy compares its
 * inspector-set platform with the configured one; the matching copy becomes the static instance
 * and the rest destroy their GameObjects. Subclasses implement the abstract platform calls and
 * report results through three protected On... methods, which raise the public events. The
 * concrete methods use no platform state, apart from DameMiMatricula, which builds on the
 * subclass's DameMiNombre. They translate between flag names and indices, car models and teams,
 * power-up types and achievement ids, and scene names and circuit labels.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract, so it is never attached directly: a scene holds concrete subclasses, and Awake keeps
/// only the one whose m_Plataforma matches the running configuration.
/// </summary>
public abstract class LogrosRecords : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake, by the copy whose platform matches Config.plataforma. It keeps its
    /// default null when no copy matches or when the arcade branch destroys the object first, so
    /// callers should check it before use. If two copies match, the last one to run Awake
    /// overwrites it.
    /// </summary>
    public static LogrosRecords instance;
    /// <summary>
    /// Set per component in the Unity inspector. Awake compares it with Config.plataforma to decide
    /// whether this copy survives.
    /// </summary>
    public GameManager.PlataformaJuego m_Plataforma;
    /// <summary>
    /// Forty-six achievements, which matches the ids DameNombreAchivement can produce: TK1 to TK45
    /// from the power-up switch, plus TK0 for the platinum case.
    /// </summary>
    public const int NUM_LOGROS = 46;

    /// <summary>
    /// The handler receives the fetched leaderboard rows, a flag named dosListados and the table
    /// name the rows belong to. The flag's meaning is set by whichever subclass raises the event.
    /// </summary>
    public delegate void IGSMResultadosEventHandler(object sender, List<Resultado> resultados, bool dosListados, string tabla);
    /// <summary>
    /// Raised only through OnResultadosObtenidos, since C# lets only the declaring class invoke an
    /// event directly. Subclasses must go through that method.
    /// </summary>
    public event IGSMResultadosEventHandler ResultadosObtenidos;

    /// <summary>
    /// Carries just the name of a leaderboard table, which subclasses report through
    /// OnTablaEncontrada.
    /// </summary>
    public delegate void IGSMTablaEncontradaEventHandler(object sender, string tabla);
    public event IGSMTablaEncontradaEventHandler TablaEncontrada;

    /// <summary>
    /// Reports the player's best result as an int, alongside the table name, once a subclass raises
    /// it through OnRecordSubido.
    /// </summary>
    public delegate void IGSMResultadoSubidoEventHandler(object sender, int miMejorResultado, string tabla);
    public event IGSMResultadoSubidoEventHandler RecordSubido;

    /// <summary>
    /// Every member from here to ComprobarYDarLogroPlatino is abstract, so each platform subclass
    /// must supply its own version. This class only fixes the signatures.
    /// </summary>
    public abstract void GuardarLogros();

    public abstract void InicializarLogros();
    /// <summary>
    /// Two overloads: this one takes bare table names, and the next takes InfoTabla entries that
    /// also carry a sort order.
    /// </summary>
    public abstract void InicializarTablas(string[] tablas);
    public abstract void InicializarTablas(List<InfoTabla> tablas);
    /// <summary>
    /// Returns void, so any rows must come back some other way, such as the ResultadosObtenidos
    /// event. The record parameter is a long that defaults to -1 when the caller passes none.
    /// </summary>
    public abstract void ObtenerResultadosAlrededorMioConTop(string tabla, int resultadosQueQuiero, bool esEvento, long record = -1);
    public abstract void SubirRecord(string tabla, int record);
    /// <summary>
    /// Takes a string id such as the TKn values built by DameNombreAchivement.
    /// </summary>
    public abstract void MarcarLogroCompletado(string idLogro);
    /// <summary>
    /// DameMiMatricula calls this and reads Length on the result, so implementations must return a
    /// non-null string. An empty string is allowed and gives the fallback plate.
    /// </summary>
    public abstract string DameMiNombre();

    public abstract void MostrarTienda();
    public abstract void ComprobarYDarLogroPlatino();

    /// <summary>
    /// Runs once per copy when Unity loads the component, before any Start. The two checks decide
    /// which copy survives and becomes the static instance.
    /// </summary>
    private void Awake()
    {
        // Checked first, so under this configuration every copy is destroyed, whatever its
        // platform, and instance is never assigned.
        if (Config.qualavan == true && Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            Destroy(this.gameObject); // Arcade en crickets no tiene logtos    
            return;
        }

        // Compared by value against the configured platform. Only the matching copy claims
        // instance and returns early, skipping the Destroy below.
        if (m_Plataforma == Config.plataforma)
        {
            instance = this;
            return;
        }
        // Destroy removes the whole GameObject, not just this component, so anything else attached
        // to it goes too. It takes effect at the end of the frame, not immediately.
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Subclasses call this after a leaderboard query. The sender argument is not used: subscribers
    /// always receive this instance as the sender.
    /// </summary>
    protected virtual void OnResultadosObtenidos(object sender, List<Resultado> resultados, bool dosListados, string tabla)
    {
        // Copies the event into a local first, so that an unsubscribe between the null check and
        // the call cannot leave a null delegate to invoke.
        IGSMResultadosEventHandler handler = ResultadosObtenidos;
        if (handler != null)
        {
            // Invokes every subscriber in turn, in the order they subscribed. An exception thrown
            // by one subscriber stops the rest and travels back to the subclass that raised the
            // event.
            handler(this, resultados, dosListados, tabla);
        }
    }

    /// <summary>
    /// Same local-copy pattern as above. Here too the sender parameter is ignored in favour of
    /// this.
    /// </summary>
    protected virtual void OnTablaEncontrada(object sender, string tabla)
    {
        IGSMTablaEncontradaEventHandler handler = TablaEncontrada;
        if (handler != null)
        {
            handler(this, tabla);
        }
    }

    /// <summary>
    /// Raises RecordSubido with the best-result value the subclass supplies, again passing this as
    /// the sender.
    /// </summary>
    protected virtual void OnRecordSubido(object sender, int miMejorResultado, string tabla)
    {
        IGSMResultadoSubidoEventHandler handler = RecordSubido;
        if (handler != null)
        {
            handler(this, miMejorResultado, tabla);
        }
    }

    /// <summary>
    /// Holds one leaderboard row. As a struct it is copied on assignment, so changing an element
    /// read out of a List&lt;Resultado&gt; does not change the stored row.
    /// </summary>
    public struct Resultado
    {
        public string usuario;
        public int record;
        public int posicion;
        /// <summary>
        /// A 64-bit unsigned user id, kept apart from the display name in usuario.
        /// </summary>
        public ulong id;
    }

    /// <summary>
    /// Sort direction passed with each table in InfoTabla. Ninguno is the third option, beside the
    /// two directions.
    /// </summary>
    public enum OrdenTabla
    {
        ascendente,
        descendente,
        ninguno
    }

    /// <summary>
    /// Pairs a table name with its OrdenTabla and feeds the List&lt;InfoTabla&gt; overload of
    /// InicializarTablas.
    /// </summary>
    public struct InfoTabla
    {
        public string nombre;
        public OrdenTabla orden;
    }

    /// <summary>
    /// Maps a flag name to its index with an exact, case-sensitive string switch. Names must match
    /// the case labels exactly, spaces and accents included. For example "Curaçao" gives 49, while
    /// "Curacao" falls to the default.
    /// </summary>
    public int NombreBanderaAInt(string nombreBander)
    {
        // A null argument matches no case and also reaches the default branch rather than
        // throwing.
        switch (nombreBander)
        {
            case "Afghanistan": return 0;
            case "Aland": return 1;
            case "Albania": return 2;
            case "Algeria": return 3;
            case "American Samoa" : return 4;
            case "Andorra": return 5;
            case "Angola": return 6;
            case "Anguilla": return 7;
            case "Antarctica": return 8;
            case "Antigua and Barbuda": return 9;
            case "Argentina": return 10;
            case "Armenia": return 11;
            case "Aruba": return 12;
            case "Australia": return 13;
            case "Austria": return 14;
            case "Azerbaijan": return 15;
            case "Bahrain": return 16;
            case "Bangladesh": return 17;
            case "Barbados": return 18;
            case "Belarus": return 19;
            case "Belgium": return 20;
            case "Belize": return 21;
            case "Benin": return 22;
            case "Bermuda": return 23;
            case "Bhutan": return 24;
            case "Bolivia": return 25;
            case "Bosnia and Herzegovina": return 26;
            case "Botswana": return 27;
            case "Brazil": return 28;
            case "British Virgin Islands": return 29;
            case "Brunei": return 30;
            case "Bulgaria": return 31;
            case "Burkina Faso": return 32;
            case "Burundi": return 33;
            case "Cambodia": return 34;
            case "Cameroon": return 35;
            case "Canada": return 36;
            case "Cape Verde": return 37;
            case "Cayman Islands": return 38;
            case "Central African Republic": return 39;
            case "Chad": return 40;
            case "Chile": return 41;
            case "China": return 42;
            case "Colombia": return 43;
            case "Comoros": return 44;
            case "Cook Islands": return 45;
            case "Costa Rica": return 46;
            case "Croatia": return 47;
            case "Cuba": return 48;
            case "Curaçao": return 49;
            case "Cyprus": return 50;
            case "Cyprus No Mans Area": return 51;
            case "Czech Republic": return 52;
            case "Democratic Republic of the Congo": return 53;
            case "Denmark": return 54;
            case "Djibouti": return 55;
            case "Dominica": return 56;
            case "Dominican Republic": return 57;
            case "East Timor": return 58;
            case "Ecuador": return 59;
            case "Egypt": return 60;
            case "El Salvador": return 61;
            case "Equatorial Guinea": return 62;
            case "Eritrea": return 63;
            case "Estonia": return 64;
            case "Ethiopia": return 65;
            case "Falkland Islands": return 66;
            case "Faroe Islands": return 67;
            case "Federated States of Micronesia": return 68;
            case "Fiji": return 69;
            case "Finland": return 70;
            // Team flags sit in the middle of the alphabetical list, so indices 71 to 94 belong to
            // team artwork, and country indices resume at 95 with France.
            case "flag_CamelTeam": return 71;
            case "flag_CavallinoTeam": return 72;
            case "flag_EagleTeam": return 73;
            case "flag_GallusTeam": return 74;
            case "flag_GermanTeam": return 75;
            case "flag_GrandToro": return 76;
            case "flag_MCAlien": return 77;
            case "flag_MiniToro": return 78;
            case "flag_OliveTeam": return 79;
            case "flag_SnakeTeam": return 80;

            // These fourteen names follow the same numbering: flags_team_11 is 81, and each later
            // suffix adds one, up to flags_team_24 at 94.
            case "flags_team_11": return 81;
            case "flags_team_12": return 82;
            case "flags_team_13": return 83;
            case "flags_team_14": return 84;
            case "flags_team_15": return 85;
            case "flags_team_16": return 86;
            case "flags_team_17": return 87;
            case "flags_team_18": return 88;
            case "flags_team_19": return 89;
            case "flags_team_20": return 90;
            case "flags_team_21": return 91;
            case "flags_team_22": return 92;
            case "flags_team_23": return 93;
            case "flags_team_24": return 94;
            case "France": return 95;
            case "French Polynesia": return 96;
            case "French Southern and Antarctic Lands": return 97;
            case "Gabon": return 98;
            case "Gambia": return 99;
            case "Georgia": return 100;
            case "Germany": return 101;
            case "Greece": return 102;
            case "Greenland": return 103;
            case "Grenada": return 104;
            case "Guam": return 105;
            case "Guatemala": return 106;
            case "Guernsey": return 107;
            case "Guinea": return 108;
            case "Guinea Bissau": return 109;
            case "Guyana": return 110;
            case "Haiti": return 111;
            case "Heard Island and McDonald Islands": return 112;
            case "Honduras": return 113;
            case "Hong Kong S.A.R": return 114;
            case "Hungary": return 115;
            case "Iceland": return 116;
            case "India": return 117;
            case "Indian Ocean Territories": return 118;
            case "Indonesia": return 119;
            case "Iran": return 120;
            case "Iraq": return 121;
            case "Ireland": return 122;
            case "Isle of Man": return 123;
            case "Israel": return 124;
            case "Italy": return 125;
            case "Ivory Coast": return 126;
            case "Jamaica": return 127;
            case "Japan": return 128;
            case "Jersey": return 129;
            case "Jordan": return 130;
            case "Kazakhstan": return 131;
            case "Kenya": return 132;
            case "Kiribati": return 133;
            case "Kosovo": return 134;
            case "Kuwait": return 135;
            case "Kyrgyzstan": return 136;
            case "Laos": return 137;
            case "Latvia": return 138;
            case "Lebanon": return 139;
            case "Lesotho": return 140;
            case "Liberia": return 141;
            case "Libya": return 142;
            case "Liechtenstein": return 143;
            case "Lithuania": return 144;
            case "Luxembourg": return 145;
            case "Macao S.A.R": return 146;
            case "Macedonia": return 147;
            case "Madagascar": return 148;
            case "Malawi": return 149;
            case "Malaysia": return 150;
            case "Mali": return 151;
            case "Malta": return 152;
            case "Mars": return 153;
            case "Marshall Islands": return 154;
            case "Mauritania": return 155;
            case "Mauritius": return 156;
            case "Mexico": return 157;
            case "Moldova": return 158;
            case "Monaco": return 159;
            case "Mongolia": return 160;
            case "Montenegro": return 161;
            case "Montserrat": return 162;
            case "Morocco": return 163;
            case "Mozambique": return 164;
            case "Myanmar": return 165;
            case "Namibia": return 166;
            case "Nepal": return 167;
            case "Netherlands": return 168;
            case "New Caledonia": return 169;
            case "New Zealand": return 170;
            case "Nicaragua": return 171;
            case "Niger": return 172;
            case "Nigeria": return 173;
            case "Niue": return 174;
            case "Norfolk Island": return 175;
            case "North Korea": return 176;
            case "Northern Cyprus": return 177;
            case "Northern Mariana Islands": return 178;
            case "Norway": return 179;
            case "Oman": return 180;
            case "Pakistan": return 181;
            case "Palau": return 182;
            case "Palestine": return 183;
            case "Panama": return 184;
            case "Papua New Guinea": return 185;
            case "Paraguay": return 186;
            case "Peru": return 187;
            case "Philippines": return 188;
            case "Pitcairn Islands": return 189;
            case "Poland": return 190;
            case "Portugal": return 191;
            case "Puerto Rico": return 192;
            case "Qatar": return 193;
            case "Republic of Congo": return 194;
            case "Republic of Serbia": return 195;
            case "Romania": return 196;
            case "Russia": return 197;
            case "Rwanda": return 198;
            case "Saint Barthelemy": return 199;
            case "Saint Helena": return 200;
            case "Saint Kitts and Nevis": return 201;
            case "Saint Lucia": return 202;
            case "Saint Martin": return 203;
            case "Saint Pierre and Miquelon": return 204;
            case "Saint Vincent and the Grenadines": return 205;
            case "Samoa": return 206;
            case "San Marino": return 207;
            case "Sao Tome and Principe": return 208;
            case "Saudi Arabia": return 209;
            case "Senegal": return 210;
            case "Seychelles": return 211;
            case "Siachen Glacier": return 212;
            case "Sierra Leone": return 213;
            case "Singapore": return 214;
            case "Sint Maarten": return 215;
            case "Slovakia": return 216;
            case "Slovenia": return 217;
            case "Solomon Islands": return 218;
            case "Somalia": return 219;
            case "Somaliland": return 220;
            case "South Africa": return 221;
            case "South Georgia and South Sandwich Islands": return 222;
            case "South Korea": return 223;
            case "South Sudan": return 224;
            case "Spain": return 225;
            case "Sri Lanka": return 226;
            case "Sudan": return 227;
            case "Suriname": return 228;
            case "Swaziland": return 229;
            case "Sweden": return 230;
            case "Switzerland": return 231;
            case "Syria": return 232;
            case "Taiwan": return 233;
            case "Tajikistan": return 234;
            case "Thailand": return 235;
            case "The Bahamas": return 236;
            case "Togo": return 237;
            case "Tonga": return 238;
            case "Trinidad and Tobago": return 239;
            case "Tunisia": return 240;
            case "Turkey": return 241;
            case "Turkmenistan": return 242;
            case "Turks and Caicos Islands": return 243;
            case "Uganda": return 244;
            case "Ukraine": return 245;
            case "United Arab Emirates": return 246;
            case "United Kingdom": return 247;
            case "United Republic of Tanzania": return 248;
            case "United States of America": return 249;
            case "United States Virgin Islands": return 250;
            case "Uruguay": return 251;
            case "Uzbekistan": return 252;
            case "Vanuatu": return 253;
            case "Venezuela": return 254;
            case "Vietnam": return 255;
            case "Wallis and Futuna": return 256;
            case "Western Sahara": return 257;
            case "Yemen": return 258;
            case "Zimbabwe": return 259;
            // Any unknown name returns 254, the same index as "Venezuela". So
            // IntANombreDeBandera(NombreBanderaAInt("Atlantis")) gives "Venezuela", and the caller
            // cannot tell a failed lookup from a real one.
            default: return 254;
        }
    }

    /// <summary>
    /// The inverse of NombreBanderaAInt, with the same 260 entries from 0 to 259, so a listed name
    /// turned into an index and back gives the same string. Both tables must be edited together to
    /// keep that round trip.
    /// </summary>
    public string IntANombreDeBandera(int numeroBandera)
    {
        // Valid input is 0 to 259. Negative numbers and anything above 259 skip every case.
        switch (numeroBandera)
        {
            case 0: return "Afghanistan";
            case 1: return "Aland";
            case 2: return "Albania";
            case 3: return "Algeria";
            case 4: return "American Samoa";
            case 5: return "Andorra";
            case 6: return "Angola";
            case 7: return "Anguilla";
            case 8: return "Antarctica";
            case 9: return "Antigua and Barbuda";
            case 10: return "Argentina";
            case 11: return "Armenia";
            case 12: return "Aruba";
            case 13: return "Australia";
            case 14: return "Austria";
            case 15: return "Azerbaijan";
            case 16: return "Bahrain";
            case 17: return "Bangladesh";
            case 18: return "Barbados";
            case 19: return "Belarus";
            case 20: return "Belgium";
            case 21: return "Belize";
            case 22: return "Benin";
            case 23: return "Bermuda";
            case 24: return "Bhutan";
            case 25: return "Bolivia";
            case 26: return "Bosnia and Herzegovina";
            case 27: return "Botswana";
            case 28: return "Brazil";
            case 29: return "British Virgin Islands";
            case 30: return "Brunei";
            case 31: return "Bulgaria";
            case 32: return "Burkina Faso";
            case 33: return "Burundi";
            case 34: return "Cambodia";
            case 35: return "Cameroon";
            case 36: return "Canada";
            case 37: return "Cape Verde";
            case 38: return "Cayman Islands";
            case 39: return "Central African Republic";
            case 40: return "Chad";
            case 41: return "Chile";
            case 42: return "China";
            case 43: return "Colombia";
            case 44: return "Comoros";
            case 45: return "Cook Islands";
            case 46: return "Costa Rica";
            case 47: return "Croatia";
            case 48: return "Cuba";
            case 49: return "Curaçao";
            case 50: return "Cyprus";
            case 51: return "Cyprus No Mans Area";
            case 52: return "Czech Republic";
            case 53: return "Democratic Republic of the Congo";
            case 54: return "Denmark";
            case 55: return "Djibouti";
            case 56: return "Dominica";
            case 57: return "Dominican Republic";
            case 58: return "East Timor";
            case 59: return "Ecuador";
            case 60: return "Egypt";
            case 61: return "El Salvador";
            case 62: return "Equatorial Guinea";
            case 63: return "Eritrea";
            case 64: return "Estonia";
            case 65: return "Ethiopia";
            case 66: return "Falkland Islands";
            case 67: return "Faroe Islands";
            case 68: return "Federated States of Micronesia";
            case 69: return "Fiji";
            case 70: return "Finland";
            // Indices 71 to 80 return the flag_ strings exactly as NombreBanderaAInt expects them,
            // prefix included.
            case 71: return "flag_CamelTeam";
            case 72: return "flag_CavallinoTeam";
            case 73: return "flag_EagleTeam";
            case 74: return "flag_GallusTeam";
            case 75: return "flag_GermanTeam";
            case 76: return "flag_GrandToro";
            case 77: return "flag_MCAlien";
            case 78: return "flag_MiniToro";
            case 79: return "flag_OliveTeam";
            case 80: return "flag_SnakeTeam";

            case 81: return "flags_team_11";
            case 82: return "flags_team_12";
            case 83: return "flags_team_13";
            case 84: return "flags_team_14";
            case 85: return "flags_team_15";
            case 86: return "flags_team_16";
            case 87: return "flags_team_17";
            case 88: return "flags_team_18";
            case 89: return "flags_team_19";
            case 90: return "flags_team_20";
            case 91: return "flags_team_21";
            case 92: return "flags_team_22";
            case 93: return "flags_team_23";
            case 94: return "flags_team_24";
            case 95: return "France";
            case 96: return "French Polynesia";
            case 97: return "French Southern and Antarctic Lands";
            case 98: return "Gabon";
            case 99: return "Gambia";
            case 100: return "Georgia";
            case 101: return "Germany";
            case 102: return "Greece";
            case 103: return "Greenland";
            case 104: return "Grenada";
            case 105: return "Guam";
            case 106: return "Guatemala";
            case 107: return "Guernsey";
            case 108: return "Guinea";
            case 109: return "Guinea Bissau";
            case 110: return "Guyana";
            case 111: return "Haiti";
            case 112: return "Heard Island and McDonald Islands";
            case 113: return "Honduras";
            case 114: return "Hong Kong S.A.R";
            case 115: return "Hungary";
            case 116: return "Iceland";
            case 117: return "India";
            case 118: return "Indian Ocean Territories";
            case 119: return "Indonesia";
            case 120: return "Iran";
            case 121: return "Iraq";
            case 122: return "Ireland";
            case 123: return "Isle of Man";
            case 124: return "Israel";
            case 125: return "Italy";
            case 126: return "Ivory Coast";
            case 127: return "Jamaica";
            case 128: return "Japan";
            case 129: return "Jersey";
            case 130: return "Jordan";
            case 131: return "Kazakhstan";
            case 132: return "Kenya";
            case 133: return "Kiribati";
            case 134: return "Kosovo";
            case 135: return "Kuwait";
            case 136: return "Kyrgyzstan";
            case 137: return "Laos";
            case 138: return "Latvia";
            case 139: return "Lebanon";
            case 140: return "Lesotho";
            case 141: return "Liberia";
            case 142: return "Libya";
            case 143: return "Liechtenstein";
            case 144: return "Lithuania";
            case 145: return "Luxembourg";
            case 146: return "Macao S.A.R";
            case 147: return "Macedonia";
            case 148: return "Madagascar";
            case 149: return "Malawi";
            case 150: return "Malaysia";
            case 151: return "Mali";
            case 152: return "Malta";
            case 153: return "Mars";
            case 154: return "Marshall Islands";
            case 155: return "Mauritania";
            case 156: return "Mauritius";
            case 157: return "Mexico";
            case 158: return "Moldova";
            case 159: return "Monaco";
            case 160: return "Mongolia";
            case 161: return "Montenegro";
            case 162: return "Montserrat";
            case 163: return "Morocco";
            case 164: return "Mozambique";
            case 165: return "Myanmar";
            case 166: return "Namibia";
            case 167: return "Nepal";
            case 168: return "Netherlands";
            case 169: return "New Caledonia";
            case 170: return "New Zealand";
            case 171: return "Nicaragua";
            case 172: return "Niger";
            case 173: return "Nigeria";
            case 174: return "Niue";
            case 175: return "Norfolk Island";
            case 176: return "North Korea";
            case 177: return "Northern Cyprus";
            case 178: return "Northern Mariana Islands";
            case 179: return "Norway";
            case 180: return "Oman";
            case 181: return "Pakistan";
            case 182: return "Palau";
            case 183: return "Palestine";
            case 184: return "Panama";
            case 185: return "Papua New Guinea";
            case 186: return "Paraguay";
            case 187: return "Peru";
            case 188: return "Philippines";
            case 189: return "Pitcairn Islands";
            case 190: return "Poland";
            case 191: return "Portugal";
            case 192: return "Puerto Rico";
            case 193: return "Qatar";
            case 194: return "Republic of Congo";
            case 195: return "Republic of Serbia";
            case 196: return "Romania";
            case 197: return "Russia";
            case 198: return "Rwanda";
            case 199: return "Saint Barthelemy";
            case 200: return "Saint Helena";
            case 201: return "Saint Kitts and Nevis";
            case 202: return "Saint Lucia";
            case 203: return "Saint Martin";
            case 204: return "Saint Pierre and Miquelon";
            case 205: return "Saint Vincent and the Grenadines";
            case 206: return "Samoa";
            case 207: return "San Marino";
            case 208: return "Sao Tome and Principe";
            case 209: return "Saudi Arabia";
            case 210: return "Senegal";
            case 211: return "Seychelles";
            case 212: return "Siachen Glacier";
            case 213: return "Sierra Leone";
            case 214: return "Singapore";
            case 215: return "Sint Maarten";
            case 216: return "Slovakia";
            case 217: return "Slovenia";
            case 218: return "Solomon Islands";
            case 219: return "Somalia";
            case 220: return "Somaliland";
            case 221: return "South Africa";
            case 222: return "South Georgia and South Sandwich Islands";
            case 223: return "South Korea";
            case 224: return "South Sudan";
            case 225: return "Spain";
            case 226: return "Sri Lanka";
            case 227: return "Sudan";
            case 228: return "Suriname";
            case 229: return "Swaziland";
            case 230: return "Sweden";
            case 231: return "Switzerland";
            case 232: return "Syria";
            case 233: return "Taiwan";
            case 234: return "Tajikistan";
            case 235: return "Thailand";
            case 236: return "The Bahamas";
            case 237: return "Togo";
            case 238: return "Tonga";
            case 239: return "Trinidad and Tobago";
            case 240: return "Tunisia";
            case 241: return "Turkey";
            case 242: return "Turkmenistan";
            case 243: return "Turks and Caicos Islands";
            case 244: return "Uganda";
            case 245: return "Ukraine";
            case 246: return "United Arab Emirates";
            case 247: return "United Kingdom";
            case 248: return "United Republic of Tanzania";
            case 249: return "United States of America";
            case 250: return "United States Virgin Islands";
            case 251: return "Uruguay";
            case 252: return "Uzbekistan";
            case 253: return "Vanuatu";
            case 254: return "Venezuela";
            case 255: return "Vietnam";
            case 256: return "Wallis and Futuna";
            case 257: return "Western Sahara";
            case 258: return "Yemen";
            case 259: return "Zimbabwe";
            // Out-of-range numbers return "Zimbabwe", the name for index 259, so -1 and 300 both
            // come back as that country.
            default: return "Zimbabwe";
        }
    }

    /// <summary>
    /// Picks the team for a car model. The result starts as GallusTeam, may be replaced by a debug
    /// override, and is then set by the switch for every car listed there.
    /// </summary>
    public Equipos DimeMiEquipo(Coches miCoche) {
        Equipos result = Equipos.GallusTeam;

        // The override counts only when Debugs.kForzarEquipoParaPiloto is not Equipos.NONE.
        // Because the switch runs afterwards, the forced team survives only for cars the switch
        // does not list.
        if (Debugs.kForzarEquipoParaPiloto != Equipos.NONE)
        {
            result = Debugs.kForzarEquipoParaPiloto;
        }

        // Each team gets two road cars and one F1_ car, except EagleTeam, which gets Kart, Mustang
        // and KartDeRecreativa plus F1_Eagle. There is no default branch, so any unlisted car
        // keeps the value set above.
        switch (miCoche)
        {
            case Coches.AlfaRomeo: result = Equipos.SnakeTeam; break;
            case Coches.Bmw: result = Equipos.SnakeTeam; break;
            case Coches.Bugatti: result = Equipos.OliveTeam; break;
            case Coches.JaguarCoupe: result = Equipos.OliveTeam; break;
            case Coches.KITT: result = Equipos.GrandToro; break;
            case Coches.Lambito: result = Equipos.GrandToro; break;
            case Coches.Escarabajo: result = Equipos.MiniToro; break;
            case Coches.Furgo: result = Equipos.MiniToro; break;
            case Coches.Competicion: result = Equipos.GallusTeam; break;
            case Coches.RenaultCopaTurbo: result = Equipos.GallusTeam; break;
            case Coches.Delorean: result = Equipos.MCAlien; break;
            case Coches.McLaren: result = Equipos.MCAlien; break;
            case Coches.Ferrari: result = Equipos.CaballinoTeam; break;
            case Coches.TestaRossa: result = Equipos.CaballinoTeam; break;
            case Coches.Gullwing: result = Equipos.GermanTeam; break;
            case Coches.MercedesAMG: result = Equipos.GermanTeam; break;
            case Coches.Kart: result = Equipos.EagleTeam; break;
            case Coches.Mustang: result = Equipos.EagleTeam; break;
            case Coches.KartDeRecreativa: result = Equipos.EagleTeam; break;
            case Coches.Mini: result = Equipos.CamelTeam; break;
            case Coches.Citroen2Caballos: result = Equipos.CamelTeam; break;
            case Coches.F1_Snake: result = Equipos.SnakeTeam; break;
            case Coches.F1_Olive: result = Equipos.OliveTeam; break;
            case Coches.F1_GrandToro: result = Equipos.GrandToro; break;
            case Coches.F1_MiniToro: result = Equipos.MiniToro; break;
            case Coches.F1_Gallus: result = Equipos.GallusTeam; break;
            case Coches.F1_McAlien: result = Equipos.MCAlien; break;
            case Coches.F1_Caballino: result = Equipos.CaballinoTeam; break;
            case Coches.F1_German: result = Equipos.GermanTeam; break;
            case Coches.F1_Eagle: result = Equipos.EagleTeam; break;
            case Coches.F1_Camel: result = Equipos.CamelTeam; break;
        }

        return result;
    }


    /// <summary>
    /// Builds the achievement id for a power-up type as "TK" followed by a number. These ids are
    /// the strings MarcarLogroCompletado receives.
    /// </summary>
    public string DameNombreAchivement(Powerup.TipoPowerup tipo, bool logroPlatino = false)
    {
        // The platinum flag takes priority over the type, so any tipo returns "TK0" when
        // logroPlatino is true.
        if (logroPlatino)
            return "TK0";

        // The numbers follow the case order below, not the declaration order of
        // Powerup.TipoPowerup, so changing an enum value's position does not change its id. For
        // example, hielo maps to "TK13" and platano to "TK40".
        switch (tipo)
        {
            case Powerup.TipoPowerup.brirero: return "TK1";
            case Powerup.TipoPowerup.escudo: return "TK2";
            case Powerup.TipoPowerup.gallinaBazoka: return "TK3";
            case Powerup.TipoPowerup.escudoPocionmini: return "TK4";
            case Powerup.TipoPowerup.brireroEscudo: return "TK5";
            case Powerup.TipoPowerup.escudoHieloPocionmini: return "TK6";
            case Powerup.TipoPowerup.bazokaBrirero: return "TK7";
            case Powerup.TipoPowerup.platanoEscudo: return "TK8";
            case Powerup.TipoPowerup.martilloEscudo: return "TK9";
            case Powerup.TipoPowerup.platanoPocionmaxi: return "TK10";
            case Powerup.TipoPowerup.platanoHielo: return "TK11";
            case Powerup.TipoPowerup.escudoPocionmaxi: return "TK12";
            case Powerup.TipoPowerup.hielo: return "TK13";
            case Powerup.TipoPowerup.martilloBazoka: return "TK14";
            case Powerup.TipoPowerup.bazoka: return "TK15";
            case Powerup.TipoPowerup.pocionmini: return "TK16";
            case Powerup.TipoPowerup.martilloPocionmaxi: return "TK17";
            case Powerup.TipoPowerup.escudoPlatanoPocionmini: return "TK18";
            case Powerup.TipoPowerup.bazokaPocionmaxi: return "TK19";
            case Powerup.TipoPowerup.martilloBrirero: return "TK20";
            case Powerup.TipoPowerup.brireropocionmaxi: return "TK21";
            case Powerup.TipoPowerup.martilloHielo: return "TK22";
            case Powerup.TipoPowerup.escudoMartilloPocionmini: return "TK23";
            case Powerup.TipoPowerup.gallinaBrirero: return "TK24";
            case Powerup.TipoPowerup.gallinaPlatano: return "TK25";
            case Powerup.TipoPowerup.gallina: return "TK26";
            case Powerup.TipoPowerup.gallinaPocionmaxi: return "TK27";
            case Powerup.TipoPowerup.gallinaMartillo: return "TK28";
            case Powerup.TipoPowerup.bazokaEscudo: return "TK29";
            case Powerup.TipoPowerup.gallinaHielo: return "TK30";
            case Powerup.TipoPowerup.gallinaPocionmini: return "TK31";
            case Powerup.TipoPowerup.platanoBrirero: return "TK32";
            case Powerup.TipoPowerup.gallinaEscudo: return "TK33";
            case Powerup.TipoPowerup.bazokaHielo: return "TK34";
            case Powerup.TipoPowerup.bazokaPlatano: return "TK35";
            case Powerup.TipoPowerup.platanoMartillo: return "TK36";
            case Powerup.TipoPowerup.martillo: return "TK37";
            case Powerup.TipoPowerup.hieloEscudo: return "TK38";
            case Powerup.TipoPowerup.escudoBrireroPocionmini: return "TK39";
            case Powerup.TipoPowerup.platano: return "TK40";
            case Powerup.TipoPowerup.bazokaPocionmini: return "TK41";
            case Powerup.TipoPowerup.hieloBrirero: return "TK42";
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini: return "TK43";
            case Powerup.TipoPowerup.pocionmaxi: return "TK44";
            case Powerup.TipoPowerup.hieloPocionmaxi: return "TK45";
            // Power-up types not listed return an empty string instead of an id.
            default: return "";
        }
    }

    /// <summary>
    /// Builds a short plate text from the player name: the first five characters, or the whole name
    /// if it is shorter. For example, "Alejandro" gives "Aleja" and "Ana" gives "Ana".
    /// </summary>
    public string DameMiMatricula() {
        string nombre = DameMiNombre();
        // Reading Length needs a non-null name from DameMiNombre. Only a truly empty name takes
        // the else branch.
        if (nombre.Length > 0)
        {
            string nombreMatricula = "";
            // The upper bound of 5 sets the plate length. The check inside the loop stops early on
            // shorter names, so indexing never runs past the string.
            for (int i = 0; i < 5; i++)
            {
                if (i >= nombre.Length)
                    break;

                // Appends characters one at a time. Each char is a UTF-16 unit, so a character
                // outside the Basic Multilingual Plane uses two of the five slots.
                nombreMatricula += nombre[i];
            }

            return nombreMatricula;
        }
        else
        {
            // Fallback plate text for an empty name.
            return "TK";
        }
    }

    /// <summary>
    /// Turns a Unity scene name into the circuit label for that track. The scene name must match in
    /// full, including its numeric prefix and suffix.
    /// </summary>
    public string ConvertirNombreEscenaANombreCircuito(string nombreEscena)
    {
        // Case-sensitive exact match. Some labels carry a trailing digit, as "Australia5" and
        // "Germany4" do, and callers receive them exactly as written here.
        switch (nombreEscena)
        {
            case "01_Melbourne_MD": return "Australia5";
            case "02_Sepang_MD": return "Malaysia";
            case "03_Shanghai_MD": return "China";
            case "04_Sakhir_MD": return "Bahrain";
            case "05_Catalunya_MD": return "Spain";
            case "06_Monaco_OK": return "Monaco";
            case "07_Gillesvilleneuve_MD": return "Canada5";
            case "08_Spielberg_MD": return "Austria";
            case "09_Silverstone_MD": return "England";
            case "10_Hockenheim_MD": return "Germany4";
            case "11_Budapest_MD": return "Hungary";
            case "12_Spa_MD": return "Belgium4";
            case "13_Monza_MD": return "Italy4";
            case "14_Singapore_NOCHE": return "Singapore";
            case "15_Suzuka_MD": return "Japan";
            case "16_Sochi_MD": return "Russia4";
            case "17_Austin_MD": return "United States4";
            case "18_Mexico_MD": return "Mexico";
            case "19_SaoPaulo_MD": return "Brazil";
            case "20_YasMarina_NOCHE": return "Arab Emirates4";
            case "21_Baku_MD": return "Azerbaijan4";
            // The test-drive scene maps to a plain label with no country.
            case "23_FirstDrive": return "Test Drive";
            // Unknown scene names, including null, return the literal "Error" instead of throwing,
            // so callers must compare against that string to detect a failed lookup.
            default: return "Error";
        }
    }
}
