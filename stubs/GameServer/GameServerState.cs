// Stand-in for the data of the game's web server (www.kartserver.example, www.kartsgame.example): daily events, news, online status, versions, images and waiting-player counters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace StandIn
{
    public sealed class ServerEvent
    {
        public string Id;
        public string Image;        // picture name under TK_Resources/ without ".png", or null
        public string Name;
        public int Circuit;         // 1..22, the client's track list
        public string[] Cars = new string[0];
        public string[] Powerups = new string[0];
        public bool Fusions;
        public int Laps;
        public int Coins;
    }

    public sealed class ServerNewsItem
    {
        public string Tab;          // Noticia, Facebook, Instagram, Twitter, Discord, Videos
        public string Image;        // file name under TK_Resources/, or null
        public string Text;
        public string Link;         // or null
    }

    public sealed class ServerRequest
    {
        public string Path;
        public Dictionary<string, string> Fields;
    }

    public sealed class GameServerState
    {
        public DateTime EventsEndUtc;
        public readonly List<ServerEvent> Events = new List<ServerEvent>();
        public int NewsId = -1;
        public string News = "";
        public bool Online = true;
        public string OnlineInfo = "";
        public int CurrentVersion, RequiredVersion, ReviewVersion = -1;
        public readonly List<ServerNewsItem> BottomNews = new List<ServerNewsItem>();
        public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public int WaitingQuickRace, WaitingDailyEvent;
        public readonly List<ServerRequest> Received = new List<ServerRequest>();

        public static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAYAAADED76LAAAAD0lEQVR42mP4TwAwjAwFAIS1/wHNOWXHAAAAAElFTkSuQmCC");

        public static GameServerState Sample()
        {
            var s = new GameServerState { EventsEndUtc = DateTime.UtcNow.Date.AddDays(1), NewsId = 1, News = "Welcome to the new racing season!", CurrentVersion = 95001, RequiredVersion = 95001, ReviewVersion = 96000 };
            s.Events.Add(new ServerEvent { Id = "DIA_1", Image = "evento1", Name = "Street Cup", Circuit = 1, Cars = new[] { "Kart", "Mini", "Ferrari" }, Powerups = new[] { "platano", "bazoka", "escudo" }, Fusions = true, Laps = 3, Coins = 100 });
            s.Events.Add(new ServerEvent { Id = "DIA_2", Image = "evento2", Name = "F1 Challenge", Circuit = 9, Cars = new[] { "F1_Caballino", "F1_Camel" }, Powerups = new string[0], Fusions = false, Laps = 2, Coins = 150 });
            s.Events.Add(new ServerEvent { Id = "DIA_3", Name = "Chicken Night", Circuit = 14, Cars = new[] { "Lambito", "Bugatti" }, Powerups = new[] { "gallina", "hielo" }, Fusions = true, Laps = 4, Coins = 200 });
            s.BottomNews.Add(new ServerNewsItem { Tab = "Noticia", Image = "noticia1.png", Text = "Daily events are back", Link = "https://www.kartsgame.example/news" });
            s.BottomNews.Add(new ServerNewsItem { Tab = "Discord", Text = "Join the community", Link = "https://www.kartsgame.example/discord" });
            foreach (string name in new[] { "evento1.png", "evento2.png", "noticia1.png" }) s.Images[name] = BlankPng;
            return s;
        }

        // eventos_carreras5.php: events ¬ "newsId,news" ¬ "ON|OFF[~info]" ¬ "current,required,review" ¬ bottom news ("tab[~image]|text[~link]$" each).
        public string InfoAnswer(DateTime nowUtc)
        {
            var sb = new StringBuilder();
            if (Events.Count == 0) sb.Append("-1*-1*-1");
            else
            {
                sb.Append(Math.Max(0, (int)(EventsEndUtc - nowUtc).TotalSeconds).ToString(CultureInfo.InvariantCulture));
                foreach (ServerEvent e in Events.Take(3))
                    sb.Append('*').Append(e.Id).Append(e.Image != null ? "~" + e.Image : "").Append('|').Append(e.Name).Append('|')
                      .Append(e.Circuit.ToString(CultureInfo.InvariantCulture)).Append('|').Append(string.Join(",", e.Cars)).Append('|')
                      .Append(string.Join(",", e.Powerups)).Append('|').Append(e.Fusions ? "SI" : "NO").Append('|')
                      .Append(e.Laps.ToString(CultureInfo.InvariantCulture)).Append('|').Append(e.Coins.ToString(CultureInfo.InvariantCulture));
            }
            sb.Append('¬').Append(NewsId.ToString(CultureInfo.InvariantCulture)).Append(',').Append(NewsId >= 0 ? News : "");
            sb.Append('¬').Append(Online ? "ON" : "OFF").Append(string.IsNullOrEmpty(OnlineInfo) ? "" : "~" + OnlineInfo);
            sb.Append('¬').Append(string.Join(",", new[] { CurrentVersion, RequiredVersion, ReviewVersion }.Select(v => v.ToString(CultureInfo.InvariantCulture))));
            sb.Append('¬');
            foreach (ServerNewsItem n in BottomNews)
                sb.Append(n.Tab).Append(n.Image != null ? "~" + n.Image : "").Append('|').Append(n.Text).Append(n.Link != null ? "~" + n.Link : "").Append('$');
            return sb.ToString();
        }

        // tk_waiting.php: "quickRace,dailyEvent".
        public string WaitingAnswer() => WaitingQuickRace.ToString(CultureInfo.InvariantCulture) + "," + WaitingDailyEvent.ToString(CultureInfo.InvariantCulture);
    }
}
