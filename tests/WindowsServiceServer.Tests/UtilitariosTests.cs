/*
 * Checks that XmlToSQL turns a Transacao XML into a tuple of (success, error message, SQL
 * commands, table name), and checks that ConnectionManager groups connections by endpoint. The XML
 * cases cover missing and null keys, DELETE, the UPDATE-then-INSERT upsert, quote escaping and
 * bracket escaping. The ConnectionManager case includes a race between removing a group's last
 * connection and adding a new one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml;
using Xunit;
using Utilitarios = SharedWindowsServicesUtilities.Utilitarios;

namespace WindowsServiceServer.Tests
{
    public class UtilitariosTests
    {
        /// <summary>
        /// The table name contains ']' so that identifier escaping is exercised. The default key is
        /// lowercase codigo while rows carry CODIGO, so the passing cases show that key matching
        /// ignores case. xmlns:xsi is declared so that rows can use xsi:nil.
        /// </summary>
        static Tuple<bool, string, List<string>, string> Converter(string tipo, string linhas, string chaves = "<Chaves><KeyName>codigo</KeyName></Chaves>")
        {
            string xml = "<Transacao Tabela=\"PRO]DUTO\" TipoComando=\"" + tipo + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + chaves + linhas + "</Transacao>";
            return Utilitarios.XmlToSQL(new SqlXml(new XmlTextReader(xml, XmlNodeType.Document, null)));
        }

        [Fact]
        public void XmlToSQL_RecusaChavesAusentesNulasOuIncompletas()
        {
            Assert.Equal("Não ha definição de chaves primarias no XML passado como parâmetro.", Converter("I", "<Linha><CODIGO>1</CODIGO></Linha>", "").Item2);
            // Row numbers in messages start at 1, so the null key in the second row is reported as
            // "2ª".
            Assert.Equal("Campo chave não pode ter valor nulo (O problema ocorreu na 2ª linha da Transação, no campo [CODIGO]).",
                Converter("I", "<Linha><CODIGO>1</CODIGO><NOME>a</NOME></Linha><Linha><CODIGO xsi:nil=\"true\"/></Linha>").Item2);
            // A row with none of the key fields fails with a count of 1 declared against 0
            // present.
            var incompleta = Converter("I", "<Linha><NOME>x</NOME></Linha>");
            Assert.False(incompleta.Item1);
            Assert.Equal("A Definição de Chaves Primarias do XML contem 1 campos, porém a 1ª linha da Transação recebida possui apenas 0 desses campos em seu conteudo, operação cancelada.", incompleta.Item2);
        }

        [Fact]
        public void XmlToSQL_DeleteUmComandoPorLinha()
        {
            var r = Converter("D", "<Linha><CODIGO>1</CODIGO></Linha><Linha><CODIGO>2</CODIGO></Linha>");
            Assert.True(r.Item1);
            Assert.Equal("PRO]DUTO", r.Item4);
            // Each row gives one DELETE with its own @ROWCOUNT capture. The ']' is doubled inside
            // brackets ([PRO]]DUTO]), Item4 keeps the raw name, and values become N'...' literals.
            Assert.Equal(new[] { "DELETE [PRO]]DUTO]  WHERE 1 = 1  AND [CODIGO] = N'1'\r\nSET @ROWCOUNT = @@ROWCOUNT", "DELETE [PRO]]DUTO]  WHERE 1 = 1  AND [CODIGO] = N'2'\r\nSET @ROWCOUNT = @@ROWCOUNT" }, r.Item3);
        }

        [Fact]
        public void XmlToSQL_UpsertComAspasENulos()
        {
            // O'1 becomes N'O''1', xsi:nil becomes NULL, and the key column is left out of SET but
            // included in the INSERT. The INSERT runs only when the UPDATE touched 0 rows.
            var r = Converter("I", "<Linha><CODIGO>O'1</CODIGO><NOME>D'Ávila</NOME><OBS xsi:nil=\"true\"/></Linha>");
            Assert.True(r.Item1);
            Assert.Equal(
                "--DECLARE @ROWCOUNT INT -- DESCOMENTE ESSA LINHA PARA DEBUGAR\r\nUPDATE\r\n\t[PRO]]DUTO]\r\nSET\r\n\t[NOME] = N'D''Ávila',\r\n\t[OBS] = NULL\r\nWHERE 1 = 1  AND [CODIGO] = N'O''1'\r\n" +
                "SET @ROWCOUNT = @@ROWCOUNT\r\nIF @ROWCOUNT = 0\r\nBEGIN\r\nINSERT INTO [PRO]]DUTO]\r\n(\r\n\t[CODIGO],\r\n\t[NOME],\r\n\t[OBS]\r\n)\r\nVALUES\r\n(\r\n\tN'O''1' /*[CODIGO]*/,\r\n\tN'D''Ávila' /*[NOME]*/,\r\n\tNULL /*[OBS]*/\r\n)\r\nSET @ROWCOUNT = @@ROWCOUNT\r\nEND",
                Assert.Single(r.Item3));

            // Linha só de chaves: não há SET, apenas a contagem da linha existente.
            var soChaves = Converter("I", "<Linha><CODIGO>1</CODIGO></Linha>");
            Assert.True(soChaves.Item1);
            // With no non-key columns there is nothing to SET, so the existence check is a SELECT
            // 1.
            Assert.StartsWith("--DECLARE @ROWCOUNT INT -- DESCOMENTE ESSA LINHA PARA DEBUGAR\r\nSELECT 1 FROM [PRO]]DUTO]\r\nWHERE 1 = 1  AND [CODIGO] = N'1'\r\nSET @ROWCOUNT = @@ROWCOUNT\r\nIF @ROWCOUNT = 0", Assert.Single(soChaves.Item3));
        }

        [Fact]
        public void ConnectionManager_AgrupaPorEndpointERemoveAoFimDasConexoes()
        {
            var manager = new ConnectionManager();
            Guid primeiro = Guid.NewGuid();
            manager.Add(1, primeiro, primeiro, "a");
            // A second Add of connection "a" doesn't replace the first, so its token stays
            // primeiro and the count stays 2.
            manager.Add(1, Guid.NewGuid(), Guid.NewGuid(), "a");
            manager.Add(1, Guid.NewGuid(), Guid.NewGuid(), "b");
            Assert.Equal(primeiro, manager.ActiveConnections(1).Connections["a"].LocalToken);
            Assert.Equal(2, manager.ActiveConnections(1).Connections.Count);

            manager.Remove(1, "a");
            Assert.Equal(new[] { "b" }, manager.ActiveConnections(1).Connections.Keys);
            manager.Remove(1, "b");
            // Removing the last connection drops the whole group, so the lookup returns null and
            // no connections remain.
            Assert.Null(manager.ActiveConnections(1));
            Assert.Empty(manager.GetAllConnections());

            // A última conexão sai enquanto outra da mesma endpoint entra (o Add espera pelo lock que o Remove usa).
            manager.Add(2, primeiro, primeiro, "a");
            var grupo = manager.ActiveConnections(2);
            System.Threading.Thread entrada;
            // Holding the group's lock keeps the new thread's Add waiting for 300 ms. Remove can
            // still take the same lock because Monitor is reentrant on this thread.
            lock (grupo.Connections)
            {
                entrada = new System.Threading.Thread(() => manager.Add(2, primeiro, primeiro, "b"));
                entrada.Start();
                System.Threading.Thread.Sleep(300);
                manager.Remove(2, "a");
            }
            entrada.Join();
            // "b" must end up in a live group rather than in the one Remove discarded. The ?.
            // makes a missing group fail the comparison instead of throwing.
            Assert.Equal(new[] { "b" }, manager.ActiveConnections(2)?.Connections.Keys);
        }
    }
}
