using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Fills a dictionary from the CSV TextAsset {path}{name}. The header row and blank lines are skipped,
/// fields are split on ',' with no quoting, and the key is the first column.
/// </summary>
public static class CsvParser
{
    /// <param name="clear">Empty the dictionary before loading.</param>
    /// <param name="overwrite">A repeated key replaces the earlier row instead of throwing.</param>
    public static void Load<TKey, TValue>(IDictionary dic, string name, string path, bool clear = false, bool overwrite = false) where TValue : CsvData_base, new()
    {
        TextAsset asset = Resources.Load<TextAsset>(path + name);
        if (asset == null)
        {
            Debug.LogError("CsvParser: no data " + path + name);
            return;
        }

        if (clear)
            dic.Clear();

        string[] lines = asset.text.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            if (string.IsNullOrWhiteSpace(line))
                continue;

            string[] columns = line.Split(',');
            TValue data = new TValue();
            data.Parse(columns);

            object key = Convert.ChangeType(columns[0], typeof(TKey));
            if (overwrite)
                dic[key] = data;
            else
                dic.Add(key, data);
        }
    }
}

public abstract class CsvData_base
{
    public abstract void Parse(string[] inputData);

    protected int ParseInt(string value)
    {
        return int.Parse(value);
    }

    protected bool ParseBool(string value)
    {
        return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
    }
}
