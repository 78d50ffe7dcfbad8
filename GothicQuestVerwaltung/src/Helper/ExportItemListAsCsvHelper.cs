/*
 * Builds a UTF-8 CSV export of all items in memory. The column set is the union of data keys
 * across every item, ordered by ColumnOrder. The header row is translated through
 * TranslationHelper, and each item then gets one row, sorted by Name. The returned stream is
 * flushed and rewound to its start, and the writer is left open, so the caller can read the stream
 * directly.
 */
using CsvHelper;
using GothicQuestVerwaltung.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GothicQuestVerwaltung.Helper
{
    public static class ExportItemListAsCsvHelper
    {
        public static MemoryStream Export(RuntimeData inData)
        {
            // A set keeps a key that appears on many items from producing duplicate columns.
            var tmpHeaderList = new HashSet<string>();

            foreach (var tmp in inData.Items)
            {
                foreach (var tmpKey in tmp.Value.Keys)
                {
                    if (!tmpHeaderList.Contains(tmpKey))
                    {
                        tmpHeaderList.Add(tmpKey);
                    }
                }
            }

            List<string> tmpHeader = tmpHeaderList.ToList();

            // Sort keys work like this: "id" gives "0000", "text[1]" gives "0004", and "prot_fire"
            // gives "Xprot_fire". Digit-led keys sort ahead of "X" keys, so the listed columns
            // come first and the rest follow alphabetically.
            tmpHeader = tmpHeader.OrderBy(inItem => ColumnOrder(inItem)).ToList();

            MemoryStream tmpStream = new MemoryStream();
            StreamWriter tmpWriter = new StreamWriter(tmpStream, Encoding.UTF8);
            CsvSerializer tmpCSV = new CsvSerializer(tmpWriter);
            tmpCSV.Write(tmpHeader.Select(inItem => TranslationHelper.Instance().Translate(inItem)).ToArray());
            tmpCSV.WriteLine();

            foreach (var tmpItem in inData.Items.Values.OrderBy(inItem => inItem.Name))
            {
                List<string> tmpData = new List<string>();
                foreach (string tmpHeaderKey in tmpHeader)
                {
                    // Every row has one cell per header column, and a null value or missing key
                    // becomes an empty cell, which keeps the columns aligned.
                    tmpData.Add(tmpItem.GetData(tmpHeaderKey)?.ToString() ?? "");
                }

                tmpCSV.Write(tmpData.ToArray());
                tmpCSV.WriteLine();
            }

            // Without the flush, buffered text would not yet be in the stream, and resetting
            // Position lets the caller read from the beginning.
            tmpWriter.Flush();
            tmpStream.Position = 0;

            return tmpStream;
        }

        private static string[] SpezialSortOrder = new string[]
        {
            "id",
            "name",
            "description",
            "value",
            "text[1]"
        };

        /// <summary>
        /// This is built lazily on the first call and maps each special column name to its index in
        /// SpezialSortOrder.
        /// </summary>
        private static Dictionary<string, int> SpezialSortOrderWorkingDict = null;

        private static string ColumnOrder(string inColumnName)
        {
            if (SpezialSortOrderWorkingDict==null)
            {
                var tmpDict = new Dictionary<string, int>();
                for (int i=0;i<SpezialSortOrder.Length;i++)
                {
                    tmpDict.Add(SpezialSortOrder[i],i);
                }
                SpezialSortOrderWorkingDict = tmpDict;
            }

            // The lookup is case-sensitive, so "Name" falls into the "X" group rather than taking
            // position 1.
            if (SpezialSortOrderWorkingDict.TryGetValue(inColumnName, out int tmpResult))
            {
                // Padding to four digits keeps string ordering the same as numeric ordering.
                return tmpResult.ToString("0000");
            }
            return "X" + inColumnName;
        }
    }
}
