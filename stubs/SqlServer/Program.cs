// Stand-in for SQL Server on PostgreSQL (SQL Server can't be had here). It listens for TDS on the address and
// port in settings.json, accepts the one SQL login named there, and runs what the service sends (SqlClient and
// Entity Framework 6 traffic: batches, sp_executesql, stored procedures, transactions) on the local PostgreSQL
// database that setup-db.sh makes from schema.sql, through Npgsql, rewriting T-SQL where PostgreSQL differs.
// Start: bash stubs/SqlServer/setup-db.sh && dotnet run --project stubs/SqlServer [settings.json]
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Npgsql;
using SqlServerStandIn;

string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
var cfg = JsonSerializer.Deserialize<Settings>(File.ReadAllText(path));
// GETDATE() is the server machine's local time, as in SQL Server: PostgreSQL sessions take this machine's zone.
var pgSettings = new NpgsqlConnectionStringBuilder(cfg.PostgreSql);
if (string.IsNullOrEmpty(pgSettings.Timezone)) pgSettings.Timezone = TimeZoneInfo.Local.Id;
cfg.PostgreSql = pgSettings.ConnectionString;

// Fail at once, not at the first login, when PostgreSQL or the database is missing.
using (var check = new NpgsqlConnection(cfg.PostgreSql)) check.Open();

var listener = new TcpListener(IPAddress.Parse(cfg.ListenAddress), cfg.Port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on {cfg.ListenAddress}:{cfg.Port} (login {cfg.User}, PostgreSQL database {pgSettings.Database})");

while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Session(client, cfg).Run()) { IsBackground = true }.Start();
}
