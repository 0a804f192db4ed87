/*
 * Opens the source and destination SQLite connections, runs optional SQL on the destination before
 * and after copying, and copies each table by reading every source row and inserting it into a
 * same-named destination table. PreCopy must run first because it opens the connections that Copy
 * and PostCopy share, and PostCopy closes them. The destination table must already exist, with the
 * source's column names.
 */
using zalrovia.SqlCopy.Objects;
using Microsoft.Data.Sqlite;
using System;
using System.Linq;

namespace zalrovia.SqlCopy.Data
{
    public class CopyManager
    {
        CopyObject cObj;
        SqliteConnection source, destination;

        public CopyManager(CopyObject cObj)
        {
            this.cObj = cObj;
        }

        public void PreCopy()
        {
            source = new SqliteConnection(cObj.SourceConnectionString);
            source.Open();
            destination = new SqliteConnection(cObj.DestinationConnectionString);
            destination.Open();
            Execute(cObj.PreCopySql);
        }

        public void Copy(TableObject tab)
        {
            using (var reader = new SqliteCommand("SELECT * FROM \"" + tab.Name + "\"", source).ExecuteReader())
            using (var tran = destination.BeginTransaction())
            using (var insert = destination.CreateCommand())
            {
                var columns = Enumerable.Range(0, reader.FieldCount);
                // For a table with columns id and name this builds INSERT INTO "a" ("id","name")
                // VALUES ($0,$1).
                insert.CommandText = "INSERT INTO \"" + tab.Name + "\" (\"" + String.Join("\",\"", columns.Select(reader.GetName))
                    + "\") VALUES (" + String.Join(",", columns.Select(i => "$" + i)) + ")";
                // Throws for a missing table even when the source is empty.
                insert.Prepare();
                while (reader.Read())
                {
                    // Clearing first keeps exactly one parameter per placeholder for each row.
                    insert.Parameters.Clear();
                    foreach (var i in columns)
                        insert.Parameters.AddWithValue("$" + i, reader.GetValue(i));
                    insert.ExecuteNonQuery();
                }
                // If any insert throws, the transaction is disposed without commit, so none of
                // this table's rows stay.
                tran.Commit();
            }
        }

        public void PostCopy()
        {
            Execute(cObj.PostCopySql);
            source.Close();
            destination.Close();
        }

        /// <summary>
        /// Does nothing for null or empty SQL, and runs only against the destination.
        /// </summary>
        void Execute(string sql)
        {
            if (!String.IsNullOrEmpty(sql))
                new SqliteCommand(sql, destination).ExecuteNonQuery();
        }
    }
}
