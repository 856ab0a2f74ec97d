/*
 * Integration tests for the hubs the service hosts. RegistrationHub must turn a pending token into
 * a used one and refuse the wrong ones with fixed messages. SynchServerHub must track and drop
 * connections, disconnect clients with bad tokens, and store uploads. It must also serve and mark
 * downloads and record replication status. SynchDashBoardHub must list endpoints with their
 * connection status. Endpoint and token rows are inserted straight into SQL Server through the
 * fixture helpers, and each assertion checks either what a hub returns or what the tables hold
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Xunit;
using WindowsServiceServer.Hubs;
using static WindowsServiceServer.Tests.ServicoFixture;

namespace WindowsServiceServer.Tests
{
    [Collection("Servico")]
    public class HubsTests
    {
        /// <summary>
        /// Plain connection with no endpoint headers, opened, used for a single
        /// GravarIdentificacaoEndpoint(endpoint, token, identificador) call and closed.
        /// </summary>
        static Tuple<bool, string> Gravar(int endpoint, Guid token, Guid identificador)
        {
            using (var conexao = new HubConnection(Url))
            {
                var proxy = conexao.CreateHubProxy("RegistrationHub");
                conexao.Start().Wait();
                return proxy.Invoke<Tuple<bool, string>>("GravarIdentificacaoEndpoint", endpoint, token, identificador).Result;
            }
        }

        [Fact]
        public void GravarIdentificacaoEndpoint_UtilizaTokenPendente()
        {
            var e = NovaEndpoint(false);
            Guid token = Guid.NewGuid(), identificador = Guid.NewGuid();
            // A pending 'P' token, upper-cased as NovaEndpoint stores tokens; no Atualizar is
            // called, so RegistrationHub is expected to find rows inserted straight into the
            // table.
            Executar("INSERT INTO ENDPOINT_AUTENTICACAO_SYNC_TOKEN (ENDPOINT, TOKEN, STATUS, DATA_CRIACAO) VALUES (@p0, @p1, 'P', GETDATE())", e.Numero, token.ToString().ToUpper());

            Assert.Equal(Tuple.Create(true, "Token Utilizado com Sucesso."), Gravar(e.Numero, token, identificador));
            var linha = Consultar("SELECT STATUS, IDENTIFICADOR_ENDPOINT, DATA_UTILIZACAO FROM ENDPOINT_AUTENTICACAO_SYNC_TOKEN WHERE ENDPOINT = @p0", e.Numero).Single();
            Assert.Equal("U", linha[0]);
            // The identifier comes back as text, so it is parsed before comparing it with the Guid
            // sent.
            Assert.Equal(identificador, Guid.Parse((string)linha[1]));
            Assert.IsType<DateTime>(linha[2]);
        }

        [Fact]
        public void GravarIdentificacaoEndpoint_Recusas()
        {
            var e = NovaEndpoint(false);
            var outra = NovaEndpoint(false);
            Guid utilizado = Guid.NewGuid(), inutilizado = Guid.NewGuid(), deOutra = Guid.NewGuid();
            // Three tokens: for e, one already used ('U') and one with status 'I'; a pending one
            // that belongs to outra.
            foreach (var t in new[] { Tuple.Create(e.Numero, utilizado, "U"), Tuple.Create(e.Numero, inutilizado, "I"), Tuple.Create(outra.Numero, deOutra, "P") })
                Executar("INSERT INTO ENDPOINT_AUTENTICACAO_SYNC_TOKEN (ENDPOINT, TOKEN, STATUS, DATA_CRIACAO) VALUES (@p0, @p1, @p2, GETDATE())", t.Item1, t.Item2.ToString().ToUpper(), t.Item3);

            // Endpoint -5 is never inserted, so this refusal comes before the token is looked at.
            Assert.Equal("Endpoint não Cadastrada no Servidor Retaguarda.", Gravar(-5, utilizado, Guid.NewGuid()).Item2);
            Assert.Equal("Token não Cadastrado.", Gravar(e.Numero, Guid.NewGuid(), Guid.NewGuid()).Item2);
            Assert.Equal("Token já Utilizado.", Gravar(e.Numero, utilizado, Guid.NewGuid()).Item2);
            Assert.Equal("Token Inutilizado.(Contate o Administrador).", Gravar(e.Numero, inutilizado, Guid.NewGuid()).Item2);
            // Only here is Item1 compared too: a token of another endpoint is refused with false.
            Assert.Equal(Tuple.Create(false, "Token pertence a Outro EndPoint(Contate o Administrador)."), Gravar(e.Numero, deOutra, Guid.NewGuid()));
            // The refused attempt must leave outra's token pending.
            Assert.Equal("P", Consultar("SELECT STATUS FROM ENDPOINT_AUTENTICACAO_SYNC_TOKEN WHERE ENDPOINT = @p0", outra.Numero).Single()[0]);
        }

        [Fact]
        public void SynchServerHub_ConexaoAceitaRastreadaEDesconectada()
        {
            var e = NovaEndpoint();
            Atualizar();
            string mensagemUI = null;
            // OnClientStateChanged reports every endpoint, so only messages containing this
            // endpoint's number are kept; finally removes the handler so the shared singleton
            // keeps no handler after this test.
            Action<string> ui = m => { if (m.Contains(e.Numero.ToString())) mensagemUI = m; };
            WindowsServiceServerRetaguardaHostIPC.Instance.OnClientStateChanged += ui;
            try
            {
                IHubProxy proxy;
                // Not in a using block: the connection is stopped explicitly below to trigger the
                // disconnect path.
                var conexao = e.Conexao("SynchServerHub", out proxy);
                conexao.Start().Wait();
                // CurrentConnections holds one entry per endpoint with its connection ids as keys;
                // the wait ends once this connection's id is listed.
                Aguardar(() => SynchServerHub.CurrentConnections.Any(c => c.Endpoint == e.Numero && c.Connections.ContainsKey(conexao.ConnectionId)), 10);
                Assert.Equal("Endpoint " + e.Numero + " Conectada.", mensagemUI);

                conexao.Stop();
                Aguardar(() => mensagemUI == "Endpoint " + e.Numero + " Desconectada.", 10);
                // After its only connection closes, the endpoint's entry must be gone, not left
                // empty.
                Assert.DoesNotContain(SynchServerHub.CurrentConnections, c => c.Endpoint == e.Numero);
            }
            finally
            {
                WindowsServiceServerRetaguardaHostIPC.Instance.OnClientStateChanged -= ui;
            }
        }

        [Fact]
        public void SynchServerHub_TokensErradosRecebemForceClientDisconnect()
        {
            var e = NovaEndpoint();
            // Endpoint -7 is never inserted in the database.
            var naoCadastrada = new Endpoint { Numero = -7, ServerToken = Guid.NewGuid(), LocalToken = Guid.NewGuid() };
            Atualizar();

            // Registered endpoint and correct local token, but a random server token.
            Assert.Equal("Token Inválido para essa Endpoint (Endpoint:" + e.Numero + ").", MotivoDesconexao(e, Guid.NewGuid()));
            // null keeps the unregistered endpoint's own random server token, so the refusal comes
            // from the unknown number; the text is asserted exactly as the server sends it.
            Assert.Equal("Endpoint com código -7 não Cadastrada não Servidor Retaguarda.", MotivoDesconexao(naoCadastrada, null));
            // A refused connection must not be tracked.
            Assert.DoesNotContain(SynchServerHub.CurrentConnections, c => c.Endpoint == e.Numero);
        }

        /// <summary>
        /// Subscribes to ForceClientDisconnect before Start and waits up to 10 seconds for the
        /// reason. It then checks that UploadXml on the same connection returns false, so a refused
        /// connection cannot store data, and returns the reason.
        /// </summary>
        static string MotivoDesconexao(Endpoint e, Guid? serverToken)
        {
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy, serverToken))
            {
                var motivo = new TaskCompletionSource<string>();
                proxy.On<string>("ForceClientDisconnect", m => motivo.TrySetResult(m));
                conexao.Start().Wait();
                Assert.True(motivo.Task.Wait(10000));
                var resposta = proxy.Invoke<Tuple<bool, string>>("UploadXml", 1L, "<x/>").Result;
                Assert.False(resposta.Item1);
                return motivo.Task.Result;
            }
        }

        [Fact]
        public void UploadXml_GravaLinhaPendente()
        {
            var e = NovaEndpoint();
            Atualizar();
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                conexao.Start().Wait();
                Assert.Equal(Tuple.Create(true, "Dados Recebidos com Sucesso."), proxy.Invoke<Tuple<bool, string>>("UploadXml", 41L, "<Transacao/>").Result);
            }
            var linha = Consultar("SELECT REGISTRO, CONTEUDO, IMPORTADO FROM ERPM_UPLOAD WHERE ENDPOINT = @p0", e.Numero).Single();
            // REGISTRO 41 is read back as 41m; the row is stored unprocessed, with IMPORTADO 'N'.
            Assert.Equal(41m, linha[0]);
            Assert.Equal("<Transacao/>", linha[1]);
            Assert.Equal("N", linha[2]);
        }

        [Fact]
        public void DownloadXml_MaisAntigoMarcarComoLidoECanDownload()
        {
            var e = NovaEndpoint();
            foreach (var xml in new[] { "<primeiro/>", "<segundo/>" })
                Executar("INSERT INTO ERPM_DOWNLOAD (DATA_HORA, CONTEUDO, ENVIADO, GUID, ENDPOINT) VALUES (GETDATE(), @p0, 'N', NEWID(), @p1)", xml, e.Numero);
            Atualizar();
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                conexao.Start().Wait();
                // The message carries the count of the two rows that Atualizar saw.
                Assert.Equal(Tuple.Create(true, "Dados Pendentes para Download.(2 Linhas)."), proxy.Invoke<Tuple<bool, string>>("CanDownloadXML").Result);

                foreach (var esperado in new[] { "<primeiro/>", "<segundo/>" })
                {
                    // DownloadXml returns (success, has data, REGISTRO, XML); each row is marked
                    // read before the next call, and the rows are expected in insert order.
                    var download = proxy.Invoke<Tuple<bool, bool, long, string>>("DownloadXml").Result;
                    Assert.True(download.Item1 && download.Item2);
                    Assert.Equal(esperado, download.Item4);
                    Assert.Equal(Tuple.Create(true, "Dados Atualizados com Sucesso."), proxy.Invoke<Tuple<bool, string>>("DownloadXML_MarkAsRead", download.Item3).Result);
                    Assert.Equal("S", Consultar("SELECT ENVIADO FROM ERPM_DOWNLOAD WHERE REGISTRO = @p0", download.Item3).Single()[0]);
                }
                // With nothing left, success is still true but has data is false, with registro 0
                // and an empty string.
                Assert.Equal(Tuple.Create(true, false, 0L, ""), proxy.Invoke<Tuple<bool, bool, long, string>>("DownloadXml").Result);

                // CanDownloadXML is asked again only after Atualizar, so the refresh has seen both
                // rows marked 'S'.
                Atualizar();
                Assert.Equal(Tuple.Create(false, "Não há dados Pendentes para Download."), proxy.Invoke<Tuple<bool, string>>("CanDownloadXML").Result);
            }
        }

        [Fact]
        public void UpdateEndpointStatusReplicacoes_GravaErroESucesso()
        {
            var e = NovaEndpoint();
            Atualizar();
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                conexao.Start().Wait();
                // Arguments are success, message, registro and type "U": on failure the message
                // and registro are stored as the upload error and no success date is set.
                Assert.True(proxy.Invoke<Tuple<bool, string>>("UpdateEndpointStatusReplicacoes", false, "Falha no envio", 7L, "U").Result.Item1);
                var linha = Consultar("SELECT ERRO_UPLOAD, REGISTRO_ERRO_UPLOAD, DATA_ULTIMA_CONEXAO_SUCESSO_UPLOAD FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0", e.Numero).Single();
                Assert.Equal(new object[] { "Falha no envio", 7m, DBNull.Value }, linha);

                // On success the message is not stored: the error is cleared and the success date
                // filled.
                Assert.True(proxy.Invoke<Tuple<bool, string>>("UpdateEndpointStatusReplicacoes", true, "ignorado", 8L, "U").Result.Item1);
                linha = Consultar("SELECT ERRO_UPLOAD, DATA_ULTIMA_CONEXAO_SUCESSO_UPLOAD FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0", e.Numero).Single();
                Assert.Equal(DBNull.Value, linha[0]);
                Assert.IsType<DateTime>(linha[1]);
            }
        }

        [Fact]
        public void Dashboard_EndpointConectadasEGrupo()
        {
            var conectada = NovaEndpoint();
            // Both endpoints are loaded by Atualizar, but only the first one connects.
            var desconectada = NovaEndpoint();
            Atualizar();
            IHubProxy synch;
            using (var conexaoEndpoint = conectada.Conexao("SynchServerHub", out synch))
            using (var conexao = new HubConnection(Url))
            {
                conexaoEndpoint.Start().Wait();
                Aguardar(() => SynchServerHub.CurrentConnections.Any(c => c.Endpoint == conectada.Numero), 10);
                var dashboard = conexao.CreateHubProxy("SynchDashBoardHub");
                conexao.Start().Wait();

                var status = dashboard.Invoke<SynchServerHub.EndPointStatus[]>("GetEndpointConectadas").Result;
                // Both endpoints must be listed: status 1 for the connected one and 0 for the
                // other.
                Assert.Equal(1, status.Single(s => s.EndPoint == conectada.Numero).Status);
                Assert.Equal(0, status.Single(s => s.EndPoint == desconectada.Numero).Status);

                // Only checks that JoinToGroup completes without an exception.
                dashboard.Invoke("JoinToGroup", "Dashboard").Wait();
            }
        }
    }
}
