using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace WindowsServiceServer
{
    public sealed partial class EndpointRetaguardaStatusReplicacaoService
    {
        /// <summary>
        /// Uma linha por Endpoint cadastrada: tokens do token utilizado, quantidades de XML's pendentes de
        /// Upload e Download e a hora da consulta na base de dados.
        /// </summary>
        private List<EndpointSumarioDB> GetSumarioEndpointDB()
        {
            return velvatix.Database.SqlQuery<EndpointSumarioDB>(
                "SELECT A.ENDPOINT AS Endpoint, T.TOKEN AS ServerToken, T.IDENTIFICADOR_ENDPOINT AS LocalToken, " +
                "(SELECT COUNT(*) FROM ERPM_UPLOAD U WHERE U.ENDPOINT = A.ENDPOINT AND U.IMPORTADO = @Pendente) AS QtdeUploadPendente, " +
                "(SELECT COUNT(*) FROM ERPM_DOWNLOAD D WHERE D.ENDPOINT = A.ENDPOINT AND D.ENVIADO = @Pendente) AS QtdeDownloadPendente, " +
                "GETDATE() AS DataConsulta, A.ATIVO AS Ativa " +
                "FROM ENDPOINT A LEFT JOIN ENDPOINT_AUTENTICACAO_SYNC_TOKEN T ON T.ENDPOINT = A.ENDPOINT AND T.STATUS = @TokenUtilizado",
                new SqlParameter("@Pendente", "N"), new SqlParameter("@TokenUtilizado", "U")).ToList();
        }
    }
}
