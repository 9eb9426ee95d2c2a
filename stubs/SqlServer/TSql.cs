// Part of the SQL Server stand-in: rewrites the T-SQL forms that LMS and its schema use into SQLite's
// SQL. It is no general T-SQL parser: each rewrite below is one form that the service's SQL uses.
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase;
    const RegexOptions IS = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    const string Literal = @"§\d+§";

    // String literals are set aside while the rest is rewritten (N'…' loses its N); comments are dropped.
    static string Protect(string sql, List<string> literals) =>
        Regex.Replace(sql, @"--[^\n]*|(?<!\w)N?'(?:[^']|'')*'", m =>
        {
            if (m.Value.StartsWith("--")) return "";
            literals.Add(m.Value.StartsWith('\'') ? m.Value : m.Value.Substring(1));
            return "§" + (literals.Count - 1) + "§";
        });

    public static string Uncomment(string sql)
    {
        var literals = new List<string>();
        return Restore(Protect(sql, literals), literals);
    }

    static string Restore(string sql, List<string> literals) =>
        Regex.Replace(sql, Literal, m => literals[int.Parse(m.Value.Trim('§'))]);

    // The statements of a batch, split at the semicolons outside string literals.
    public static IEnumerable<string> Split(string sql)
    {
        var literals = new List<string>();
        foreach (string statement in Protect(sql, literals).Split(';'))
            if (statement.Trim().Length > 0) yield return Restore(statement, literals);
    }

    public static string ToSqlite(string sql, long? identity)
    {
        var literals = new List<string>();
        string s = Protect(sql, literals);
        s = Regex.Replace(s, @"\bdbo\.", "", I);
        s = Regex.Replace(s, @"@@identity\b", identity?.ToString() ?? "NULL", I);
        s = Regex.Replace(s, @"@\w+", m => m.Value.ToLowerInvariant());
        s = Regex.Replace(s, @"\b(GETDATE|SYSDATETIME)\s*\(\s*\)", "datetime('now','localtime')", I);
        s = Regex.Replace(s, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", I);
        s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
        s = Functions(s);
        // '+' joining strings.
        s = Regex.Replace(s, $@"({Literal})\s*\+", "$1 ||");
        s = Regex.Replace(s, $@"\+\s*({Literal})", "|| $1");
        // SQL Server converts an nvarchar parameter compared with a number; SQLite compares text with a number as unequal.
        s = Regex.Replace(s, @"(@\w+)\s*(=|<>|!=|<=|>=|<|>)\s*(-?\d+(?:\.\d+)?)\b", "($1+0) $2 $3");
        Match top = Regex.Match(s, @"^\s*SELECT\s+TOP\s*\(?\s*(@\w+|\d+)\s*\)?", I);
        if (top.Success) s = "SELECT" + s.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
        s = NameColumns(s);
        // UPDATE t SET … FROM t AS a INNER JOIN u AS b ON c WHERE w: SQLite would read a self-join.
        Match update = Regex.Match(s, @"^\s*UPDATE\s+(\S+)\s+SET\s+(.*?)\s+FROM\s+\S+\s+AS\s+(\w+)\s+INNER\s+JOIN\s+(\S+)\s+AS\s+(\w+)\s+ON\s+(.*?)\s+WHERE\s+(.*)$", IS);
        if (update.Success)
        {
            var g = update.Groups;
            s = $"UPDATE {g[1]} AS {g[3]} SET {g[2]} FROM {g[4]} AS {g[5]} WHERE ({g[6]}) AND ({g[7]})";
        }
        Match table = Regex.Match(s, @"^\s*CREATE\s+TABLE\s+(\w+)", I);
        if (table.Success)
        {
            // An identity seeded above 1 starts there.
            Match seed = Regex.Match(s, @"\bIDENTITY\s*\(\s*(\d+)", I);
            if (seed.Success && long.Parse(seed.Groups[1].Value) > 1)
                s += $"; INSERT INTO sqlite_sequence (name, seq) VALUES ('{table.Groups[1]}', {long.Parse(seed.Groups[1].Value) - 1})";
            s = Regex.Replace(s, @"\b(big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
            s = Regex.Replace(s, @"\(\s*max\s*\)", "", I);
            // SQL Server's default collation ignores case; SQLite's BINARY does not.
            s = Regex.Replace(s, @"\bn?(var)?char\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", I);
            // NUMERIC, so that the computed column compares equal to a number sent as text, as in SQL Server.
            s = Regex.Replace(s, @"([(,]\s*)(\w+)\s+AS\s*\(", "$1$2 NUMERIC GENERATED ALWAYS AS (", I);
        }
        // CREATE TRIGGER n ON t AFTER INSERT AS INSERT INTO … SELECT … FROM inserted [WHERE …]
        Match trigger = Regex.Match(s, @"^\s*CREATE\s+TRIGGER\s+(\w+)\s+ON\s+(\w+)\s+AFTER\s+INSERT\s+AS\s+(.*?)\s+FROM\s+inserted\b(?:\s+WHERE\s+(.*?))?\s*$", IS);
        if (trigger.Success)
        {
            var g = trigger.Groups;
            string where = g[4].Success ? $" AND ({g[4]})" : "";
            s = $"CREATE TRIGGER {g[1]} AFTER INSERT ON {g[2]} BEGIN {g[3]} FROM {g[2]} AS inserted WHERE inserted.rowid = NEW.rowid{where}; END";
        }
        return Restore(s, literals);
    }

    // SQL Server names a result column as the query writes it, SQLite as its table declares it: a plain
    // column in the select list gets its written name as alias (which ORDER BY then finds too).
    static string NameColumns(string s)
    {
        Match select = Regex.Match(s, @"^\s*SELECT\s+", I);
        if (!select.Success) return s;
        int end = select.Length;
        for (int depth = 0; end < s.Length; end++)
        {
            if (s[end] == '(') depth++;
            else if (s[end] == ')') depth--;
            else if (depth == 0 && Regex.IsMatch(s.Substring(end, Math.Min(6, s.Length - end)), @"^FROM\b", I) && !char.IsLetterOrDigit(s[end - 1])) break;
        }
        var items = TopLevel(s.Substring(select.Length, end - select.Length), ',').Select(item =>
            Regex.Replace(item, @"^\s*(?:\[?\w+\]?\.)?\[?(\w+)\]?\s*$", m => $"{m.Value.TrimEnd()} AS [{m.Groups[1].Value}] "));
        return s.Substring(0, select.Length) + string.Join(",", items) + s.Substring(end);
    }

    static readonly Regex FunctionCall = new(@"\b(CONVERT|CAST|DATEADD|DATEDIFF)\s*\(", I);

    // CONVERT, CAST … AS date, DATEADD and DATEDIFF, innermost first.
    static string Functions(string s)
    {
        Match m = FunctionCall.Match(s);
        while (m.Success)
        {
            int open = m.Index + m.Length - 1, close = Closing(s, open);
            string inner = Functions(s.Substring(open + 1, close - open - 1));
            List<string> args = TopLevel(inner, ',');
            string replacement = m.Groups[1].Value.ToUpperInvariant() switch
            {
                "CONVERT" => Convert(args[0].Trim(), args[1].Trim(), args.Count > 2 ? args[2].Trim() : null),
                "CAST" => Cast(inner),
                "DATEADD" => $"datetime({args[2].Trim()}, ({args[1].Trim()}) || ' {Unit(args[0])}')",
                _ when Unit(args[0]) == "days" => $"CAST(julianday(date({args[2].Trim()})) - julianday(date({args[1].Trim()})) AS INTEGER)",
                _ => throw new NotSupportedException("DATEDIFF " + args[0])
            };
            s = s.Substring(0, m.Index) + replacement + s.Substring(close + 1);
            m = FunctionCall.Match(s, m.Index + replacement.Length);
        }
        return s;
    }

    // CAST(d AS date) is SQLite's date(d); other casts stay.
    static string Cast(string inner)
    {
        Match date = Regex.Match(inner, @"^(.*)\s+AS\s+date\s*$", IS);
        return date.Success ? $"date({date.Groups[1].Value.Trim()})" : $"CAST({inner})";
    }

    // CONVERT(varchar[(n)], d, style): the date styles 103, 8, 14 and 112; without a style, CAST AS TEXT.
    static string Convert(string type, string value, string style)
    {
        Match text = Regex.Match(type, @"^n?(var)?char\s*(?:\(\s*(\d+)\s*\))?$", I);
        if (!text.Success) return $"CAST({value} AS {type})";
        string converted = style switch
        {
            null => $"CAST({value} AS TEXT)",
            "103" => $"strftime('%d/%m/%Y', {value})",
            "8" => $"strftime('%H:%M:%S', {value})",
            "14" => $"strftime('%H:%M:%S', {value}) || ':' || substr(strftime('%f', {value}), 4)",
            "112" => $"strftime('%Y%m%d', {value})",
            _ => throw new NotSupportedException("CONVERT style " + style)
        };
        return text.Groups[2].Success ? $"substr({converted}, 1, {text.Groups[2].Value})" : converted;
    }

    static string Unit(string part) => part.Trim().ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "years",
        "month" or "mm" or "m" => "months",
        "day" or "dd" or "d" => "days",
        "hour" or "hh" => "hours",
        "minute" or "mi" or "n" => "minutes",
        "second" or "ss" or "s" => "seconds",
        var other => throw new NotSupportedException("date part " + other)
    };

    static int Closing(string s, int open)
    {
        for (int i = open, depth = 0; i < s.Length; i++)
            if (s[i] == '(') depth++;
            else if (s[i] == ')' && --depth == 0) return i;
        throw new FormatException("unbalanced parentheses");
    }

    static List<string> TopLevel(string s, char separator)
    {
        var parts = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < s.Length; i++)
            if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
            else if (s[i] == separator && depth == 0)
            {
                parts.Add(s.Substring(start, i - start));
                start = i + 1;
            }
        parts.Add(s.Substring(start));
        return parts;
    }

    public static bool IsProcedure(string batch) => Regex.IsMatch(batch, @"^\s*CREATE\s+PROC(EDURE)?\b", I);

    public static string ProcedureName(string name) => Regex.Replace(name.Replace("[", "").Replace("]", ""), @"^dbo\.", "", I);

    // CREATE PROCEDURE name @p type [= default], … AS [BEGIN] statements [END]
    public static Procedure ParseProcedure(string batch)
    {
        Match m = Regex.Match(batch, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(\S+)(.*?)\bAS\b(.*)$", IS);
        var procedure = new Procedure { Name = ProcedureName(m.Groups[1].Value) };
        foreach (string declaration in TopLevel(m.Groups[2].Value, ','))
        {
            Match p = Regex.Match(declaration.Trim(), @"^(@\w+)\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*(.+))?$", IS);
            if (!p.Success) continue;
            string value = p.Groups[2].Value.Trim();
            procedure.Parameters[p.Groups[1].Value.ToLowerInvariant()] =
                value.StartsWith('\'') ? value.Trim('\'') :
                long.TryParse(value, out long number) ? number : DBNull.Value;
        }
        string body = Regex.Replace(m.Groups[3].Value.Trim(), @"^BEGIN\b(.*)\bEND;?$", "$1", IS);
        procedure.Statements = Split(body).ToList();
        return procedure;
    }
}
