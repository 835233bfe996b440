// Stand-in for NFCoreEx (the NoahFrame client core): the element manager that holds the config tables.
using System;
using System.Collections.Generic;

namespace NFCoreEx
{
    /// <summary>
    /// Config elements by table and id. Load reads root + "Config/Classes.txt" (one table name a line), then
    /// each table root + "Config/&lt;name&gt;.txt": tab-separated, the first line names the attributes, the
    /// first column is the element id; "\n" in a cell stands for a line break. Every text comes through the
    /// loader the caller hands in.
    /// </summary>
    public class NFCElementManager
    {
        public static readonly NFCElementManager Instance = new NFCElementManager();

        private class Table
        {
            public readonly List<string> Ids = new List<string>();
            public readonly Dictionary<string, Dictionary<string, string>> Elements = new Dictionary<string, Dictionary<string, string>>();
        }

        private Dictionary<string, Table> mTables = new Dictionary<string, Table>();

        /// <summary>Replaces all tables; a reload gives new element objects.</summary>
        public void Load(string root, Func<object, string> loader)
        {
            var tables = new Dictionary<string, Table>();
            foreach (string name in Lines(loader(root + "Config/Classes.txt")))
            {
                var table = new Table();
                string[] header = null;
                foreach (string line in Lines(loader(root + "Config/" + name + ".txt")))
                {
                    string[] cells = line.Split('\t');
                    if (header == null)
                    {
                        header = cells;
                        continue;
                    }
                    var element = new Dictionary<string, string>();
                    for (int i = 0; i < header.Length; i++)
                    {
                        element[header[i]] = i < cells.Length ? cells[i].Replace("\\n", "\n") : string.Empty;
                    }
                    table.Elements.Add(cells[0], element);
                    table.Ids.Add(cells[0]);
                }
                tables.Add(name, table);
            }
            mTables = tables;
        }

        /// <summary>Ids of a table in file order; empty when the table is not loaded.</summary>
        public string[] GetIds(string table)
        {
            return mTables.TryGetValue(table, out Table t) ? t.Ids.ToArray() : new string[0];
        }

        /// <summary>Attribute texts of an element, or null when the table or id is unknown.</summary>
        public Dictionary<string, string> GetElement(string table, string id)
        {
            return id != null && mTables.TryGetValue(table, out Table t) && t.Elements.TryGetValue(id, out var element) ? element : null;
        }

        private static IEnumerable<string> Lines(string text)
        {
            foreach (string line in (text ?? string.Empty).Split('\n'))
            {
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Length > 0)
                {
                    yield return trimmed;
                }
            }
        }
    }
}
