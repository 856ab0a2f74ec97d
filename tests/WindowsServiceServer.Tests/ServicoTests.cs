/*
 * Runs the service executable under mono, and also calls its classes in-process, checking startup,
 * the dashboard login, shutdown on SIGINT and how install merges configuration. Settings, the
 * connection URL, credentials, polling and SQL helpers come from the statically imported
 * ServicoFixture. ExecutavelTests reads the daily log from the byte offset recorded before each
 * run, so lines from earlier runs never satisfy an assertion. ServicoTests checks IPC answers,
 * port detection, the startup update check and how Refresh mirrors the ENDPOINT tables into the
 * service's maps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LogServiceLibrary;
using Microsoft.AspNet.SignalR.Client;
using Nini.Config;
using WindowsUI_WindowsService_SharedServer.IPC.DTO;
using Xunit;
using static WindowsServiceServer.Tests.ServicoFixture;

namespace WindowsServiceServer.Tests
{
    /// <summary>
    /// O executável do serviço rodado como os usuários o rodam (mono WindowsServiceServer.exe [install]).
    /// </summary>
    [Collection("Executavel")]
    public class ExecutavelTests
    {
        static readonly string Pasta = Path.GetDirectoryName(typeof(ExecutavelTests).Assembly.Location);
        static readonly string Exe = Path.Combine(Pasta, "WindowsServiceServer.exe");
        /// <summary>
        /// The name carries the current date in yyyyMMdd form, so runs on the same day append to
        /// one file.
        /// </summary>
        static readonly string ArquivoLog = Path.Combine(Pasta, "Logs", "SelnerelSyncServerService_" + DateTime.Now.ToString("yyyyMMdd") + ".log");

        static Process Iniciar(string argumentos)
        {
            // The exe path is quoted so that spaces in the folder don't split the argument.
            // Standard output is redirected so the test can read the listening line.
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + argumentos) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
            // Asks Mono to map Windows-style paths, ignoring case and separator differences.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        static string LogDesde(long inicio)
        {
            // FileShare.ReadWrite lets the file be read while the running service still holds it
            // open for writing.
            using (var arquivo = new FileStream(ArquivoLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                arquivo.Seek(inicio, SeekOrigin.Begin);
                return new StreamReader(arquivo).ReadToEnd();
            }
        }

        [Fact]
        public void IniciaEEncerraComCtrlC()
        {
            EscreverConfiguracao();
            // Starts at the file's current length, or at 0 when it doesn't exist yet, so only
            // lines from this run are read.
            long inicio = File.Exists(ArquivoLog) ? new FileInfo(ArquivoLog).Length : 0;
            using (var servico = Iniciar(""))
            try
            {
                string linha;
                // Skips output until the listening line. If output ends first, linha is null and
                // the next assertion fails.
                while ((linha = servico.StandardOutput.ReadLine()) != null && !linha.StartsWith("Serviço 'ouvindo' no endereço")) { }
                Assert.Equal("Serviço 'ouvindo' no endereço http://127.0.0.1:8088", linha);
                // The IPC host line can reach the log after the console line, so it is polled,
                // with 10 passed as the limit to Aguardar.
                Aguardar(() => LogDesde(inicio).Contains("Host do IPC (SelnerelSyncWCFServiceRetaguardaIPC) aberto com Sucesso."), 10);

                // Login do Dashboard pelo Portal Cosmos, com o endpoint do cliente WCF do app.config do executável.
                using (var conexao = new HubConnection(Url))
                {
                    var dashboard = conexao.CreateHubProxy("SynchDashBoardHub");
                    conexao.Start().Wait();
                    // Only the right password with first argument 1 is accepted; a wrong password,
                    // or 2 with the right password, returns false.
                    Assert.True(dashboard.Invoke<bool>("Login", 1, "admin", "admin123").Result);
                    Assert.False(dashboard.Invoke<bool>("Login", 1, "admin", "errada").Result);
                    Assert.False(dashboard.Invoke<bool>("Login", 2, "admin", "admin123").Result);
                }

                // SIGINT is what Ctrl+C sends, so the service's shutdown path runs. Waiting for
                // kill makes sure the signal is sent before the 20000 ms wait starts.
                Process.Start("kill", "-INT " + servico.Id).WaitForExit();
                Assert.True(servico.WaitForExit(20000));
            }
            finally
            {
                // A failed assertion must not leave the service running and holding its port for
                // the tests that follow.
                if (!servico.HasExited)
                    servico.Kill();
            }
            var log = LogDesde(inicio);
            Assert.Contains("Versão:", log);
            Assert.Contains("Iniciando processo de encerramento do Serviço.", log);
            Assert.Contains("Serviço SelnerelSyncServerService encerrado com Sucesso.", log);
        }

        [Fact]
        public void InstallEscreveConfiguracaoPadraoMantendoValores()
        {
            // The file holds only ServidorWeb/Porta = 9099. Install must keep that value while
            // adding defaults such as EnderecoOuIP "*" and the RetaguardaSQLServer keys, in that
            // order.
            var config = new XmlConfigSource();
            config.AddConfig("ServidorWeb").Set("Porta", 9099);
            config.Save(ArquivoConfig);
            try
            {
                using (var install = Iniciar("install"))
                    Assert.True(install.WaitForExit(30000));

                var escrita = new XmlConfigSource(ArquivoConfig);
                Assert.Equal(9099, escrita.Configs["ServidorWeb"].GetInt("Porta"));
                Assert.Equal("*", escrita.Configs["ServidorWeb"].Get("EnderecoOuIP"));
                Assert.Equal(new[] { "Server", "Database", "WindowsAuthentication", "User", "Password" }, escrita.Configs["RetaguardaSQLServer"].GetKeys());
            }
            finally
            {
                // Rewrites the fixture's configuration even on failure, so later tests don't see
                // the reduced file.
                EscreverConfiguracao();
            }
        }
    }

    /// <summary>
    /// Tests in this collection never run at the same time as each other, so they share one service
    /// state.
    /// </summary>
    [Collection("Servico")]
    public class ServicoTests
    {
        [Fact]
        public void IPC_EstadoDoHubPortaETesteDeConexao()
        {
            var ipc = new ServiceRetaguardaIPC_Implementation();
            Assert.Equal(HubState.Online, ipc.GetCurrentHubState());
            Assert.Equal(8088, ipc.GetCurrentPortTCP());
            // Success is (true, ""). A wrong password gives false and a message containing SQL
            // Server's login error.
            Assert.Equal(Tuple.Create(true, ""), ipc.TestDataBaseConnection("127.0.0.1", false, Login.Usuario, Login.Senha, "VELVATIX_EMPRESA_DADOS"));

            var recusa = ipc.TestDataBaseConnection("127.0.0.1", false, Login.Usuario, "senha errada", "VELVATIX_EMPRESA_DADOS");
            Assert.False(recusa.Item1);
            Assert.Contains("Login failed for user '" + Login.Usuario + "'.", recusa.Item2);
        }

        [Fact]
        public void PortInUse_DistingueSocketOuvindoDePortaLivre()
        {
            // Port 0 lets the OS pick a free port. Once the listener stops, the same port must
            // read as free.
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            Assert.True(WindowsUI_WindowsService_SharedServer.Utilitarios.PortInUse(porta));
            ouvinte.Stop();
            Assert.False(WindowsUI_WindowsService_SharedServer.Utilitarios.PortInUse(porta));
        }

        [Fact]
        public void AutoUpdate_VerificaAtualizacoesNaInicializacao()
        {
            // The update check's failure is awaited in LogHelper.Memoria first. After that, the
            // earlier "searching" line must also be present.
            Aguardar(() => LogHelper.Memoria.Any(l => l.Contains("Falha ao verificar a existência de novas Versões")), 10);
            Assert.Contains(LogHelper.Memoria, l => l.Contains("Buscando Atualizações Online."));
        }

        [Fact]
        public void Refresh_AtualizaERemoveEndpointsDosMapas()
        {
            var e = NovaEndpoint();
            // One unsent ('N') download row gives this endpoint a pending download count of 1 and
            // an upload count of 0.
            Executar("INSERT INTO ERPM_DOWNLOAD (DATA_HORA, CONTEUDO, ENVIADO, GUID, ENDPOINT) VALUES (GETDATE(), '<x/>', 'N', NEWID(), @p0)", e.Numero);
            var servico = EndpointRetaguardaStatusReplicacaoService.Instance;
            Atualizar();
            var cadastro = servico.EndpointCadastradasRetaguarda[e.Numero];
            Assert.Equal(new object[] { e.ServerToken, e.LocalToken, true }, new object[] { cadastro.ServerToken, cadastro.LocalToken, cadastro.Ativa });
            Assert.Equal(1, servico.EndpointPendentesProcessamentoDownload[e.Numero].QuantidadePendente);
            Assert.Equal(0, servico.EndpointPendentesProcessamentoUpload[e.Numero].QuantidadePendente);

            // A deactivated endpoint stays in the map, with Ativa false.
            Executar("UPDATE ENDPOINT SET ATIVO = 'N' WHERE ENDPOINT = @p0", e.Numero);
            Atualizar();
            Assert.False(servico.EndpointCadastradasRetaguarda[e.Numero].Ativa);

            // Rows that reference the endpoint are deleted before the ENDPOINT row. After the
            // refresh, all three maps must drop the key.
            Executar("DELETE FROM ERPM_DOWNLOAD WHERE ENDPOINT = @p0", e.Numero);
            Executar("DELETE FROM ENDPOINT_AUTENTICACAO_SYNC_TOKEN WHERE ENDPOINT = @p0", e.Numero);
            Executar("DELETE FROM ENDPOINT WHERE ENDPOINT = @p0", e.Numero);
            Atualizar();
            Assert.False(servico.EndpointCadastradasRetaguarda.ContainsKey(e.Numero));
            Assert.False(servico.EndpointPendentesProcessamentoDownload.ContainsKey(e.Numero));
            Assert.False(servico.EndpointPendentesProcessamentoUpload.ContainsKey(e.Numero));
        }
    }
}
