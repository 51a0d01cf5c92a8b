/*
 * Awake loads one language file of KEY=value lines into a dictionary, and later lookups serve
 * values from it. Every lookup goes through getValue, which falls back to the key itself, and then
 * through applyTransform. Formatting happens before the casing change, so inserted arguments are
 * recased too.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance;

    const string LANGUAGE = "English";
    private Dictionary<string, string> values = new Dictionary<string, string>();

    void Awake()
    {
        instance = this;

        // Plain KEY=value lines; the value is everything after the first '='.
        string path = Path.Combine(Application.streamingAssetsPath, "Languages", LANGUAGE + ".txt");
        // A missing file makes ReadAllLines throw here, after instance is already set but before
        // any key is loaded. A key that appears again overwrites its earlier value.
        foreach (string line in File.ReadAllLines(path))
        {
            int split = line.IndexOf('=');
            // Requiring split > 0 skips lines with no '=' as well as lines that start with '=',
            // which would give an empty key.
            if (split > 0)
            {
                values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }
    }

    public string GetKeyValue(string key, TextTransform transform = TextTransform.Default)
    {
        return applyTransform(getValue(key), transform);
    }

    public string GetKeyValueWithFormat(string key, TextTransform transform, params object[] args)
    {
        // The invariant culture keeps 1.5 formatted with a dot whatever the device's locale.
        return applyTransform(string.Format(CultureInfo.InvariantCulture, getValue(key), args), transform);
    }

    // A missing key shows the key itself.
    private string getValue(string key)
    {
        string value;
        return values.TryGetValue(key, out value) ? value : key;
    }

    private string applyTransform(string text, TextTransform transform)
    {
        switch (transform)
        {
            case TextTransform.UpperCase:
                return text.ToUpperInvariant();
            case TextTransform.Capitalize:
                // The text is lowercased first, and then the first character and every character
                // after whitespace is uppercased: "hELLO wORLD" becomes "Hello World".
                char[] chars = text.ToLowerInvariant().ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (i == 0 || char.IsWhiteSpace(chars[i - 1]))
                    {
                        chars[i] = char.ToUpperInvariant(chars[i]);
                    }
                }
                return new string(chars);
        }
        return text;
    }
}
