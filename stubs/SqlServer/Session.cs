// Stand-in for SQL Server on PostgreSQL: one client connection. Answers prelogin (no encryption, no MARS),
// checks the login against the one SQL login in settings.json, then runs SQL batches, RPC calls (sp_executesql
// and stored procedures with output parameters) and the client's transaction requests on its own PostgreSQL
// connection, writing back what SQL Server would: columns and rows, row counts, output values, errors.
using System.Data;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

sealed class Settings
{
    public string ListenAddress { get; set; } = "127.0.0.1";
    public int Port { get; set; } = 1433;
    public string User { get; set; }
    public string Password { get; set; }
    public string Database { get; set; }
    public string PostgreSql { get; set; }
    public bool LogStatements { get; set; }
}

sealed class Var
{
    public object Value;
    public TypeInfo Type;       // the client's declaration, for parameters
}

sealed class ExecContext
{
    public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public bool InProc, Failed;
}

sealed class QueryResult
{
    public List<(string Name, Type Clr)> Fields = new();
    public List<object[]> Rows = new();
    public int Affected;
}

sealed class Session
{
    const string ServerName = "VELVATIX-SQL";
    static int nextSpid = 51;
    static long nextTx;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly Settings cfg;
    readonly int spid = Interlocked.Increment(ref nextSpid);
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txId;
    int packetSize = 4096;
    int rowCount;
    bool noCount;
    IsolationLevel defaultIsolation = IsolationLevel.ReadCommitted;
    string currentSql;

