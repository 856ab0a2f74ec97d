/*
 * Starts ServerService once inside the test process for every class in the Servico collection and
 * stops it when the collection is done. Before starting, it writes the configuration file that
 * points the service at the local SQL Server and hub address. It also offers the static helpers
 * the tests share: polling with a deadline, forcing the service to refresh, parameterized SQL
 * statements and queries, and creating endpoints with their tokens. The fixture passes itself to
 * the service as its HostControl. Test parallelization is turned off for the assembly, so tests
 * never race over the one service or its shared tables.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Nini.Config;
using Topshelf;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsServiceServer.Tests
{
    [CollectionDefinition("Servico")]
    public class ServicoCollection : ICollectionFixture<ServicoFixture> { }

    /// <summary>
    /// Serviço iniciado neste processo, como o Topshelf o inicia, com o arquivo de configuração
    /// apontando para os stand-ins (SQL Server em 127.0.0.1:1433 e Hub em 127.0.0.1:8088).
    /// </summary>
    public class ServicoFixture : IDisposable, HostControl
    {
        /// <summary>
        /// Must agree with the Porta and EnderecoOuIP written by EscreverConfiguracao.
        /// </summary>
        public const string Url = "http://127.0.0.1:8088/";
        public static readonly string ArquivoConfig = Path.GetFullPath(Path.Combine(SharedWindowsServicesUtilities.Utilitarios.ServiceDirectory(), "..", "Service", "ServerSynchService.config"));
        private readonly ServerService servico = new ServerService();
        /// <summary>
        /// Random start between 100000 and 899999, then incremented per endpoint, so numbers left
        /// in the database by earlier runs are unlikely to collide.
        /// </summary>
        private static int proximaEndpoint = new Random().Next(100000, 900000);

        public ServicoFixture()
        {
            // The configuration file must exist before Start; Start may return before the web host
            // listens, so the fixture then waits up to 30 seconds for Up.
            EscreverConfiguracao();
            Assert.True(servico.Start(this));
            Aguardar(() => WebAppHostHubSignalR.Instance.Up, 30);
        }

        public static void EscreverConfiguracao()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ArquivoConfig));
            var config = new XmlConfigSource();
            var sql = config.AddConfig("RetaguardaSQLServer");
            sql.Set("Server", "127.0.0.1");
            sql.Set("Database", "VELVATIX_EMPRESA_DADOS");
            // SQL login with the Login credentials instead of Windows authentication.
            sql.Set("WindowsAuthentication", false);
            sql.Set("User", Login.Usuario);
            sql.Set("Password", Login.Senha);
            var web = config.AddConfig("ServidorWeb");
            web.Set("Porta", 8088);
            web.Set("DetectarIPAutomaticamente", false);
            web.Set("EnderecoOuIP", "127.0.0.1");
            config.Save(ArquivoConfig);
        }

        /// <summary>
        /// Does nothing, so a service that asks its host to stop keeps running until Dispose.
        /// </summary>
        public void Stop() { }

        public void Dispose()
        {
            servico.Stop(this);
        }

        /// <summary>
        /// Checks the condition first, so one already true returns at once. Otherwise it polls
        /// every 200 ms and fails through Assert once the deadline passes. An exception thrown by
        /// the condition ends the wait.
        /// </summary>
        public static void Aguardar(Func<bool> condicao, int segundos)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                Assert.True(DateTime.Now < limite, "Tempo esgotado aguardando a condição.");
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Atualização dos cadastros e pendências, repetida se coincidir com a do timer do serviço (que usa o mesmo contexto).
        /// </summary>
        public static void Atualizar()
        {
            // Repeats Refresh until DataUltimaAtualizacao changes, treating an unchanged value as
            // a refresh that did not run, and fails after 20 seconds.
            var servico = EndpointRetaguardaStatusReplicacaoService.Instance;
            Aguardar(() =>
            {
                var anterior = servico.DataUltimaAtualizacao;
                servico.Refresh();
                return servico.DataUltimaAtualizacao != anterior;
            }, 20);
        }

        public static string ConnectionString
        {
            get { return SharedWindowsServicesUtilities.Utilitarios.GetSQLConnectionString(ServerService.ServiceConfig, "RetaguardaSQLServer"); }
        }

        /// <summary>
        /// Returns the number of affected rows.
        /// </summary>
        public static int Executar(string sql, params object[] valores)
        {
            using (var cn = new SqlConnection(ConnectionString))
            using (var cmd = Comando(cn, sql, valores))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Each row becomes an object array in column order, with DBNull.Value for SQL nulls, as
        /// the tests compare.
        /// </summary>
        public static List<object[]> Consultar(string sql, params object[] valores)
        {
            var linhas = new List<object[]>();
            using (var cn = new SqlConnection(ConnectionString))
            using (var cmd = Comando(cn, sql, valores))
            using (var dr = cmd.ExecuteReader())
                while (dr.Read())
                {
                    var linha = new object[dr.FieldCount];
                    dr.GetValues(linha);
                    linhas.Add(linha);
                }
            return linhas;
        }

        /// <summary>
        /// Valores em @p0, @p1, ...
        /// </summary>
        private static SqlCommand Comando(SqlConnection cn, string sql, object[] valores)
        {
            // The connection is opened here, so callers get a ready command; their using blocks
            // close both.
            cn.Open();
            var cmd = new SqlCommand(sql, cn);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// Cadastra uma Endpoint nova; com tokens, o token utilizado ('U') que a conecta ao SynchServerHub.
        /// </summary>
        public static Endpoint NovaEndpoint(bool comToken = true)
        {
            // The server token is stored upper-cased and the local token as the endpoint
            // identifier; Conexao sends both in its headers.
            var e = new Endpoint { Numero = Interlocked.Increment(ref proximaEndpoint), ServerToken = Guid.NewGuid(), LocalToken = Guid.NewGuid() };
            Executar("INSERT INTO ENDPOINT (ENDPOINT, NOME_RESUMIDO, ATIVO) VALUES (@p0, @p1, 'S')", e.Numero, "Teste " + e.Numero);
            if (comToken)
                Executar("INSERT INTO ENDPOINT_AUTENTICACAO_SYNC_TOKEN (ENDPOINT, TOKEN, IDENTIFICADOR_ENDPOINT, STATUS, DATA_CRIACAO) VALUES (@p0, @p1, @p2, 'U', GETDATE())",
                    e.Numero, e.ServerToken.ToString().ToUpper(), e.LocalToken.ToString());
            return e;
        }
    }

    public class Endpoint
    {
        public int Numero;
        public Guid ServerToken;
        public Guid LocalToken;

        /// <summary>
        /// Conexão ao hub com os cabeçalhos de uma Endpoint de sincronização.
        /// </summary>
        public HubConnection Conexao(string hub, out IHubProxy proxy, Guid? serverToken = null)
        {
            // Sends the endpoint number and both tokens as headers; serverToken replaces the
            // stored one to test refusals. The caller must start the connection and dispose it.
            var conexao = new HubConnection(ServicoFixture.Url);
            conexao.Headers.Add("Endpoint", Numero.ToString());
            conexao.Headers.Add("ServerToken", (serverToken ?? ServerToken).ToString());
            conexao.Headers.Add("LocalToken", LocalToken.ToString());
            proxy = conexao.CreateHubProxy(hub);
            return conexao;
        }
    }

    /// <summary>
    /// Login SQL do stand-in do SQL Server (stubs/SqlServer/settings.json).
    /// </summary>
    public static class Login
    {
        public static string Usuario = "sa";
        public static string Senha = "Velvatix2026";
    }
}
