/*
 * Integration tests for the replication paths of the running service. Uploaded transaction XML
 * must be applied to SQL tables and marked imported. Invalid XML must leave an error and stay
 * pending. Pending downloads are pushed to a connected endpoint and end as sent or timed out. The
 * server must keep asking a client for uploads until it answers with registro 0. Each test
 * registers a fresh endpoint, calls Atualizar so the service reloads its registrations and pending
 * rows, drives SynchServerHub over SignalR, and then polls the database with Aguardar until the
 * service has done its work.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using Xunit;
using static WindowsServiceServer.Tests.ServicoFixture;

namespace WindowsServiceServer.Tests
{
    /// <summary>
    /// Shares one ServicoFixture, and so one running service, with the other classes in the Servico
    /// collection; the fixture is built before the first of them runs.
    /// </summary>
    [Collection("Servico")]
    public class CapturaTests
    {
        /// <summary>
        /// Opens a SynchServerHub connection with the endpoint's headers and sends each XML through
        /// UploadXml with registro 1, 2, 3 and so on, in argument order. The test fails at the
        /// first call whose Item1 is false. The connection is disposed once all calls have
        /// returned, so processing of the stored rows is left to the service.
        /// </summary>
        static void Upload(Endpoint e, params string[] xmls)
        {
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                conexao.Start().Wait();
                long registro = 0;
                foreach (var xml in xmls)
                    Assert.True(proxy.Invoke<Tuple<bool, string>>("UploadXml", ++registro, xml).Result.Item1);
            }
        }

        [Fact]
        public void ProcessarXmlUpload_AplicaTransacoesEMarcaImportado()
        {
            // The table is dropped and recreated so the expected rows depend only on this test:
            // rows 1 'antigo' and 2 'apagar' exist before the upload.
            Executar("DROP TABLE IF EXISTS TESTE_REPLICACAO");
            Executar("CREATE TABLE TESTE_REPLICACAO (CODIGO INT PRIMARY KEY, NOME VARCHAR(50))");
            Executar("INSERT INTO TESTE_REPLICACAO (CODIGO, NOME) VALUES (1, 'antigo'), (2, 'apagar')");
            var e = NovaEndpoint();
            // This Atualizar lets the service know the new endpoint and its token before
            // connecting; the second one, after the uploads, lets it pick up the pending rows.
            Atualizar();
            // Traced against the expected result: the first transaction has keys but no Linha and
            // changes nothing; the second inserts 4 'chave' under a two-column key; the third, an
            // insert on existing key 1, must leave 1 as D'Ávila with its apostrophe intact, and
            // adds 3 'novo'; the fourth deletes 2.
            Upload(e,
                "<Transacao Tabela=\"TESTE_REPLICACAO\" TipoComando=\"I\"><Chaves><KeyName>CODIGO</KeyName></Chaves></Transacao>",
                "<Transacao Tabela=\"TESTE_REPLICACAO\" TipoComando=\"I\"><Chaves><KeyName>CODIGO</KeyName><KeyName>NOME</KeyName></Chaves><Linha><CODIGO>4</CODIGO><NOME>chave</NOME></Linha></Transacao>",
                "<Transacao Tabela=\"TESTE_REPLICACAO\" TipoComando=\"I\"><Chaves><KeyName>CODIGO</KeyName></Chaves>" +
                "<Linha><CODIGO>1</CODIGO><NOME>D'Ávila</NOME></Linha><Linha><CODIGO>3</CODIGO><NOME>novo</NOME></Linha></Transacao>",
                "<Transacao Tabela=\"TESTE_REPLICACAO\" TipoComando=\"D\"><Chaves><KeyName>CODIGO</KeyName></Chaves><Linha><CODIGO>2</CODIGO></Linha></Transacao>");

            Atualizar();
            // Waits up to 30 seconds until no upload row of this endpoint is still IMPORTADO 'N',
            // and only then reads the table.
            Aguardar(() => Consultar("SELECT 1 FROM ERPM_UPLOAD WHERE ENDPOINT = @p0 AND IMPORTADO = 'N'", e.Numero).Count == 0, 30);
            var linhas = Consultar("SELECT CODIGO, NOME FROM TESTE_REPLICACAO ORDER BY CODIGO");
            Assert.Equal(new[] { "1:D'Ávila", "3:novo", "4:chave" }, linhas.Select(l => l[0] + ":" + l[1]));
        }

        [Fact]
        public void ProcessarXmlUpload_XmlInvalidoRegistraErroEMantemPendente()
        {
            var e = NovaEndpoint();
            Atualizar();
            // No Chaves element, so processing must fail with the missing-primary-key message.
            Upload(e, "<Transacao Tabela=\"TESTE_REPLICACAO\" TipoComando=\"I\"><Linha><CODIGO>9</CODIGO></Linha></Transacao>");

            Atualizar();
            Aguardar(() => Consultar("SELECT 1 FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0 AND ERRO_PROCESSAMENTO_UPLOAD IS NOT NULL", e.Numero).Count == 1, 30);
            var status = Consultar("SELECT ERRO_PROCESSAMENTO_UPLOAD, REGISTRO_ERRO_PROCESSAMENTO_UPLOAD FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0", e.Numero).Single();
            // 1m is the registro Upload gave this single XML, read back as a decimal.
            Assert.Equal(new object[] { "Não ha definição de chaves primarias no XML passado como parâmetro.", 1m }, status);
            // The failed upload is not marked imported.
            Assert.Equal("N", Consultar("SELECT IMPORTADO FROM ERPM_UPLOAD WHERE ENDPOINT = @p0", e.Numero).Single()[0]);
        }

        [Fact]
        public void EnvioXmlDownload_EnviaParaEndpointConectadaEMarcaEnviado()
        {
            var e = NovaEndpoint();
            // The pending download is inserted before Atualizar so the refresh sees it for this
            // endpoint.
            Executar("INSERT INTO ERPM_DOWNLOAD (DATA_HORA, CONTEUDO, ENVIADO, GUID, ENDPOINT) VALUES (GETDATE(), '<download/>', 'N', NEWID(), @p0)", e.Numero);
            Atualizar();
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                string recebido = null;
                // Registered before Start so the subscription exists when the server pushes the
                // XML; the reply echoes the identificador received with the push, paired with
                // (true, "Recebido.").
                proxy.On<int, string, int, Guid>("ReceiveOneXmlFromServer", (endpoint, xml, timeout, identificador) =>
                {
                    recebido = xml;
                    proxy.Invoke<bool>("SendClientResponse", identificador, Tuple.Create(true, "Recebido."));
                });
                conexao.Start().Wait();
                // Atualizar after the connection is up lets the service find the endpoint
                // connected and send it the pending row.
                Atualizar();

                // The success date marks the end of the send; only then are the received XML and
                // ENVIADO 'S' checked.
                Aguardar(() => Consultar("SELECT 1 FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0 AND DATA_ULTIMA_CONEXAO_SUCESSO_DOWNLOAD IS NOT NULL", e.Numero).Count == 1, 30);
                Assert.Equal("<download/>", recebido);
                Assert.Equal("S", Consultar("SELECT ENVIADO FROM ERPM_DOWNLOAD WHERE ENDPOINT = @p0", e.Numero).Single()[0]);
            }
        }

        [Fact]
        public void EnvioXmlDownload_SemRespostaMantemPendenteERegistraTimeOut()
        {
            var e = NovaEndpoint();
            Executar("INSERT INTO ERPM_DOWNLOAD (DATA_HORA, CONTEUDO, ENVIADO, GUID, ENDPOINT) VALUES (GETDATE(), '<download/>', 'N', NEWID(), @p0)", e.Numero);
            Atualizar();
            // No ReceiveOneXmlFromServer handler is registered, so the push goes unanswered: the
            // server must record an error containing TimeOut, and the row stays ENVIADO 'N'.
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                conexao.Start().Wait();
                Atualizar();

                Aguardar(() => Consultar("SELECT 1 FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0 AND ERRO_DOWNLOAD IS NOT NULL", e.Numero).Count == 1, 30);
                Assert.Contains("TimeOut", (string)Consultar("SELECT ERRO_DOWNLOAD FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0", e.Numero).Single()[0]);
                Assert.Equal("N", Consultar("SELECT ENVIADO FROM ERPM_DOWNLOAD WHERE ENDPOINT = @p0", e.Numero).Single()[0]);
            }
        }

        [Fact]
        public void RecebimentoUploadXml_PedeXmlsAteNaoHaverMais()
        {
            var e = NovaEndpoint();
            Atualizar();
            IHubProxy proxy;
            using (var conexao = e.Conexao("SynchServerHub", out proxy))
            {
                int pedidos = 0;
                proxy.On<int, Guid>("SendOneXmlToServer", async (timeout, identificador) =>
                {
                    // Interlocked numbers the requests: the first two upload registro 1 and 2 and
                    // report it in the reply; the third and later upload nothing and reply with
                    // registro 0.
                    long registro = Interlocked.Increment(ref pedidos) <= 2 ? pedidos : 0;
                    if (registro != 0)
                        await proxy.Invoke<Tuple<bool, string>>("UploadXml", registro, "<pedido" + registro + "/>");
                    await proxy.Invoke<bool>("SendClientResponse", identificador, Tuple.Create(true, "Enviado.", registro));
                });
                conexao.Start().Wait();

                // 40 seconds, more than the other waits, since at least three request rounds must
                // finish before the success date is set.
                Aguardar(() => Consultar("SELECT 1 FROM ENDPOINT_STATUS_REPLICACOES WHERE ENDPOINT = @p0 AND DATA_ULTIMA_CONEXAO_SUCESSO_UPLOAD IS NOT NULL", e.Numero).Count == 1, 40);
                // At least three: two uploads plus the request that was answered with 0.
                Assert.True(pedidos >= 3);
                // Ordered by REGISTRO, the stored contents must be exactly the two uploads.
                Assert.Equal(new object[] { "<pedido1/>", "<pedido2/>" }, Consultar("SELECT CONTEUDO FROM ERPM_UPLOAD WHERE ENDPOINT = @p0 ORDER BY REGISTRO", e.Numero).Select(l => l[0]));
            }
        }
    }
}