    public Session(TcpClient c, Settings settings)
    {
        client = c;
        stream = c.GetStream();
        cfg = settings;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var msg = Tds.ReadMessage(stream);
                if (msg == null) break;
                var (type, status, data) = msg.Value;
                if ((status & 0x08) != 0) ResetConnection();
                var w = new TdsWriter();
                switch (type)
                {
                    case Tds.PreLogin: w.Bytes(PreLoginReply()); break;
                    case Tds.Login7:
                        if (!Login(data, w)) { Tds.WriteMessage(stream, Tds.Reply, w.ToArray(), packetSize); return; }
                        break;
                    case Tds.SqlBatch: Batch(data, w); break;
                    case Tds.Rpc: Rpc(data, w); break;
                    case Tds.TransMgr: TransactionRequest(data, w); break;
                    // Only a DONE with the attention flag is sent back. Each request runs to
                    // completion before the next message is read, so there is nothing to stop; SQL
                    // Server, by contrast, cancels the request in progress.
                    case Tds.Attention: w.Done(Tds.Done, Tds.DoneAttn, 0, 0); break;
                    default: Console.WriteLine($"[spid {spid}] packet type 0x{type:X2} not handled"); return;
                }
                Tds.WriteMessage(stream, Tds.Reply, w.ToArray(), packetSize);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.WriteLine($"[spid {spid}] {e}"); }
        finally
        {
            try { tx?.Dispose(); } catch { }
            pg?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>
    /// Only the open transaction, NOCOUNT and the default isolation level are reset. Other state on
    /// the PostgreSQL connection, such as temporary tables, survives the reset here, whereas SQL
    /// Server's connection reset drops it.
    /// </summary>
    void ResetConnection()
    {
        if (tx != null) { try { tx.Rollback(); } catch { } tx.Dispose(); tx = null; }
        noCount = false;
        defaultIsolation = IsolationLevel.ReadCommitted;
    }

    // ---------------------------------------------------------------- prelogin and login

    static byte[] PreLoginReply()
    {
        // VERSION 13.0.1601, ENCRYPTION not supported, INSTOPT 0, THREADID, MARS off.
        byte[][] values = { new byte[] { 13, 0, 0x06, 0x41, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new List<byte>();
        int offset = values.Length * 5 + 1;
        for (int k = 0; k < values.Length; k++)
        {
            w.Add((byte)k);
            w.Add((byte)(offset >> 8)); w.Add((byte)offset);
            w.Add((byte)(values[k].Length >> 8)); w.Add((byte)values[k].Length);
            offset += values[k].Length;
        }
        w.Add(0xFF);
        foreach (var v in values) w.AddRange(v);
        return w.ToArray();
    }

    bool Login(byte[] data, TdsWriter w)
    {
        var r = new TdsReader(data);
        string Field(int at, bool password = false)
        {
            r.Pos = at;
            int off = r.UShort(), chars = r.UShort();
            var b = new byte[chars * 2];
            Array.Copy(data, off, b, 0, b.Length);
            if (password)
                for (int k = 0; k < b.Length; k++) { int x = b[k] ^ 0xA5; b[k] = (byte)(((x << 4) | (x >> 4)) & 0xFF); }
            return Encoding.Unicode.GetString(b);
        }
        r.Pos = 8;
        int requested = (int)r.UInt();
        packetSize = requested is >= 512 and <= 32767 ? requested : 4096;
        r.Pos = 25;
        bool integrated = (r.Byte() & 0x80) != 0;
        string user = Field(40);
        string password = Field(44, true), database = Field(68);

        // Integrated (Windows) authentication is always refused here, while SQL Server can accept
        // it. Only the one SQL login from the settings gets in.
        if (integrated)
            return LoginFailed(w, 18452, "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication.");
        if (!string.Equals(user, cfg.User, StringComparison.OrdinalIgnoreCase) || password != cfg.Password)
            return LoginFailed(w, 18456, $"Login failed for user '{user}'.");
        if (database.Length > 0 && !string.Equals(database, cfg.Database, StringComparison.OrdinalIgnoreCase))
        {
            w.Error(4060, 1, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", ServerName);
            return LoginFailed(w, 18456, $"Login failed for user '{user}'.");
        }
        try
        {
            pg = new NpgsqlConnection(cfg.PostgreSql);
            pg.Open();
        }
        catch (Exception e)
        {
            Console.WriteLine($"[spid {spid}] PostgreSQL: {e.Message}");
            return LoginFailed(w, 4060, $"Cannot open database \"{database}\" requested by the login. The login failed. ({e.Message})");
        }

        string db = database.Length > 0 ? database : cfg.Database;
        w.EnvChange(1, db, "master");
        w.EnvChange(7, Tds.Collation, Array.Empty<byte>());
        w.LengthToken(Tds.LoginAck, b =>
        {
            b.Byte(1);
            b.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            b.BVarChar("Microsoft SQL Server");
            b.Bytes(new byte[] { 13, 0, 0x06, 0x41 });
        });
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(Tds.Done, 0, 0, 0);
        return true;
    }

    static bool LoginFailed(TdsWriter w, int number, string message)
    {
        Console.WriteLine("login refused: " + message);
        w.Error(number, 1, 14, message, ServerName);
        w.Done(Tds.Done, Tds.DoneError, 0, 0);
        return false;
    }

    // ---------------------------------------------------------------- requests

    void Batch(byte[] data, TdsWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        string sql = r.Unicode((data.Length - r.Pos) / 2);
        var ctx = new ExecContext();
        RunBatch(sql, ctx, w);
        w.Done(Tds.Done, ctx.Failed ? Tds.DoneError : (ushort)0, 0, 0);
    }

    sealed class RpcParam { public string Name; public byte Status; public TypeInfo Type; public object Value; }

    void Rpc(byte[] data, TdsWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        while (!r.End)
        {
            string proc;
            ushort nameLen = r.UShort();
            if (nameLen == 0xFFFF)
            {
                ushort id = r.UShort();
                proc = id == 10 ? "sp_executesql" : "proc#" + id;
            }
            else proc = r.Unicode(nameLen);
            r.UShort(); // option flags
            var ps = new List<RpcParam>();
            while (!r.End && r.Peek() is not (0xFF or 0x80 or 0xFE))
            {
                var p = new RpcParam { Name = r.BVarChar(), Status = r.Byte() };
                p.Type = TypeInfo.Read(r);
                p.Value = p.Type.ReadValue(r);
                ps.Add(p);
            }
            if (!r.End) r.Byte();
            bool more = !r.End;

            var ctx = new ExecContext { InProc = true };
            if (proc == "sp_executesql")
            {
                foreach (var p in ps.Skip(2))
                    ctx.Vars[p.Name.TrimStart('@')] = new Var { Value = p.Value, Type = p.Type };
                RunBatch(ps.Count > 0 ? (string)ps[0].Value ?? "" : "", ctx, w);
            }
            else CallProcedure(proc, ps, ctx, w);

            w.Byte(Tds.ReturnStatus); w.Int(ctx.Failed ? -6 : 0);
            for (int k = 0; k < ps.Count; k++)
            {
                var p = ps[k];
                if ((p.Status & 0x01) == 0) continue;
                object value = ctx.Vars.TryGetValue(p.Name.TrimStart('@'), out var v) ? v.Value : p.Value;
                w.Byte(Tds.ReturnValue);
                w.UShort(k);
                w.BVarChar(p.Name);
                w.Byte(0x01);
                w.UInt(0);
                w.UShort(0x0001);
                p.Type.Write(w);
                try { p.Type.WriteValue(w, value); }
                catch (Exception) { p.Type.WriteValue(w, null); }
            }
            w.Done(Tds.DoneProc, (ushort)((ctx.Failed ? Tds.DoneError : 0) | (more ? Tds.DoneMore : 0)), 0, 0);
        }
    }

    /// <summary>A stored procedure: CALL of the PostgreSQL procedure of that name, parameters @X as p_x.</summary>
    void CallProcedure(string proc, List<RpcParam> ps, ExecContext ctx, TdsWriter w)
    {
        var parts = proc.Split('.').Select(x => x.Trim().Trim('[', ']', '"')).ToList();
        string name = parts[^1].ToLowerInvariant();
        string schema = parts.Count > 1 && parts[^2].Length > 0 ? parts[^2].ToLowerInvariant() : "dbo";
        var args = new List<NpgsqlParameter>();
        var sb = new StringBuilder($"CALL \"{schema}\".\"{name}\"(");
        foreach (var p in ps)
        {
            if (args.Count > 0) sb.Append(", ");
            args.Add(PgParam(p.Value, p.Type));
            sb.Append($"\"p_{p.Name.TrimStart('@').ToLowerInvariant()}\" => ${args.Count}");
        }
        sb.Append(')');
        try
        {
            var res = Query(sb.ToString(), args);
            foreach (var p in ps)
            {
                string key = p.Name.TrimStart('@');
                ctx.Vars[key] = new Var { Value = p.Value, Type = p.Type };
                int col = res.Fields.FindIndex(f => f.Name == "p_" + key.ToLowerInvariant());
                if (col >= 0 && res.Rows.Count > 0) ctx.Vars[key].Value = res.Rows[0][col];
            }
        }
        catch (PostgresException e) when (e.SqlState == "42883")
        {
            WriteError(w, new SqlError(2812, $"Could not find stored procedure '{parts[^1]}'."), ctx);
        }
        catch (Exception e)
        {
            WriteError(w, e, ctx, parts[^1]);
        }
    }

    void TransactionRequest(byte[] data, TdsWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        ushort request = r.UShort();
        var ctx = new ExecContext();
        try
        {
            switch (request)
            {
                case 5: // begin
                {
                    byte iso = r.Byte(); r.BVarChar();
                    BeginTransaction(iso, w);
                    break;
                }
                case 7: // commit
                case 8: // rollback
                {
                    string name = r.BVarChar();
                    byte flags = r.Byte();
                    if (request == 7) CommitTransaction(w);
                    else if (name.Length > 0) RollbackTransaction(w, name);
                    else RollbackTransaction(w, null);
                    if ((flags & 0x01) != 0) { byte iso = r.Byte(); r.BVarChar(); BeginTransaction(iso, w); }
                    break;
                }
                case 9: // save
                {
                    string name = r.BVarChar();
                    if (tx == null) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
                    tx.Save(name);
                    break;
                }
                default:
                    throw new SqlError(50000, $"Transaction manager request {request} is not supported by this stand-in.");
            }
        }
        catch (Exception e)
        {
            WriteError(w, e, ctx);
        }
        w.Done(Tds.Done, ctx.Failed ? Tds.DoneError : (ushort)0, 0, 0);
    }

    void BeginTransaction(byte iso, TdsWriter w)
    {
        // A second BEGIN fails here. SQL Server instead nests it, raising @@TRANCOUNT, and only
        // the outermost COMMIT ends the transaction.
        if (tx != null) throw new SqlError(50000, "A transaction is already open on this connection.");
        var level = iso switch
        {
            1 => IsolationLevel.ReadUncommitted, 2 => IsolationLevel.ReadCommitted, 3 => IsolationLevel.RepeatableRead,
            4 => IsolationLevel.Serializable, 5 => IsolationLevel.RepeatableRead, _ => defaultIsolation
        };
        tx = pg.BeginTransaction(level);
        txId = Interlocked.Increment(ref nextTx);
        w.EnvChange(8, BitConverter.GetBytes(txId), Array.Empty<byte>());
    }

    void CommitTransaction(TdsWriter w)
    {
        if (tx == null) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        try { tx.Commit(); }
        finally { tx.Dispose(); tx = null; }
        w.EnvChange(9, Array.Empty<byte>(), BitConverter.GetBytes(txId));
    }

    void RollbackTransaction(TdsWriter w, string savepoint)
    {
        if (tx == null) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (savepoint != null) { tx.Rollback(savepoint); return; }
        try { tx.Rollback(); }
        finally { tx.Dispose(); tx = null; }
        w.EnvChange(10, Array.Empty<byte>(), BitConverter.GetBytes(txId));
    }

    // ---------------------------------------------------------------- T-SQL batches

    void RunBatch(string sql, ExecContext ctx, TdsWriter w)
    {
        currentSql = sql;
        if (cfg.LogStatements) Console.WriteLine($"[spid {spid}] T-SQL: {sql}");
        try
        {
            foreach (var st in TSql.Parse(TSql.Tokenize(sql)))
                Execute(st, ctx, w);
        }
        catch (Exception e)
        {
            WriteError(w, e, ctx);
        }
    }

    void Execute(Stmt st, ExecContext ctx, TdsWriter w)
    {
        switch (st)
        {
            case Block b:
                foreach (var s in b.Body) Execute(s, ctx, w);
                break;
            case IfStmt f:
                if (Convert.ToInt32(Scalar("SELECT CASE WHEN " + Emit(f.Cond, ctx, out var cargs) + " THEN 1 ELSE 0 END", cargs)) == 1)
                    Execute(f.Then, ctx, w);
                else if (f.Else != null)
                    Execute(f.Else, ctx, w);
                break;
            case SetVar s:
                if (!ctx.Vars.TryGetValue(s.Name, out var target))
                    throw new SqlError(137, $"Must declare the scalar variable \"@{s.Name}\".");
                target.Value = Evaluate(s.Expr, ctx);
                rowCount = 1;
                break;
            case Declare d:
                foreach (var (name, _, init) in d.Vars)
                    ctx.Vars[name] = new Var { Value = init == null ? null : Evaluate(init, ctx) };
                break;
            case SetOption o:
                SetOption(o.Toks);
                rowCount = 0;
                break;
            case TranStmt t:
                switch (t.Op)
                {
                    case "BEGIN": BeginTransaction(0, w); break;
                    case "COMMIT": CommitTransaction(w); break;
                    case "ROLLBACK": RollbackTransaction(w, t.Name != null && tx != null && !t.Name.Equals("tran", StringComparison.OrdinalIgnoreCase) ? t.Name : null); break;
                    case "SAVE":
                        if (tx == null) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
                        tx.Save(t.Name); break;
                }
                rowCount = 0;
                break;
            case SqlStmt q:
                RunStatement(q, ctx, w);
                break;
        }
    }

    void SetOption(List<Tok> t)
    {
        if (t.Count == 0) return;
        bool on = t[^1].Is("ON");
        if (t[0].Is("NOCOUNT")) noCount = on;
        else if (t[0].Is("TRANSACTION") && t.Count >= 4)
        {
            string level = string.Join(" ", t.Skip(3).Select(x => x.T.ToUpperInvariant()));
            // This sets only the level for transactions begun later. SQL Server also applies a new
            // level to the statements that follow in a transaction already open.
            defaultIsolation = level switch
            {
                "READ UNCOMMITTED" => IsolationLevel.ReadUncommitted, "REPEATABLE READ" => IsolationLevel.RepeatableRead,
                "SERIALIZABLE" => IsolationLevel.Serializable, "SNAPSHOT" => IsolationLevel.RepeatableRead, _ => IsolationLevel.ReadCommitted
            };
        }
        // IDENTITY_INSERT: the identity columns here take explicit values anyway. Other options change nothing.
    }

    object Evaluate(List<Tok> expr, ExecContext ctx)
    {
        if (expr.Count == 1)
        {
            var e = expr[0];
            if (e.K == TK.SysVar && e.T.Equals("ROWCOUNT", StringComparison.OrdinalIgnoreCase)) return rowCount;
            if (e.K == TK.Var)
                return ctx.Vars.TryGetValue(e.T, out var v) ? v.Value : throw new SqlError(137, $"Must declare the scalar variable \"@{e.T}\".");
            if (e.K == TK.Str) return e.T;
            if (e.Is("NULL")) return null;
        }
        return Scalar("SELECT " + Emit(expr, ctx, out var args), args);
    }

    object Scalar(string sql, List<NpgsqlParameter> args)
    {
        var res = Query(sql, args);
        return res.Rows.Count > 0 && res.Rows[0].Length > 0 ? res.Rows[0][0] : null;
    }

    string Emit(List<Tok> toks, ExecContext ctx, out List<NpgsqlParameter> args, bool ddl = false)
    {
        var list = new List<NpgsqlParameter>();
        var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        string sql = TSql.Emit(toks, name =>
        {
            if (!index.TryGetValue(name, out int k))
            {
                if (!ctx.Vars.TryGetValue(name, out var v))
                    throw new SqlError(137, $"Must declare the scalar variable \"@{name}\".");
                list.Add(PgParam(v.Value, v.Type));
                k = index[name] = list.Count;
            }
            return "$" + k;
        }, SysVar, ddl);
        args = list;
        return sql;
    }

    string SysVar(string name) => name.ToUpperInvariant() switch
    {
        "ROWCOUNT" => rowCount.ToString(),
        "IDENTITY" => "CAST(lastval() AS numeric(38,0))",
        "TRANCOUNT" => tx != null ? "1" : "0",
        "SPID" => spid.ToString(),
        "ERROR" => "0",
        "VERSION" => "'Microsoft SQL Server 2016 (13.0.1601.5) - stand-in on PostgreSQL'",
        "SERVERNAME" => "'" + ServerName + "'",
        _ => "NULL"
    };

    void RunStatement(SqlStmt q, ExecContext ctx, TdsWriter w)
    {
        if (q.Kind == "EXEC")
            throw new SqlError(50000, "EXEC inside a batch is not supported by this stand-in; call procedures as RPC.");
        var toks = TSql.TopToLimit(TSql.Restructure(q.Kind, q.Toks));
        string sql = Emit(toks, ctx, out var args, q.Kind is "CREATE" or "ALTER");
        var res = Query(sql, args);
        byte done = ctx.InProc ? Tds.DoneInProc : Tds.Done;
        if (res.Fields.Count > 0)
        {
            WriteRows(w, res, q.Kind == "SELECT" ? TSql.SelectNames(q.Toks) : null);
            rowCount = res.Rows.Count;
            w.Done(done, (ushort)(Tds.DoneMore | (noCount ? 0 : Tds.DoneCount)), Tds.CmdSelect, rowCount);
            return;
        }
        rowCount = Math.Max(res.Affected, 0);
        ushort cmd = q.Kind switch { "INSERT" => Tds.CmdInsert, "UPDATE" => Tds.CmdUpdate, "DELETE" => Tds.CmdDelete, _ => 0 };
        bool counted = cmd != 0 && !noCount;
        w.Done(done, (ushort)(Tds.DoneMore | (counted ? Tds.DoneCount : 0)), cmd, counted ? rowCount : 0);
    }

    static void WriteRows(TdsWriter w, QueryResult res, List<string> names)
    {
        int n = res.Fields.Count;
        var colNames = new string[n];
        int stars = names?.Count(x => x == null) ?? 0;
        if (names != null && stars == 0 && names.Count == n) names.CopyTo(colNames);
        else if (names != null && stars == 1 && names.Count - 1 <= n)
        {
            int starWidth = n - (names.Count - 1), c = 0;
            foreach (var name in names)
            {
                if (name != null) { colNames[c++] = name; continue; }
                for (int k = 0; k < starWidth; k++, c++) colNames[c] = res.Fields[c].Name.ToUpperInvariant();
            }
        }
        else for (int k = 0; k < n; k++) colNames[k] = res.Fields[k].Name == "?column?" ? "" : res.Fields[k].Name;

        var types = new TypeInfo[n];
        w.Byte(Tds.ColMetadata);
        w.UShort(n);
        for (int k = 0; k < n; k++)
        {
            int col = k;
            types[k] = TypeInfo.ForColumn(res.Fields[k].Clr, res.Rows.Select(r => r[col]));
            w.UInt(0);
            w.UShort(0x0001);
            types[k].Write(w);
            w.BVarChar(colNames[k]);
        }
        foreach (var row in res.Rows)
        {
            w.Byte(Tds.Row);
            for (int k = 0; k < n; k++) types[k].WriteValue(w, row[k]);
        }
    }

    // ---------------------------------------------------------------- PostgreSQL

    /// <summary>
    /// A value as a PostgreSQL parameter. Strings and GUIDs go as untyped text, so PostgreSQL converts them
    /// to the column's type as SQL Server converts nvarchar and uniqueidentifier; a GUID as text is upper case,
    /// as SQL Server writes it.
    /// </summary>
    static NpgsqlParameter PgParam(object v, TypeInfo t)
    {
        var p = new NpgsqlParameter();
        switch (v)
        {
            case null:
                p.Value = DBNull.Value;
                p.NpgsqlDbType = t?.Type switch
                {
                    TypeInfo.IntN or TypeInfo.Int4 => NpgsqlDbType.Integer, TypeInfo.Int8 => NpgsqlDbType.Bigint,
                    TypeInfo.DecimalN or TypeInfo.NumericN or TypeInfo.MoneyN => NpgsqlDbType.Numeric,
                    TypeInfo.FltN => NpgsqlDbType.Double, TypeInfo.BitN => NpgsqlDbType.Boolean,
                    TypeInfo.DateTimN or TypeInfo.DateTime2N or TypeInfo.DateN => NpgsqlDbType.Timestamp,
                    TypeInfo.BigVarBinary or TypeInfo.BigBinary => NpgsqlDbType.Bytea,
                    _ => NpgsqlDbType.Unknown
                };
                break;
            case string s: p.Value = s; p.NpgsqlDbType = NpgsqlDbType.Unknown; break;
            case Guid g: p.Value = g.ToString().ToUpperInvariant(); p.NpgsqlDbType = NpgsqlDbType.Unknown; break;
            case int i: p.Value = i; p.NpgsqlDbType = NpgsqlDbType.Integer; break;
            case long l: p.Value = l; p.NpgsqlDbType = NpgsqlDbType.Bigint; break;
            case short sh: p.Value = sh; p.NpgsqlDbType = NpgsqlDbType.Smallint; break;
            case decimal d: p.Value = d; p.NpgsqlDbType = NpgsqlDbType.Numeric; break;
            case double f: p.Value = f; p.NpgsqlDbType = NpgsqlDbType.Double; break;
            case float f4: p.Value = f4; p.NpgsqlDbType = NpgsqlDbType.Real; break;
            case bool b: p.Value = b; p.NpgsqlDbType = NpgsqlDbType.Boolean; break;
            case DateTime dt: p.Value = DateTime.SpecifyKind(dt, DateTimeKind.Unspecified); p.NpgsqlDbType = NpgsqlDbType.Timestamp; break;
            case DateTimeOffset o: p.Value = o.UtcDateTime; p.NpgsqlDbType = NpgsqlDbType.TimestampTz; break;
            case byte[] bytes: p.Value = bytes; p.NpgsqlDbType = NpgsqlDbType.Bytea; break;
            default: p.Value = v.ToString(); p.NpgsqlDbType = NpgsqlDbType.Unknown; break;
        }
        return p;
    }

    /// <summary>
    /// Runs one statement. Inside a transaction it runs under a savepoint, so that a failing statement is
    /// undone alone and the transaction goes on, as in SQL Server.
    /// </summary>
    QueryResult Query(string sql, List<NpgsqlParameter> args)
    {
        if (cfg.LogStatements) Console.WriteLine($"[spid {spid}] PostgreSQL: {sql}");
        for (int attempt = 0; ; attempt++)
        {
            bool savepoint = tx != null;
            if (savepoint) tx.Save("tds_statement");
            try
            {
                var res = Run(sql, args);
                if (savepoint) tx.Release("tds_statement");
                return res;
            }
            catch (PostgresException e)
            {
                if (savepoint) tx.Rollback("tds_statement");
                // A NULL or a string PostgreSQL can't type from its place: send it as text.
                if (e.SqlState == "42P18" && attempt == 0 && args.Any(a => a.NpgsqlDbType == NpgsqlDbType.Unknown))
                {
                    args = args.Select(a => a.NpgsqlDbType == NpgsqlDbType.Unknown ? new NpgsqlParameter { Value = a.Value, NpgsqlDbType = NpgsqlDbType.Text } : a).ToList();
                    continue;
                }
                throw;
            }
        }
    }

    QueryResult Run(string sql, List<NpgsqlParameter> args)
    {
        using var cmd = new NpgsqlCommand(sql, pg, tx);
        foreach (var a in args) cmd.Parameters.Add(a.Collection == null ? a : a.Clone());
        var res = new QueryResult();
        using (var rd = cmd.ExecuteReader())
        {
            for (int k = 0; k < rd.FieldCount; k++) res.Fields.Add((rd.GetName(k), rd.GetFieldType(k)));
            while (rd.Read())
            {
                var row = new object[rd.FieldCount];
                for (int k = 0; k < row.Length; k++)
                {
                    object v = rd.IsDBNull(k) ? null : rd.GetValue(k);
                    row[k] = v;
                }
                res.Rows.Add(row);
            }
            rd.Close();
            res.Affected = rd.RecordsAffected;
        }
        return res;
    }

    // ---------------------------------------------------------------- errors

    void WriteError(TdsWriter w, Exception e, ExecContext ctx, string proc = "")
    {
        var (number, cls, message) = Translate(e);
        Console.WriteLine($"[spid {spid}] error {number}: {message}");
        w.Error(number, 1, (byte)cls, message, ServerName, proc);
        w.Done(ctx.InProc ? Tds.DoneInProc : Tds.Done, Tds.DoneMore | Tds.DoneError, 0, 0);
        ctx.Failed = true;
    }

    /// <summary>A PostgreSQL error as the SQL Server error that the same fault raises there.</summary>
    (int, int, string) Translate(Exception e)
    {
        if (e is SqlError s) return (s.Number, s.Class, s.Message);
        if (e is not PostgresException p) return (50000, 16, e.Message);
        // The object or column PostgreSQL names (lower case), as the statement wrote it.
        string Named()
        {
            var m = System.Text.RegularExpressions.Regex.Match(p.MessageText, "\"([^\"]+)\"");
            if (!m.Success) m = System.Text.RegularExpressions.Regex.Match(p.MessageText, "(?:column|relation) (\\S+) does not exist");
            var name = m.Success ? m.Groups[1].Value : p.MessageText;
            return string.Join(".", name.Split('.').Select(part =>
            {
                var o = System.Text.RegularExpressions.Regex.Match(currentSql ?? "", "(?<![\\w@#$])" + System.Text.RegularExpressions.Regex.Escape(part) + "(?![\\w#$])", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return o.Success ? o.Value : part;
            }));
        }
        return p.SqlState switch
        {
            "42P01" => (208, 16, $"Invalid object name '{Named()}'."),
            "42703" => (207, 16, $"Invalid column name '{Named().Split('.').Last()}'."),
            "23505" => (2627, 14, $"Violation of PRIMARY KEY constraint '{p.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{p.TableName}'. The duplicate key value is {p.Detail?.Split('=').LastOrDefault()?.Replace(" already exists.", "")}."),
            "23502" => (515, 16, $"Cannot insert the value NULL into column '{p.ColumnName}', table '{cfg.Database}.dbo.{p.TableName}'; column does not allow nulls. Statement fails."),
            "23503" => (547, 16, $"The statement conflicted with the FOREIGN KEY constraint \"{p.ConstraintName}\". The conflict occurred in database \"{cfg.Database}\", table \"dbo.{p.TableName}\"."),
            "22P02" or "22007" or "22008" => p.MessageText.Contains("timestamp") || p.MessageText.Contains("date")
                ? (241, 16, "Conversion failed when converting date and/or time from character string.")
                : (8114, 16, $"Error converting data type nvarchar to {p.MessageText.Split("type ").ElementAtOrDefault(1)?.Split(':')[0] ?? "numeric"}."),
            "22001" => (8152, 16, "String or binary data would be truncated."),
            "22003" => (8115, 16, "Arithmetic overflow error converting expression to data type numeric."),
            "40001" or "40P01" => (1205, 13, $"Transaction (Process ID {spid}) was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction."),
            "42601" => (102, 15, $"Incorrect syntax ({p.MessageText})."),
            _ => (50000, 16, p.MessageText)
        };
    }
}
