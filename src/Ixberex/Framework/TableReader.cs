/*
 * Loads CSV tables from Resources into one string dictionary per row, keyed by the trimmed header
 * names. It parses numbers with the invariant culture and offers a lookup for threshold rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Reads a CSV text asset from Resources/Table/: a header row, then one row per line.
    /// </summary>
    public static class TableReader
    {
        public static List<Dictionary<string, string>> Read(string tableName, out string[] header)
        {
            var rows = new List<Dictionary<string, string>>();
            header = new string[0];
            var asset = Resources.Load<TextAsset>("Table/" + tableName);
            if (asset == null)
            {
                Log.e("Table not found: " + tableName);
                return rows;
            }
            // Carriage returns are removed so CRLF and LF files split into the same lines.
            var lines = asset.text.Replace("\r", "").Split('\n');
            header = Array.ConvertAll(lines[0].Split(','), x => x.Trim());
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                var cells = lines[i].Split(',');
                var row = new Dictionary<string, string>();
                for (int j = 0; j < header.Length; j++)
                {
                    // Short rows get empty strings for missing columns; cells beyond the header
                    // are dropped, and a repeated header name keeps the later cell.
                    row[header[j]] = j < cells.Length ? cells[j].Trim() : "";
                }
                rows.Add(row);
            }
            return rows;
        }

        public static int ToInt(string text)
        {
            // Throws on empty or non-numeric text, including the empty cells filled in above.
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        public static float ToFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The row with the largest key not above key (rows sorted by key), else the first row.
        /// </summary>
        public static T FindAtOrBelow<T>(List<T> list, int key, Func<T, int> keyOf) where T : class
        {
            // Scans every row in list order. With keys 1, 5 and 10, key 7 gives the row with 5,
            // and key 0 falls back to the row with 1.
            T result = list.Count > 0 ? list[0] : null;
            foreach (var item in list)
            {
                if (keyOf(item) <= key)
                {
                    result = item;
                }
            }
            return result;
        }
    }
}
