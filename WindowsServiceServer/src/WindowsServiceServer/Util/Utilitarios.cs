/*
 * Server-side helpers. One records the outcome of a replication operation for an endpoint through
 * a stored procedure inside its own transaction. The other picks an IPv4 address for the SignalR
 * web host to bind to.
 */
namespace WindowsServiceServer.Util
{
    using System;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using LogServiceLibrary;
    using Nini.Config;
    using SharedUtils;
    using SharedWindowsServicesUtilities;

    public class Utilitarios
    {
        /// <summary>
        /// Atualiza Endpoint_STATUS_REPLICACOES para o endpoint e opearção informados
        /// </summary>
        /// <param name="Endpoint"></param>
        /// <returns>Item1 - true se Ok - false se erro.</returns>
        public static Tuple<bool, string> UpdateEndpointStatusReplicacoes(decimal Endpoint, bool Sucesso, string Erro, long Registro, string Operacao)
        {
            // The context's connection comes from ServerService.ServiceConfig, so Start must have
            // loaded it first. The inner transaction is disposed before the context.
            using (var model = VELVATIXEntityModel.CreateContext())
            using (var ctx = model.Database.BeginTransaction())
            {
                try
                {
                    // On success ERRO is passed as null, and the wrapper sends it as a
                    // string-typed parameter with no value. Registro is widened from long to
                    // decimal to match the wrapper's signature.
                    model.USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO(Endpoint, Sucesso ? null : Erro, Convert.ToDecimal(Registro), Operacao);
                    model.SaveChanges();
                    ctx.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back and reports the failure as Item1 false with the error text in
                    // Item2, instead of throwing.
                    ctx.Rollback();
                    LogHelper.Log(LogHelper.LogTarget.Ambos, "Erro ao Atualizar Tabela Endpoint_STATUS_REPLICACOES.(Endpoint:" + Endpoint.ToString() + ")." + Environment.NewLine + ex.Message, LogHelper.LogType.Erro);
                    return new Tuple<bool, string>(false, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda." + Environment.NewLine + ex.Message);
                }
            }
            return new Tuple<bool, string>(true, "Dados Atualizados com Sucesso.");
        }

        /// <summary>
        /// Tenta recuperar o IP local, retorna True se consegue false se não.
        /// </summary>
        /// <param name="IPout">Endereço Ip Local se retornar True</param>
        /// <returns></returns>
        public static bool GetLocalIPAddress(out string IPout)
        {
            IPout = string.Empty;
            // Returns the first IPv4 address in the local host's DNS entry and skips IPv6 entries.
            // IPout stays empty when none is found, and UpWebApp then binds to '*'.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    IPout = ip.ToString();
                    return true;
                }
            }

            return false;
        }
    }
}
