/*
 * Holds one copy job read from a JSON file: two connection strings, optional SQL run before and
 * after copying, and the tables to copy.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace zalrovia.SqlCopy.Objects
{
    public class CopyObject
    {
        public string SourceConnectionString { get; set; }
        public string DestinationConnectionString { get; set; }
        public string PreCopySql { get; set; }
        public string PostCopySql { get; set; }
        public string PreCopyStatus { get; set; }
        public string PostCopyStatus { get; set; }
        /// <summary>
        /// Stays an empty list when the JSON omits Tables.
        /// </summary>
        public List<TableObject> Tables { get; set; } = new();

        public static CopyObject Read(string fileName)
        {
            return JsonSerializer.Deserialize<CopyObject>(System.IO.File.ReadAllText(fileName));
        }
    }
}
