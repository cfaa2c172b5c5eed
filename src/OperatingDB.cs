using DevelopEngine;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Owner of the local content database (persistentDataPath/AI/AI.db, downloaded at start-up).
/// </summary>
public class OperatingDB : MonoSingleton<OperatingDB>
{
    public DbAccess db;

    /// <summary>Opens the database file; call again after a new download to reopen it.</summary>
    public void CreateDataBase()
    {
        CloseDB();
        db = new DbAccess("Data Source=" + Application.persistentDataPath + "/AI/AI.db");
    }

    /// <summary>Closes the connection (if one was opened); db stays, closed, until the next CreateDataBase.</summary>
    public void CloseDB()
    {
        db?.CloseSqlConnection();
    }
}

/// <summary>
/// Queries on one SQLite connection. Table and column names come from the code; values from
/// outside go in as parameters (except the ready-made SQL literal of the first Select).
/// </summary>
public class DbAccess
{
    readonly SqliteConnection connection;

    public DbAccess(string connectionString)
    {
        connection = new SqliteConnection(connectionString);
        connection.Open();
    }

    /// <summary>Rows where column equals sqlLiteral, a value already written as SQL ('text').</summary>
    public SqliteDataReader Select(string table, string column, string sqlLiteral)
    {
        return Execute("SELECT * FROM " + table + " WHERE " + column + " = " + sqlLiteral);
    }

    /// <summary>Rows where each columns[i] equals values[i].</summary>
    public SqliteDataReader Select(string table, string[] columns, string[] values)
    {
        var where = new string[columns.Length];
        for (int i = 0; i < columns.Length; i++) where[i] = columns[i] + " = @p" + i;
        return Execute("SELECT * FROM " + table + " WHERE " + string.Join(" AND ", where), values);
    }

    /// <summary>Rows whose column contains text.</summary>
    public SqliteDataReader SelectContain(string table, string column, string text)
    {
        return Execute("SELECT * FROM " + table + " WHERE " + column + " LIKE '%' || @p0 || '%'", text);
    }

    public void CloseSqlConnection()
    {
        connection.Close();
    }

    SqliteDataReader Execute(string sql, params string[] values)
    {
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = sql;
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        return command.ExecuteReader();
    }
}
