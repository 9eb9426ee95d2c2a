// Part of the SQL Server stand-in: the SQLite database behind it, made from the schema script when
// the file is new, and the script's stored procedures, kept by name and run when called.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class Result
{
    public string[] Columns; // null for a statement that returns no result set
    public List<object[]> Rows = new();
    public long Count = -1; // rows returned or affected; -1 when none are counted
}

class Procedure
{
    public string Name;
    public Dictionary<string, object> Parameters = new(); // name -> default
    public List<string> Statements;
}

class Database
{
    const int SqliteInsert = 18;
    readonly SqliteConnection connection;
    readonly Dictionary<string, Procedure> procedures = new(StringComparer.OrdinalIgnoreCase);
    long? inserted;

    public Database(string file, string schemaFile)
    {
        bool create = !File.Exists(file);
        connection = new SqliteConnection("Data Source=" + file);
        connection.Open();
        // SQLite's update hook sees every row inserted, by triggers too, as SQL Server's @@IDENTITY does.
        SQLitePCL.raw.sqlite3_update_hook(connection.Handle, (SQLitePCL.delegate_update)((_, type, _, _, rowid) => { if (type == SqliteInsert) inserted = rowid; }), null);
        try
        {
            foreach (string batch in Regex.Split(TSql.Uncomment(File.ReadAllText(schemaFile)), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                if (TSql.IsProcedure(batch))
                {
                    Procedure procedure = TSql.ParseProcedure(batch);
                    procedures[procedure.Name] = procedure;
                }
                else if (create && batch.Trim().Length > 0)
                    Run(null, batch, new(), new());
        }
        catch when (create)
        {
            connection.Close();
            SqliteConnection.ClearAllPools();
            File.Delete(file);
            throw;
        }
    }

    public void Run(Session session, string sql, Dictionary<string, object> parameters, List<Result> results)
    {
        lock (this)
            foreach (string statement in TSql.Split(sql))
                results.Add(Execute(session, statement, parameters));
    }

    // Binds the parameters sent by name, and the declared default (or NULL) to the others.
    public void Call(Session session, string name, Dictionary<string, object> given, List<Result> results)
    {
        if (!procedures.TryGetValue(TSql.ProcedureName(name), out Procedure procedure))
            throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
        var parameters = procedure.Parameters.ToDictionary(p => p.Key, p => given.TryGetValue(p.Key, out object v) ? v : p.Value);
        lock (this)
            foreach (string statement in procedure.Statements)
                results.Add(Execute(session, statement, parameters));
    }

    Result Execute(Session session, string statement, Dictionary<string, object> parameters)
    {
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = TSql.ToSqlite(statement, session?.Identity);
        foreach (Match name in Regex.Matches(command.CommandText, @"@\w+"))
            if (!command.Parameters.Contains(name.Value))
                command.Parameters.AddWithValue(name.Value, parameters.GetValueOrDefault(name.Value) ?? DBNull.Value);
        inserted = null;
        var result = new Result();
        using (SqliteDataReader reader = command.ExecuteReader())
        {
            if (reader.FieldCount > 0)
            {
                result.Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    result.Rows.Add(row);
                }
                result.Count = result.Rows.Count;
            }
            else if (Regex.IsMatch(statement, @"^\s*(INSERT|UPDATE|DELETE)\b", RegexOptions.IgnoreCase))
                result.Count = reader.RecordsAffected;
        }
        if (inserted != null && session != null) session.Identity = inserted;
        return result;
    }
}
