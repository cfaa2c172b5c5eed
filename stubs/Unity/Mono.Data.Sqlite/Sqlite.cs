// Stand-in for Mono.Data.Sqlite (Unity's SQLite ADO.NET provider), handing on to Microsoft.Data.Sqlite:
// the connection takes Mono's connection strings ("URI=file:<path>" or "Data Source=<path>"), and
// commands return a Mono-named reader wrapping Microsoft's.
using System;
using Microsoft.Data.Sqlite;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Ms.SqliteConnection
    {
        public SqliteConnection(string connectionString) : base(Translate(connectionString)) { }

        /// <summary>Keeps only the database file of a Mono connection string ("Version=3" and the like are dropped).</summary>
        static string Translate(string connectionString)
        {
            string path = null;
            foreach (var part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant(), value = part.Substring(eq + 1).Trim();
                if (key == "uri" || key == "data source" || key == "datasource")
                    path = value.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? value.Substring(5) : value;
            }
            return new SqliteConnectionStringBuilder { DataSource = path ?? "" }.ToString();
        }

        public new SqliteCommand CreateCommand() => new SqliteCommand(null, this);
    }

    public class SqliteCommand : Ms.SqliteCommand
    {
        public SqliteCommand() { }
        public SqliteCommand(string commandText, SqliteConnection connection) : base(commandText, connection) { }
        public new SqliteDataReader ExecuteReader() => new SqliteDataReader(base.ExecuteReader());
    }

    public class SqliteParameter : Ms.SqliteParameter
    {
        public SqliteParameter(string name, object value) : base(name, value) { }
    }

    /// <summary>The rows of a query; columns are read by ordinal or name.</summary>
    public sealed class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader reader;
        internal SqliteDataReader(Ms.SqliteDataReader reader) { this.reader = reader; }

        public int FieldCount => reader.FieldCount;
        public object this[int ordinal] => reader[ordinal];
        public object this[string name] => reader[name];
        public bool Read() => reader.Read();
        public int GetOrdinal(string name) => reader.GetOrdinal(name);
        public string GetString(int ordinal) => reader.GetString(ordinal);
        public int GetInt32(int ordinal) => reader.GetInt32(ordinal);
        public object GetValue(int ordinal) => reader.GetValue(ordinal);
        public bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);
        public void Close() => reader.Close();
        public void Dispose() => reader.Dispose();
    }
}
