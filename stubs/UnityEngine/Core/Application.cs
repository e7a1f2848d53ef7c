// Stand-in for Unity's Application: paths, Quit/OpenURL (printed), platform and language facts of a Windows player.
using System;
using System.Globalization;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public static string persistentDataPath => Ensure(Engine.PersistentDataPathSetting
            ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "kart-standin"));
        public static string temporaryCachePath => Ensure(Path.Combine(Path.GetTempPath(), "kart-standin-cache"));
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory;

        static string Ensure(string path)
        {
            try { Directory.CreateDirectory(path); } catch (Exception) { }
            return path;
        }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version => "1.0";
        public static string unityVersion => "2019.4.0f1";
        public static string productName => "TouringKarts";
        public static string companyName => "Evvazo";
        public static string identifier => "com.evvazo.touringkarts";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (culture.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "es": return SystemLanguage.Spanish;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "ru": return SystemLanguage.Russian;
                    case "ca": return SystemLanguage.Catalan;
                    case "eu": return SystemLanguage.Basque;
                    case "nl": return SystemLanguage.Dutch;
                    case "pl": return SystemLanguage.Polish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode) => Engine.RequestQuit();

        public static void OpenURL(string url) => Console.WriteLine("[StandIn] OpenURL " + url);

        // A desktop player needs no permission for the microphone or camera.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }
}
