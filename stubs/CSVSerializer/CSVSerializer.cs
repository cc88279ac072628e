// Small working replacement for the CSVSerializer utility that DialogManager and the CSV data types use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CsvHelper;

public static class CSVSerializer
{
    /// <summary>
    /// The header row names public instance fields of T and every later non-empty row gives one T.
    /// Columns that name no field are skipped and empty cells keep the field's default.
    /// </summary>
    public static T[] Deserialize<T>(string text)
    {
        var items = new List<T>();
        // The separator is fixed: left unset, CsvHelper 34 guesses it from the text.
        var options = new CsvReaderOptions { Separator = ',', FormatProvider = CultureInfo.InvariantCulture };
        using (CsvReader reader = CsvReader.Create(new StringReader(text), options, false))
        {
            IReadOnlyList<string> header = reader.Headers;
            var fields = new FieldInfo[header.Count];
            for (int i = 0; i < header.Count; i++)
            {
                fields[i] = typeof(T).GetField(header[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
            }

            while (reader.Read())
            {
                string[] row = reader.Current.ToArray();
                if (Array.TrueForAll(row, string.IsNullOrEmpty))
                {
                    continue;
                }

                object item = Activator.CreateInstance(typeof(T));
                for (int i = 0; i < row.Length && i < fields.Length; i++)
                {
                    if (fields[i] != null && row[i] != "")
                    {
                        fields[i].SetValue(item, Convert(row[i], fields[i].FieldType));
                    }
                }
                items.Add((T)item);
            }
        }
        return items.ToArray();
    }

    /// <summary>
    /// An array takes one cell split at its commas, each part converted like a single value.
    /// </summary>
    private static object Convert(string value, Type type)
    {
        if (type.IsArray)
        {
            string[] parts = value.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                array.SetValue(Convert(parts[i], type.GetElementType()), i);
            }
            return array;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, value.Trim());
        }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
