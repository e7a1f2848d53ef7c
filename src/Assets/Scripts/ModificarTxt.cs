/*
 * From the inspector context menu, reads textFile line by line, keeps only lines that begin with a
 * double quote, cuts out the part after '=', and writes those pieces one per line to a text file
 * under Assets/Resources/Language.
 */
using UnityEngine;

public class ModificarTxt : MonoBehaviour
{

    public TextAsset textFile;


    [ContextMenu("modifica")]
    void BorrarCosas()
    {
        var filePath = "Assets/Resources/Language/Cambio.txt";

        string newLines = "";


        var r = new System.IO.StringReader(textFile.text);
        string line;

        while ((line = r.ReadLine()) != null)
        {
            if(line.Length > 0 && line[0] == '"')
            {
                int primero = line.IndexOf("=");
                int ultimo = line.IndexOf(";");
                Debug.Log("1: " + line[primero] + " 2: " + line[ultimo]);
                // Starts two characters after '=' and takes ultimo - primero - 1 characters; for
                // example, "k" = "v"; has '=' at 4 and ';' at 9, which gives "v"; with the
                // semicolon.
                line = line.Substring(primero + 2, ultimo - primero -1);
                newLines += line + "\n";
            }
        }
        r.Close();


      System.IO.StreamWriter file = new System.IO.StreamWriter(filePath);

        file.WriteLine(newLines);
        Debug.Log(newLines);

        file.Close();
    }
}
