using UnityEngine;
using System.Collections.Generic;

public class GameText 
{
    Dictionary<string, string[]> text = new Dictionary<string, string[]>();

    /// <summary>
    /// Throws KeyNotFoundException when the key was never loaded.
    /// </summary>
    public string this[string key, params object[] args]
    {
        get
        {
            return FillString(text[key], args);
        }
    }

    public void Load(TextAsset textAsset)
    {
        // Splits on CRLF or LF, so a file saved with either line ending gives its lines.
        string[] lines = textAsset.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);

        string[] record;
        
        
        
        for (int i = 0; i < lines.Length; i++)
        {
            record = lines[i].Split('|');
            // Lines without a '|' are skipped. Text after a second '|' is ignored, and a repeated
            // key makes Add throw.
            if (record.Length == 1)
            {
                continue;
            }


            // Each '?' in the text marks a placeholder, so n question marks give n + 1 pieces.
            text.Add(record[0], record[1].Split('?'));
        }

    }

    /// <summary>
    /// Puts args[i] after piece i. Missing args leave a literal '?' in place. Extra args still
    /// append after the last piece.
    /// </summary>
    public static string FillString(string[] value, params object[] args)
    {
        string result = string.Empty;

        for (int i = 0; i < value.Length; i++)
        {
            result += value[i];

            // Data is not sufficient to fill behind
            if (i >= args.Length)
            {
                // This is not the last one, fill '?'
                if (i < value.Length - 1)
                {
                    result += "?";
                }
                continue;
            }

            result += args[i];
        }

        return result;

    }
}
