/*
 * Exposes a SignalR method that binds a one-time registration token to an endpoint and a
 * synchronization identifier. It opens the connection configured as "RetaguardaSQLServer" and
 * checks that the endpoint exists. It then reads the token's status and owning endpoint, rejects
 * unusable tokens, and marks the token 'U' with the identifier and date inside a transaction.
 * Every outcome, including unexpected exceptions, comes back as a (success, message) tuple rather
 * than a thrown error.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Data.SqlClient;

namespace WindowsServiceServer.Hubs
{
    public class RegistrationHub : Hub
    {
        /// <summary>
        /// Item1 is true only when the final UPDATE affects exactly one row. Every earlier
        /// rejection returns false with its own message.
        /// </summary>
        public Tuple<Boolean, String> GravarIdentificacaoEndpoint(int EndPoint, Guid Token, Guid UniqueIdentSynch)
        {
            Tuple<Boolean, String> result = null;
            try
            {
                String Status;
                int TokenEndpoint;
                using (SqlConnection cn = SharedWindowsServicesUtilities.Utilitarios.GetSQLConnectionConfig(ServerService.ServiceConfig, "RetaguardaSQLServer"))
                {
                    try
                    {
                        // An open failure returns its own message at once instead of reaching the
                        // outer catch.
                        cn.Open();
                    }
                    catch (System.Exception Ex)
                    {
                        result = new Tuple<Boolean, string>(false, "Erro ao Acessar base de Dados do Servidor Retaguarda, tente novamente mais tarde." + Environment.NewLine + Ex.Message);
                        return result;
                    }

                    //verifica se cliente esta cadastrado como endpoint no servidor cosmos
                    SqlCommand cmd1 = new SqlCommand("SELECT TOP 1 1 FROM ENDPOINT A WHERE ENDPOINT = @ENDPOINT", cn);
                    cmd1.Parameters.AddWithValue("@ENDPOINT", EndPoint);
                    // The reader is closed before the next command runs, because by default a
                    // connection serves one open reader at a time. On an early return, the using
                    // block disposes the connection.
                    SqlDataReader dr1 = cmd1.ExecuteReader();
                    if (dr1.HasRows == false)
                    {
                        result = new Tuple<Boolean, string>(false, "Endpoint não Cadastrada no Servidor Retaguarda.");
                        return result;
                    }
                    dr1.Close();

                    // The inner join means a token whose endpoint has no ENDPOINT row is reported
                    // as not registered. TOP 1 reads a single row even if the token appears more
                    // than once.
                    SqlCommand cmd = new SqlCommand("SELECT TOP 1 A.STATUS, B.ENDPOINT FROM ENDPOINT_AUTENTICACAO_SYNC_TOKEN A JOIN ENDPOINT B ON A.ENDPOINT = B.ENDPOINT WHERE A.TOKEN = @Token", cn);
                    cmd.Parameters.AddWithValue("@Token", Token);

                    SqlDataReader dr = cmd.ExecuteReader();
                    if (!dr.HasRows)
                    {
                        result = new Tuple<Boolean, string>(false, "Token não Cadastrado.");
                        return result;
                    }
                    dr.Read();

                    Status = dr["STATUS"].ToString();
                    TokenEndpoint = Convert.ToInt32(dr["ENDPOINT"]);
                    dr.Close();


                    // Status checks run before the ownership check. Any status other than "U" or
                    // "I" passes on to the UPDATE, which changes only rows still at 'P'. For
                    // example, status 'X' affects 0 rows and returns false with the failure
                    // message.
                    if (Status == "U")
                    {
                        result = new Tuple<Boolean, string>(false, "Token já Utilizado.");
                        return result;
                    }
                    else if (Status == "I")
                    {
                        result = new Tuple<Boolean, string>(false, "Token Inutilizado.(Contate o Administrador).");
                        return result;
                    }
                    else if (TokenEndpoint != EndPoint)
                    {
                        result = new Tuple<Boolean, string>(false, "Token pertence a Outro EndPoint(Contate o Administrador).");
                        return result;
                    }

                    using (SqlTransaction Trans = cn.BeginTransaction())
                    {
                        // The STATUS = 'P' condition checks the status again at write time, so a
                        // token whose status changed after the SELECT is left untouched.
                        using (SqlCommand cmd2 = new SqlCommand("UPDATE TOP(1) A SET IDENTIFICADOR_ENDPOINT = @IdentificadorEndpoint, Status = 'U', DATA_UTILIZACAO = GetDate() FROM ENDPOINT_AUTENTICACAO_SYNC_TOKEN A WHERE A.TOKEN = @Token AND STATUS = 'P'"))
                        {
                            cmd2.Connection = cn;
                            cmd2.Transaction = Trans;
                            cmd2.Parameters.AddWithValue("@Token", Token);
                            cmd2.Parameters.AddWithValue("@IdentificadorEndpoint", UniqueIdentSynch);

                            if (cmd2.ExecuteNonQuery() != 1)
                            {
                                result = new Tuple<Boolean, string>(false, "Erro ao Aplicar Alteração na Tabela de Tokens(Mais de um Registro Afetado pela Alteração)");
                            }
                            else
                            {
                                result = new Tuple<Boolean, string>(true, "Token Utilizado com Sucesso.");
                            }

                        }
                        // Commits in both branches. When 0 rows matched, nothing was changed.
                        Trans.Commit();
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                result = new Tuple<Boolean, string>(false, "Erro não esperado ao Gravar a Utilização do Token." + Environment.NewLine + ex.Message);
                return result;
            }
        }
    }
}
