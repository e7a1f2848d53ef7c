using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Los datos guardados del juego: se guardan en PlayerPrefs y sobreviven a un reinicio.
// Se lleva un indice de las claves para poder copiarlas a un archivo de backup y restaurarlas si se pierden.
public static class PersistentDataManager
{
    const string claveIndice = "PersistentDataManager.indice";
    const string archivoBackup = "backupDatos.json";

    public static bool guardando;

    static string RutaBackup { get { return Path.Combine(Application.persistentDataPath, archivoBackup); } }

    [System.Serializable]
    class Entrada
    {
        public string clave;
        public string tipo;
        public string valor;
    }

    [System.Serializable]
    class Backup
    {
        public List<Entrada> entradas = new List<Entrada>();
    }

    public static void LoadData()
    {
        if (!PlayerPrefs.HasKey(claveIndice) && File.Exists(RutaBackup))
        {
            Backup backup = JsonUtility.FromJson<Backup>(File.ReadAllText(RutaBackup));
            foreach (Entrada e in backup.entradas)
            {
                switch (e.tipo)
                {
                    case "i": SetInt(e.clave, int.Parse(e.valor)); break;
                    case "f": SetFloat(e.clave, float.Parse(e.valor, System.Globalization.CultureInfo.InvariantCulture)); break;
                    default: SetString(e.clave, e.valor); break;
                }
            }
        }
    }

    public static void SaveData(bool enSegundoPlano)
    {
        if (!enSegundoPlano)
        {
            PlayerPrefs.Save();
            return;
        }
        guardando = true;
        try { PlayerPrefs.Save(); } finally { guardando = false; }
    }

    public static void GuardarArchivoDeBackup()
    {
        Backup backup = new Backup();
        foreach (string registro in PlayerPrefs.GetString(claveIndice, "").Split('\n'))
        {
            if (registro.Length < 3) continue;
            string tipo = registro.Substring(0, 1);
            string clave = registro.Substring(2);
            if (!PlayerPrefs.HasKey(clave)) continue;
            string valor = tipo == "i" ? PlayerPrefs.GetInt(clave).ToString()
                : tipo == "f" ? PlayerPrefs.GetFloat(clave).ToString(System.Globalization.CultureInfo.InvariantCulture)
                : PlayerPrefs.GetString(clave);
            backup.entradas.Add(new Entrada { clave = clave, tipo = tipo, valor = valor });
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(RutaBackup, JsonUtility.ToJson(backup));
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static bool HasKey(string clave)
    {
        return PlayerPrefs.HasKey(clave);
    }

    public static int GetInt(string clave, int porDefecto = 0)
    {
        return PlayerPrefs.GetInt(clave, porDefecto);
    }

    public static float GetFloat(string clave, float porDefecto = 0f)
    {
        return PlayerPrefs.GetFloat(clave, porDefecto);
    }

    public static string GetString(string clave, string porDefecto = "")
    {
        return PlayerPrefs.GetString(clave, porDefecto);
    }

    public static void SetInt(string clave, int valor)
    {
        Indexar("i", clave);
        PlayerPrefs.SetInt(clave, valor);
    }

    public static void SetFloat(string clave, float valor)
    {
        Indexar("f", clave);
        PlayerPrefs.SetFloat(clave, valor);
    }

    public static void SetString(string clave, string valor)
    {
        Indexar("s", clave);
        PlayerPrefs.SetString(clave, valor);
    }

    static void Indexar(string tipo, string clave)
    {
        string registro = tipo + ":" + clave;
        string indice = PlayerPrefs.GetString(claveIndice, "");
        if (("\n" + indice + "\n").Contains("\n" + registro + "\n")) return;
        PlayerPrefs.SetString(claveIndice, indice.Length == 0 ? registro : indice + "\n" + registro);
    }
}
