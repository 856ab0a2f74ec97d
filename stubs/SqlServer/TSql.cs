// Stand-in for SQL Server on PostgreSQL: reads the T-SQL the service sends (its own statements, what Entity
// Framework generates and the batches Utilitarios.XmlToSQL builds), splits a batch into statements and control
// flow, and rewrites each statement into PostgreSQL as SQL Server would run it.
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Tokenize and Parse turn a batch into statements, and Restructure, TopToLimit, PgType and Emit
/// turn a statement's tokens into PostgreSQL text. The results follow PostgreSQL's types and rules
/// wherever the rewriting does not change them, not SQL Server's. Only the T-SQL forms handled
/// below are translated.
/// </summary>
enum TK { Word, QIdent, Str, Num, Var, SysVar, Op, Raw }

sealed class Tok
{
    public TK K;
    public string T;          // as written (Word, Num, Op, Raw), the name (QIdent, Var, SysVar) or the content (Str)
    public Tok(TK k, string t) { K = k; T = t; }
    public bool Is(string word) => K == TK.Word && string.Equals(T, word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => K == TK.Op && T == op;
    public bool IsIdent => K == TK.Word || K == TK.QIdent;
    public override string ToString() => T;
}

abstract class Stmt { }
sealed class SqlStmt : Stmt { public string Kind; public List<Tok> Toks; }
sealed class SetVar : Stmt { public string Name; public List<Tok> Expr; }
sealed class SetOption : Stmt { public List<Tok> Toks; }
sealed class Declare : Stmt { public List<(string Name, List<Tok> Type, List<Tok> Init)> Vars = new(); }
sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
sealed class Block : Stmt { public List<Stmt> Body = new(); }
sealed class TranStmt : Stmt { public string Op; public string Name; }

static class TSql
{
    public static List<Tok> Tokenize(string s)
    {
        var list = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                    else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < n);
                continue;
            }
            if (c == '[') { list.Add(new Tok(TK.QIdent, Quoted(s, ref i, ']'))); continue; }
            if (c == '"') { list.Add(new Tok(TK.QIdent, Quoted(s, ref i, '"'))); continue; }
            if (c == '\'') { list.Add(new Tok(TK.Str, Quoted(s, ref i, '\''))); continue; }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; list.Add(new Tok(TK.Str, Quoted(s, ref i, '\''))); continue; }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || ((s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E')))) i++;
                list.Add(new Tok(TK.Num, s.Substring(st, i - st)));
                continue;
            }
            if (c == '@')
            {
                bool sys = i + 1 < n && s[i + 1] == '@';
                int st = i += sys ? 2 : 1;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Tok(sys ? TK.SysVar : TK.Var, s.Substring(st, i - st)));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                list.Add(new Tok(TK.Word, s.Substring(st, i - st)));
                continue;
            }
            if (i + 1 < n)
            {
                string two = s.Substring(i, 2);
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "::")
                {
                    list.Add(new Tok(TK.Op, two)); i += 2; continue;
                }
            }
            list.Add(new Tok(TK.Op, c.ToString()));
            i++;
        }
        return list;
    }

    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder();
        i++;
        while (i < s.Length)
        {
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++;
                return sb.ToString();
            }
            sb.Append(s[i++]);
        }
        return sb.ToString();
    }

    static readonly HashSet<string> StatementStarts = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "IF", "ELSE", "BEGIN", "END", "DECLARE", "EXEC", "EXECUTE",
        "COMMIT", "ROLLBACK", "SAVE", "WHILE", "RETURN", "PRINT", "TRUNCATE", "CREATE", "DROP", "ALTER", "MERGE", "USE"
    };

    static bool IsStart(Tok t) => t.K == TK.Word && StatementStarts.Contains(t.T);

    // ---------------------------------------------------------------- batch parser

    public static List<Stmt> Parse(List<Tok> toks)
    {
        var p = new Parser { t = toks };
        var list = new List<Stmt>();
        while (p.i < toks.Count)
        {
            if (toks[p.i].IsOp(";")) { p.i++; continue; }
            list.Add(p.Statement());
        }
        return list;
    }

    sealed class Parser
    {
        public List<Tok> t;
        public int i;
        Tok At(int k) => k < t.Count ? t[k] : new Tok(TK.Op, "");

        public Stmt Statement()
        {
            var k = t[i];
            if (k.Is("BEGIN"))
            {
                if (At(i + 1).Is("TRAN") || At(i + 1).Is("TRANSACTION"))
                {
                    i += 2;
                    return new TranStmt { Op = "BEGIN", Name = TranName() };
                }
                i++;
                var block = new Block();
                while (i < t.Count && !t[i].Is("END"))
                {
                    if (t[i].IsOp(";")) { i++; continue; }
                    block.Body.Add(Statement());
                }
                i++;
                return block;
            }
            if (k.Is("IF"))
            {
                i++;
                var st = new IfStmt { Cond = Collect("IF") };
                while (i < t.Count && t[i].IsOp(";")) i++;
                st.Then = Statement();
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = Statement(); }
                return st;
            }
            if (k.Is("SET"))
            {
                if (At(i + 1).K == TK.Var && At(i + 2).IsOp("="))
                {
                    string name = t[i + 1].T;
                    i += 3;
                    return new SetVar { Name = name, Expr = Collect("SET") };
                }
                i++;
                return new SetOption { Toks = Collect("SET") };
            }
            if (k.Is("DECLARE"))
            {
                i++;
                var d = new Declare();
                var all = Collect("DECLARE");
                foreach (var part in SplitTop(all, ","))
                {
                    if (part.Count == 0 || part[0].K != TK.Var) continue;
                    int eq = part.FindIndex(x => x.IsOp("="));
                    var type = part.GetRange(1, (eq < 0 ? part.Count : eq) - 1).Where(x => !x.Is("AS")).ToList();
                    d.Vars.Add((part[0].T, type, eq < 0 ? null : part.GetRange(eq + 1, part.Count - eq - 1)));
                }
                return d;
            }
            if (k.Is("COMMIT") || k.Is("ROLLBACK") || k.Is("SAVE"))
            {
                i++;
                if (At(i).Is("TRAN") || At(i).Is("TRANSACTION") || At(i).Is("WORK")) i++;
                return new TranStmt { Op = k.T.ToUpperInvariant(), Name = TranName() };
            }
            string kind = k.K == TK.Word ? k.T.ToUpperInvariant() : "OTHER";
            if (kind == "EXECUTE") kind = "EXEC";
            i++;
            var toks = new List<Tok> { k };
            toks.AddRange(Collect(kind));
            return new SqlStmt { Kind = kind, Toks = toks };
        }

        string TranName()
        {
            if (i < t.Count && (t[i].K == TK.QIdent || t[i].K == TK.Var || (t[i].K == TK.Word && !IsStart(t[i]))))
                return t[i++].T;
            return null;
        }

        /// <summary>Tokens up to the end of the current statement: a ';' or the next statement's first word.</summary>
        List<Tok> Collect(string kind)
        {
            var list = new List<Tok>();
            int depth = 0, caseDepth = 0;
            bool seenSet = false, seenRows = false;
            while (i < t.Count)
            {
                var tk = t[i];
                if (depth == 0 && caseDepth == 0)
                {
                    if (tk.IsOp(";")) break;
                    if (IsStart(tk))
                    {
                        bool goesOn = false;
                        var prev = list.Count > 0 ? list[^1] : null;
                        if (kind == "UPDATE" && tk.Is("SET") && !seenSet) { seenSet = true; goesOn = true; }
                        else if (kind == "INSERT" && (tk.Is("SELECT") || tk.Is("EXEC") || tk.Is("EXECUTE")) && !seenRows) { seenRows = true; goesOn = true; }
                        else if (tk.Is("IF") && prev != null && (prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("INDEX") || prev.Is("SCHEMA") || prev.Is("SEQUENCE"))) goesOn = true;
                        else if (tk.Is("SELECT") && prev != null && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))) goesOn = true;
                        if (!goesOn) break;
                    }
                    if (kind == "INSERT" && (tk.Is("VALUES") || tk.Is("DEFAULT"))) seenRows = true;
                }
                if (tk.IsOp("(")) depth++;
                else if (tk.IsOp(")")) depth--;
                else if (tk.Is("CASE")) caseDepth++;
                else if (tk.Is("END") && caseDepth > 0) caseDepth--;
                list.Add(tk);
                i++;
            }
            return list;
        }
    }

    public static List<List<Tok>> SplitTop(List<Tok> toks, string sep)
    {
        var parts = new List<List<Tok>> { new() };
        int depth = 0;
        foreach (var tk in toks)
        {
            if (tk.IsOp("(")) depth++;
            else if (tk.IsOp(")")) depth--;
            if (depth == 0 && tk.IsOp(sep)) { parts.Add(new()); continue; }
            parts[^1].Add(tk);
        }
        return parts;
    }

    static int IndexTop(List<Tok> t, int from, Func<Tok, bool> pred)
    {
        int depth = 0;
        for (int k = from; k < t.Count; k++)
        {
            if (t[k].IsOp("(")) depth++;
            else if (t[k].IsOp(")")) depth--;
            else if (depth == 0 && pred(t[k])) return k;
        }
        return -1;
    }

    static int MatchParen(List<Tok> t, int open)
    {
        int depth = 0;
        for (int k = open; k < t.Count; k++)
        {
            if (t[k].IsOp("(")) depth++;
            else if (t[k].IsOp(")") && --depth == 0) return k;
        }
        return t.Count - 1;
    }

    static Tok Raw(string s) => new Tok(TK.Raw, s);

    // ---------------------------------------------------------------- result column names

    /// <summary>
    /// The names SQL Server gives the columns of a SELECT: an alias or a column as written in the query, "" for an
    /// unnamed expression, null for a '*' (whose columns keep the table's names).
    /// </summary>
    public static List<string> SelectNames(List<Tok> t)
    {
        int s = IndexTop(t, 0, x => x.Is("SELECT"));
        if (s < 0) return null;
        int k = s + 1;
        if (k < t.Count && (t[k].Is("DISTINCT") || t[k].Is("ALL"))) k++;
        if (k < t.Count && t[k].Is("TOP"))
        {
            k++;
            k = k < t.Count && t[k].IsOp("(") ? MatchParen(t, k) + 1 : k + 1;
            if (k < t.Count && t[k].Is("PERCENT")) k++;
            if (k + 1 < t.Count && t[k].Is("WITH") && t[k + 1].Is("TIES")) k += 2;
        }
        int end = IndexTop(t, k, x => x.Is("FROM") || x.Is("INTO") || x.Is("WHERE") || x.Is("GROUP") || x.Is("ORDER") || x.Is("UNION") || x.Is("HAVING") || x.IsOp(";"));
        var items = SplitTop(t.GetRange(k, (end < 0 ? t.Count : end) - k), ",");
        var names = new List<string>();
        foreach (var it in items)
        {
            if (it.Count == 0) continue;
            var last = it[^1];
            if (last.IsOp("*")) { names.Add(null); continue; }
            if (it.Count >= 2 && it[^2].Is("AS") && (last.IsIdent || last.K == TK.Str)) { names.Add(last.T); continue; }
            bool dotted = true;
            for (int j = 0; j < it.Count; j++)
                if (j % 2 == 0 ? !it[j].IsIdent : !it[j].IsOp(".")) { dotted = false; break; }
            if (dotted && it.Count % 2 == 1) { names.Add(last.T); continue; }
            if (it.Count >= 2 && last.IsIdent && !last.Is("END") && (it[^2].IsOp(")") || it[^2].IsIdent || it[^2].K is TK.Num or TK.Str))
            { names.Add(last.T); continue; }
            if (it.Count >= 3 && it[0].IsIdent && it[1].IsOp("=")) { names.Add(it[0].T); continue; }
            names.Add("");
        }
        return names;
    }

    // ---------------------------------------------------------------- rewriting to PostgreSQL

    /// <summary>UPDATE/DELETE/INSERT forms of T-SQL that PostgreSQL writes differently.</summary>
    public static List<Tok> Restructure(string kind, List<Tok> t)
    {
        if (kind == "INSERT")
        {
            if (t.Count > 1 && !t[1].Is("INTO")) { t = new List<Tok>(t); t.Insert(1, new Tok(TK.Word, "INTO")); }
            return t;
        }
        if (kind != "UPDATE" && kind != "DELETE") return t;

        int k = 1;
        List<Tok> top = null;
        if (k < t.Count && t[k].Is("TOP"))
        {
            if (t[k + 1].IsOp("(")) { int c = MatchParen(t, k + 1); top = t.GetRange(k + 2, c - k - 2); k = c + 1; }
            else { top = new List<Tok> { t[k + 1] }; k += 2; }
            // SQL Server accepts TOP (n) PERCENT in UPDATE and DELETE, but this stub rejects it
            // with error 102.
            if (k < t.Count && t[k].Is("PERCENT")) throw new SqlError(102, "Incorrect syntax near 'PERCENT'.");
        }
        if (kind == "DELETE" && k < t.Count && t[k].Is("FROM")) k++;

        int setAt = kind == "UPDATE" ? IndexTop(t, k, x => x.Is("SET")) : -1;
        int targetEnd = kind == "UPDATE" ? setAt : IndexTop(t, k, x => x.Is("FROM") || x.Is("WHERE") || x.Is("OPTION"));
        if (targetEnd < 0) targetEnd = t.Count;
        var target = t.GetRange(k, targetEnd - k);
        int afterTarget = kind == "UPDATE" ? setAt + 1 : targetEnd;
        int fromAt = IndexTop(t, afterTarget, x => x.Is("FROM"));
        int whereAt = IndexTop(t, fromAt < 0 ? afterTarget : fromAt, x => x.Is("WHERE"));
        int optionAt = IndexTop(t, afterTarget, x => x.Is("OPTION"));
        int stop = optionAt < 0 ? t.Count : optionAt;
        int setEnd = fromAt >= 0 ? fromAt : whereAt >= 0 ? whereAt : stop;
        var sets = kind == "UPDATE" ? t.GetRange(setAt + 1, setEnd - setAt - 1) : new List<Tok>();
        var where = whereAt >= 0 ? t.GetRange(whereAt + 1, stop - whereAt - 1) : null;

        // The relation: the target itself, or the FROM table the target names by its alias.
        var relation = target;
        if (fromAt >= 0)
        {
            var from = t.GetRange(fromAt + 1, (whereAt >= 0 ? whereAt : stop) - fromAt - 1);
            if (from.Any(x => x.IsOp(",") || x.Is("JOIN")))
                throw new SqlError(50000, "This SQL Server stand-in runs UPDATE/DELETE ... FROM with one table only.");
            var fromNames = from.Where(x => x.IsIdent && !x.Is("AS")).ToList();
            string alias = fromNames.Count > 0 ? fromNames[^1].T : null;
            string targetName = target.Count > 0 ? target[^1].T : null;
            if (!string.Equals(alias, targetName, StringComparison.OrdinalIgnoreCase) && !(from.Count > 0 && string.Equals(from[^1].T, targetName, StringComparison.OrdinalIgnoreCase)))
                throw new SqlError(4104, $"The multi-part identifier \"{targetName}\" could not be bound.");
            relation = from;
        }

        // SET a.col = ... : PostgreSQL names the column alone.
        var newSets = new List<Tok>();
        foreach (var part in SplitTop(sets, ","))
        {
            if (newSets.Count > 0) newSets.Add(new Tok(TK.Op, ","));
            int eq = part.FindIndex(x => x.IsOp("="));
            if (eq >= 3 && part[eq - 2].IsOp(".")) { newSets.Add(part[eq - 1]); newSets.AddRange(part.Skip(eq)); }
            else newSets.AddRange(part);
        }

        if (top != null)
        {
            var sub = new List<Tok> { Raw("ctid IN (SELECT ctid FROM") };
            sub.AddRange(relation);
            if (where != null) { sub.Add(Raw("WHERE")); sub.AddRange(where); }
            sub.Add(Raw("LIMIT")); sub.AddRange(top); sub.Add(Raw(")"));
            where = sub;
        }

        var result = new List<Tok> { Raw(kind == "UPDATE" ? "UPDATE" : "DELETE FROM") };
        result.AddRange(relation);
        if (kind == "UPDATE") { result.Add(Raw("SET")); result.AddRange(newSets); }
        if (where != null) { result.Add(Raw("WHERE")); result.AddRange(where); }
        return result;
    }

    /// <summary>SELECT TOP (n) ... becomes SELECT ... LIMIT n at the end of that SELECT.</summary>
    public static List<Tok> TopToLimit(List<Tok> t)
    {
        t = new List<Tok>(t);
        for (int s = t.Count - 1; s >= 0; s--)
        {
            if (!t[s].Is("SELECT")) continue;
            int k = s + 1;
            if (k < t.Count && (t[k].Is("DISTINCT") || t[k].Is("ALL"))) k++;
            if (k >= t.Count || !t[k].Is("TOP")) continue;
            int topAt = k;
            List<Tok> limit;
            if (t[k + 1].IsOp("(")) { int c = MatchParen(t, k + 1); limit = t.GetRange(k + 2, c - k - 2); k = c + 1; }
            else { limit = new List<Tok> { t[k + 1] }; k += 2; }
            t.RemoveRange(topAt, k - topAt);
            int depth = 0, end = t.Count;
            for (int j = s + 1; j < t.Count; j++)
            {
                if (t[j].IsOp("(")) depth++;
                else if (t[j].IsOp(")")) { if (depth == 0) { end = j; break; } depth--; }
                else if (depth == 0 && (t[j].Is("UNION") || t[j].Is("EXCEPT") || t[j].Is("INTERSECT") || t[j].IsOp(";"))) { end = j; break; }
            }
            var ins = new List<Tok> { Raw("LIMIT") };
            ins.AddRange(limit);
            t.InsertRange(end, ins);
        }
        return t;
    }

    /// <summary>
    /// Several mappings hold values differently than SQL Server does. Datetime there rounds to
    /// steps of .000, .003 and .007 seconds, while timestamp(3) keeps whole milliseconds.
    /// Smalldatetime rounds to the minute, but timestamp(0) keeps seconds. Datetime2 defaults to
    /// seven fractional digits, and timestamp holds six. Tinyint allows only 0 to 255, while
    /// smallint also takes negative and larger values. Datetimeoffset keeps its offset, and
    /// timestamptz does not. Xml and sql_variant become plain text, without SQL Server's checks.
    /// </summary>
    static readonly Dictionary<string, string> TypeNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["datetime"] = "timestamp(3)", ["smalldatetime"] = "timestamp(0)", ["datetime2"] = "timestamp",
        ["uniqueidentifier"] = "uuid", ["nvarchar"] = "varchar", ["nchar"] = "char", ["ntext"] = "text",
        ["bit"] = "boolean", ["tinyint"] = "smallint", ["money"] = "numeric(19,4)", ["smallmoney"] = "numeric(10,4)",
        ["image"] = "bytea", ["varbinary"] = "bytea", ["binary"] = "bytea", ["float"] = "double precision",
        ["sql_variant"] = "text", ["sysname"] = "varchar(128)", ["xml"] = "text", ["datetimeoffset"] = "timestamptz"
    };

    /// <summary>A T-SQL type name (as in DECLARE or CAST) in PostgreSQL.</summary>
    public static string PgType(List<Tok> type)
    {
        // A type with no tokens becomes text here, whereas SQL Server rejects a DECLARE that gives
        // no type.
        if (type.Count == 0) return "text";
        string name = TypeNames.TryGetValue(type[0].T, out var m) ? m : type[0].T;
        bool max = type.Any(x => x.Is("MAX"));
        if (max || name.Contains('(') || name == "bytea" || name == "uuid" || name == "boolean" || name == "text") return name;
        return name + string.Concat(type.Skip(1).Select(x => x.T));
    }

    /// <summary>
    /// Writes a statement (or expression) as PostgreSQL text. Variables become $n parameters through param;
    /// @@ROWCOUNT and the other @@ values come from sysVar.
    /// </summary>
    public static string Emit(List<Tok> t, Func<string, string> param, Func<string, string> sysVar, bool ddl = false)
    {
        var sb = new StringBuilder();
        var closeAppend = new Dictionary<int, string>();
        Tok prev = null;
        void Put(string s, bool glue = false)
        {
            if (sb.Length > 0 && !glue) sb.Append(' ');
            sb.Append(s);
        }
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            bool glue = prev != null && (prev.IsOp(".") || tk.IsOp("."));
            var next = i + 1 < t.Count ? t[i + 1] : null;
            bool call = next != null && next.IsOp("(");
            bool emptyCall = call && i + 2 < t.Count && t[i + 2].IsOp(")");
            switch (tk.K)
            {
                case TK.Word:
                    string u = tk.T.ToUpperInvariant();
                    if (emptyCall && u is "GETDATE" or "NEWID")
                    {
                        // SQL Server evaluates GETDATE() once per query. clock_timestamp() keeps
                        // moving during a statement, so two calls in one statement can differ
                        // here.
                        Put(u == "GETDATE" ? "CAST(clock_timestamp() AS timestamp(3))" : "gen_random_uuid()", glue);
                        i += 2;
                        break;
                    }
                    if (call && u == "COUNT")
                    {
                        Put("CAST(COUNT", glue);
                        closeAppend[MatchParen(t, i + 1)] = " AS int)";
                        break;
                    }
                    // CREATE TABLE (for tests that make their own tables): T-SQL column types.
                    if (((ddl && prev != null && prev.IsIdent) || (prev != null && prev.Is("AS"))) && TypeNames.ContainsKey(tk.T) && (next == null || next.IsOp(")") || next.IsOp("(") || next.IsOp(",") || ddl))
                    {
                        if (call && i + 3 < t.Count && t[i + 2].Is("MAX") && t[i + 3].IsOp(")")) { Put(PgType(new List<Tok> { tk, t[i + 2] }), glue); i += 3; }
                        else Put(TypeNames[tk.T], glue);
                        break;
                    }
                    Put(tk.T, glue);
                    break;
                case TK.QIdent:
                    Put("\"" + tk.T.ToLowerInvariant().Replace("\"", "\"\"") + "\"", glue);
                    break;
                case TK.Str:
                    Put("'" + tk.T.Replace("'", "''") + "'", glue);
                    break;
                case TK.Var:
                    Put(param(tk.T), glue);
                    break;
                case TK.SysVar:
                    Put(sysVar(tk.T), glue);
                    break;
                case TK.Op:
                    Put(tk.T, glue);
                    if (tk.IsOp(")") && closeAppend.TryGetValue(i, out var extra)) sb.Append(extra);
                    break;
                default:
                    Put(tk.T, glue);
                    break;
            }
            prev = tk;
        }
        return sb.ToString();
    }
}

/// <summary>An error SQL Server would raise, with its number.</summary>
sealed class SqlError : Exception
{
    public int Number;
    public byte Class;
    public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
}
