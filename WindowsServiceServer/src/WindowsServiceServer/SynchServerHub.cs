/*
 * Runs a SignalR hub through which store client services register, upload XML and pull pending XML
 * from the back-office server. Connection events record each store connection, identified by its
 * Loja, ServerToken and LocalToken request headers, in a static ConnectionManager shared by every
 * hub instance, and report the change to the UI through WindowsServiceServerRetaguardaHostIPC.
 * Every data method except GravarIdentificacaoLoja first calls ValidarConexaoLoja. That check
 * requires the store to be in that manager and its header tokens to match the summary held in
 * LojasRetaguardaStatusReplicacaoService. A client checks CanDownloadXML, fetches one XML with
 * DownloadXml, then confirms it with DownloadXML_MarkAsRead, while uploads go through UploadXml
 * and apply results through UpdateLojasStatusReplicacoes.
 */
using Microsoft.AspNet.SignalR;
using SharedWindowsServicesUtilities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
#region Repo Local
using WindowsServiceServer.Model;
#endregion
#region Repo SharedLib
using ConnectionManager;
#endregion
#region Repo Logger
using LogServiceLibrary;
#endregion
namespace WindowsServiceServer
{
    /// <summary>
    /// SignalR Hub para Comunicação Service Cliente <- -> Service Servidor.
    /// </summary>
    public class SynchServerHub : Hub
    {
        /// <summary>
        /// Controle de Conexões Ativas Geral de Clientes.
        /// </summary>
        static readonly ConnectionManager.ConnectionManager LojasClientsConectados = new ConnectionManager.ConnectionManager();
        #region Gerenciamento de Conexão/Desconexão/Reconexão do Clients do SignalR
        /// <summary>
        /// Only connections carrying exactly one Loja header are tracked; any other connection goes
        /// straight to the base implementation. The store code and both tokens are read from the
        /// headers at this moment and stored with the SignalR connection id, which is what
        /// ValidarConexaoLoja later looks up.
        /// </summary>
        public override Task OnConnected()
        {
            if (ConexaoSynchLoja)
            {
                LojasClientsConectados.Add(Loja, LocalToken, ServerToken, Context.ConnectionId);
                WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged($"Loja {Loja.ToString()} Conectada.");
            }
            return base.OnConnected();
        }
        /// <summary>
        /// Removes this connection id under the store code read from the headers; the same
        /// single-Loja-header test as OnConnected decides whether anything is removed or announced.
        /// </summary>
        public override Task OnDisconnected(bool stopCalled)
        {
            if (ConexaoSynchLoja)
            {
                LojasClientsConectados.Remove(Loja, Context.ConnectionId);
            
                WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged($"Loja {Loja} Desconectada.");
            }
            return base.OnDisconnected(stopCalled);
        }
        /// <summary>
        /// Re-registers the connection exactly as OnConnected does, so a store that drops and comes
        /// back is again found by ValidarConexaoLoja.
        /// </summary>
        public override Task OnReconnected()
        {
            if (ConexaoSynchLoja)
            {
                LojasClientsConectados.Add(Loja, LocalToken, ServerToken, Context.ConnectionId);

                WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged($"Loja {Loja} Reconectada.");
            }
            return base.OnReconnected();
        }
        #endregion
        #region Hub Methods
        /// <summary>
        /// Grava Log de Acesso para Cliente se Registrar.
        /// </summary>
        /// <param name="Loja">Código da Loja.</param>
        /// <param name="Token">Token de Acesso.</param>
        /// <param name="UniqueIdentSynch">Identificador único da Aplicação Cliente.</param>
        /// <returns></returns>
        public Tuple<bool, string> GravarIdentificacaoLoja(int Loja, Guid Token, Guid UniqueIdentSynch)
        {
            //Valida Informações de Conexão para Gravar Token de Identificação de Loja.
            string status;
            int codigoLoja;
            Tuple<bool, string> retorno = null;
            try
            {
                // Opens its own SQL connection from the RetaguardaSQLServer configuration entry
                // and skips ValidarConexaoLoja, so this registration runs without the connection
                // and token checks the other hub methods require.
                using (SqlConnection conn = SharedWindowsServicesUtilities.Utilitarios.GetSQLConnectionConfig(ServerService.ServiceConfig, "RetaguardaSQLServer"))
                {
                    // A failed open returns false with a retry-later message plus the exception
                    // text instead of reaching the outer catch.
                    try { conn.Open(); }
                    catch (Exception ex) { retorno = new Tuple<bool, string>(false, "Erro ao Acessar base de Dados do Servidor Retaguarda, tente novamente mais tarde." + Environment.NewLine + ex.Message); return retorno; }
                    // First check: the store code must exist in LOJAS; any returned row is enough.
                    SqlCommand checkLojaCommand = new SqlCommand(@"SELECT TOP 1 1 FROM LOJAS A WHERE LOJA = @LOJA", conn);
                    checkLojaCommand.Parameters.AddWithValue("@LOJA", Loja);
                    SqlDataReader lojaDataReader = checkLojaCommand.ExecuteReader();
                    if (!lojaDataReader.HasRows) { retorno = new Tuple<bool, string>(false, "Loja não Cadastrada no Servidor Retaguarda."); return retorno; } else lojaDataReader.Close();
                    // Second check: looks up the token and, through the REGISTRO join, the store
                    // it belongs to; an unknown token ends here.
                    SqlCommand checkSyncLojaTokenCommand = new SqlCommand(@"SELECT TOP 1 A.STATUS, B.LOJA FROM LOJAS_AUTENTICACAO_SYNC_TOKEN A JOIN LOJAS B ON A.REGISTRO = B.REGISTRO WHERE A.TOKEN = @Token", conn);
                    checkSyncLojaTokenCommand.Parameters.AddWithValue("@Token", Token);
                    SqlDataReader tokenStatuDataReader = checkSyncLojaTokenCommand.ExecuteReader();
                    if (!tokenStatuDataReader.HasRows) { retorno = new Tuple<bool, string>(false, "Token não Cadastrado."); return retorno; }
                    tokenStatuDataReader.Read();
                    status = tokenStatuDataReader["STATUS"].ToString();
                    codigoLoja = Convert.ToInt32(tokenStatuDataReader["LOJA"]);
                    tokenStatuDataReader.Close();
                    if (status == "U") { retorno = new Tuple<bool, string>(false, "Token já Utilizado."); return retorno; }
                    if (status == "I") { retorno = new Tuple<bool, string>(false, "Token Inutilizado.(Contate o Administrador)."); return retorno; }
                    if (codigoLoja != Loja) { retorno = new Tuple<bool, string>(false, "Token pertence a Outra Loja(Contate o Administrador)."); return retorno; }
                    using (SqlTransaction transaction = conn.BeginTransaction())
                    {
                        // The update repeats the STATUS = 'P' condition, so only a pending token
                        // changes; a token in any other status that got this far affects no rows
                        // and yields false. On exactly one row it stores the client's
                        // UniqueIdentSynch, sets status U and stamps the server date.
                        using (SqlCommand updateCommand = new SqlCommand(@"UPDATE TOP(1) A SET IDENTIFICADOR_LOJA = @IdentificadorLoja, Status = 'U', DATA_UTILIZACAO = GetDate() FROM LOJAS_AUTENTICACAO_SYNC_TOKEN A WHERE A.TOKEN = @Token AND STATUS = 'P'"))
                        {
                            updateCommand.Connection = conn;
                            updateCommand.Transaction = transaction;
                            updateCommand.Parameters.AddWithValue("@Token", Token);
                            updateCommand.Parameters.AddWithValue("@IdentificadorLoja", UniqueIdentSynch);
                            if (updateCommand.ExecuteNonQuery() != 1) retorno = new Tuple<bool, string>(false, "Erro ao Aplicar Alteração na Tabela de Tokens(Mais de um Registro Afetado pela Alteração)");
                            else retorno = new Tuple<bool, string>(true, "Token Utilizado com Sucesso.");
                        }
                        transaction.Commit();
                        return retorno;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any SQL or conversion failure after the connection opened becomes a false result
                // carrying the exception message; nothing is thrown back to the SignalR client.
                retorno = new Tuple<bool, string>(false, "Erro não esperado ao Gravar a Utilização do Token." + Environment.NewLine + ex.Message);
                return retorno;
            }
        }
        /// <summary>
        /// Faz o upload da informações XML da Lojas no Servidor Retaguarda
        /// </summary>
        /// <param name="Registro"></param>
        /// <param name="Xml"></param>
        /// <returns></returns>
        public Tuple<bool, string> UploadXml(long Registro, string Xml)
        {
            string erro;
            // The store code used below always comes from the Loja header, not from the caller's
            // arguments.
            if (!ValidarConexaoLoja(out erro)) return new Tuple<bool,string>(false, erro);
            using (VELVATIXEntityModel ctx = VELVATIXEntityModel.CreateContext())
            {
                try
                {
                    // USP_INS_ERPM_UPLOAD receives Registro and the header store code as decimals
                    // together with the raw XML text.
                    ctx.USP_INS_ERPM_UPLOAD(Convert.ToDecimal(Registro),Convert.ToDecimal(Loja), Xml);
                    ctx.SaveChanges();
                }
                catch (Exception ex)
                {
                    // Failures are written to the database log target and returned as false with
                    // the exception message, leaving the client to decide whether to send again.
                    LogHelper.Log(LogHelper.LogTarget.Database, "Erro ao processar XML Recebido (Upload) da Loja "+ Loja.ToString() +ex.Message);
                    return new Tuple<bool, string>(false, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda."+ Environment.NewLine + ex.Message);
                }
            }
            return new Tuple<bool, string>(true, "Dados Recebidos com Sucesso.");
        }
        /// <summary>
        /// Validates the connection, then delegates to Utilitarios.UpdateLojasStatusReplicacoes
        /// using the header store code.
        /// </summary>
        public Tuple<bool, string> UpdateLojasStatusReplicacoes(bool Sucesso, string Erro, long Registro, string Operacao)
        {
            string erro;
            if (!ValidarConexaoLoja(out erro)) return new Tuple<bool, string>(false, erro);
            return Utilitarios.UpdateLojasStatusReplicacoes(Loja, Sucesso, Erro, Registro, Operacao);
        }
        /// <summary>
        /// Faz o download de XMLs Enviados Pela Retaguarda e Faz a Leitura na Loja.
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, bool, long, string> DownloadXml()
        {
            // The result is (ok, downloadReceived, registro, xml). ok is false only when
            // validation or the stored procedure fails, and downloadReceived tells whether an XML
            // was pending.
            bool downloadReceived = false;
            string erro;
            long registroDownload = 0;
            string Xml = "";
            if (!ValidarConexaoLoja(out erro)) { return new Tuple<bool, bool, long, string>(false, false, 0, erro); }
            SynchSumarioLojas sumarioLojaRetaguarda;
            // Output parameters filled by USP_SEL_ERPM_DOWNLOAD; REGISTRO stays DBNull when the
            // procedure returns nothing for this store.
            System.Data.Entity.Core.Objects.ObjectParameter xmlDoc = new System.Data.Entity.Core.Objects.ObjectParameter("XML", typeof(String));
            System.Data.Entity.Core.Objects.ObjectParameter Registro = new System.Data.Entity.Core.Objects.ObjectParameter("REGISTRO", typeof(decimal));
            using (VELVATIXEntityModel ctx = VELVATIXEntityModel.CreateContext())
            {
                try
                {
                    ctx.USP_SEL_ERPM_DOWNLOAD(Convert.ToDecimal(Loja),xmlDoc,Registro);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LogHelper.LogTarget.Database, "Erro ao obter XML Download para aLoja " + Loja.ToString() + ex.Message);
                    return new Tuple<bool, bool, long, string>(false, false, 0, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda." + Environment.NewLine + ex.Message);
                }
            }
            // A non-null REGISTRO means an XML came back. Example: REGISTRO 981 gives (true, true,
            // 981, xml), and the client passes 981 to DownloadXML_MarkAsRead to confirm it.
            if (Registro.Value != DBNull.Value)
            {
                downloadReceived = true;
                registroDownload = Convert.ToInt64(Registro.Value);
                Xml = xmlDoc.Value.ToString();
            }
            else
            {
                /*se Não tem o que Receber é por que já temos todos os XMLs da Retaguarda. Dessa forma, não há mais o por ora ser atualizado. 
                 * Remove da Variável Global que controla a quantidade de operações a serem executadas.*/
                LojasRetaguardaStatusReplicacaoService.Instance.LojasStatusReplicacoes.TryRemove(Loja, out sumarioLojaRetaguarda);
            }
            // When nothing is pending the result is (true, false, 0, ""). The store's summary has
            // also been removed, so CanDownloadXML and ValidarConexaoLoja fail for that store
            // while the summary is absent.
            return new Tuple<bool, bool, long, string>(true, downloadReceived, registroDownload, Xml);
        }
        /// <summary>
        /// marca o XML como Lido para não Precisar mandar novamente.
        /// </summary>
        /// <param name="Registro">Identifiicação do XML enviado pela Retaguarda para a loja.</param>
        /// <returns></returns>
        public Tuple<bool, string> DownloadXML_MarkAsRead(long Registro)
        {
            string erro;
            if (!ValidarConexaoLoja(out erro)) return new Tuple<bool, string>(false, erro);
            using (VELVATIXEntityModel ctx = VELVATIXEntityModel.CreateContext())
            {
                // USP_UPD_ERPM_DOWNLOAD runs inside an explicit transaction so a failure is rolled
                // back; only Registro is passed, so the record is identified by Registro alone and
                // not by the store code.
                using (System.Data.Entity.DbContextTransaction trans = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        ctx.USP_UPD_ERPM_DOWNLOAD(Convert.ToDecimal(Registro));
                        ctx.SaveChanges();
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        trans.Rollback();
                        // The message names both Registro and the header store code, and the same
                        // text is logged and returned.
                        erro = "Erro ao Marcar XML de Download como Enviado.(Registro:" + Registro.ToString()+ " Loja:" + Loja.ToString()+")." + Environment.NewLine + ex.Message;
                        LogHelper.Log(LogHelper.LogTarget.Database, erro);
                        return new Tuple<bool, string>(false, erro);
                    }
                }
            }
            return new Tuple<bool, string>(true,"Dados Atualizados com Sucesso.");
        }
        /// <summary>
        /// Answers from the in-memory summary in LojasRetaguardaStatusReplicacaoService rather than
        /// querying the database here.
        /// </summary>
        public Tuple<bool, string> CanDownloadXML()
        {
            string erro;
            int totalItensParaDownload = 0;
            if (!ValidarConexaoLoja(out erro)) return new Tuple<bool, string>(false, erro);
               
            SynchSumarioLojas syncSumairoLojaRetaguarda;
            LojasRetaguardaStatusReplicacaoService.Instance.LojasStatusReplicacoes.TryGetValue(Loja, out syncSumairoLojaRetaguarda);
            if (syncSumairoLojaRetaguarda == null)
                return new Tuple<bool, string>(false, "Erro ao Identificar Loja.");

            // A null pending count is read as zero. Example: QtdeDownloadPendente 3 returns true
            // with "(3)." appended; null or 0 returns false.
            totalItensParaDownload = syncSumairoLojaRetaguarda.QtdeDownloadPendente ?? 0;

            if (totalItensParaDownload == 0)
                return new Tuple<bool, string>(false, "Não há dados Pendentes para Download.");

            return new Tuple<bool, string>(true, "Dados Pendentes para Download."+"("+ totalItensParaDownload.ToString()+").");
        }
        #endregion
        #region Propriedades e Metodos Privados
        /// <summary>
        /// Requires all three headers to be present and to parse as an int and two Guids; the
        /// parsed values are discarded, only the outcome is returned.
        /// </summary>
        private bool HeadersValidos()
        {
            if (Context.Headers.Where(i => i.Key == "Loja").Count() == 0) return false;
            if (Context.Headers.Where(i => i.Key == "ServerToken").Count() == 0) return false;
            if (Context.Headers.Where(i => i.Key == "LocalToken").Count() == 0) return false;
            int Loja;
            Guid ServerToken, LocalToken;
            if (!int.TryParse(Context.Headers["Loja"], out Loja)) return false;
            if (!Guid.TryParse(Context.Headers["ServerToken"], out ServerToken)) return false;
            if (!Guid.TryParse(Context.Headers["LocalToken"], out LocalToken)) return false;
            return true;
        }
        /// <summary>
        /// Verifica se algum identificador da conexão é uma Conexão de Client sincronizando Dados com a retaguarda.
        /// </summary>
        public bool ConexaoSynchLoja => Context.Headers.Where(i => i.Key == "Loja").Count() == 1;
        /// <summary>
        /// Código da Loja da Conexão atual
        /// </summary>
        int Loja
        {
            // A missing or non-numeric Loja header yields 0, so every lookup keyed by the store
            // code then uses 0.
            get
            {
                int retorno;
                int.TryParse(Context.Headers["Loja"], out retorno);
                return retorno;
            }
        }
        /// <summary>
        /// Token de Acesso Gerado Pela Retaguarda
        /// </summary>
        Guid ServerToken
        {
            // A missing or malformed ServerToken header yields the default Guid instead of
            // failing.
            get
            {
                Guid retorno;
                Guid.TryParse(Context.Headers["ServerToken"], out retorno);
                return retorno;
            }
        }
        /// <summary>
        /// Token da Aplicação de Loja.
        /// </summary>
        Guid LocalToken
        {
            // Same fallback as ServerToken: a missing or malformed header gives the default Guid.
            get
            {
                Guid retorno;
                Guid.TryParse(Context.Headers["LocalToken"], out retorno);
                return retorno;
            }
        }
        /// <summary>
        /// Faz Validações Geral Antes de Fazer Qualquer operação nos Métodos do Hub.
        /// </summary> 
        /// <returns></returns>
        bool ValidarConexaoLoja(out string erro)
        {
            // Checks run in a fixed order and the first failure sets erro and returns false: an
            // active connection in the shared manager, then a replication summary, then stored
            // tokens that are non-null and parse as Guids, then equality with the header tokens.
            erro = "";
            // A null result from ActiveConnections is taken to mean this store code has no live
            // connection.
            if (LojasClientsConectados.ActiveConnections(Loja) == null)
            {
                erro = "Loja com código " + Loja.ToString() + " não Conectada no Servidor.";
                return false;
            }
            //1º Confere Estado da Loja.
            SynchSumarioLojas sumarioLojaRetaguarda;
            LojasRetaguardaStatusReplicacaoService.Instance.LojasStatusReplicacoes.TryGetValue(Loja, out sumarioLojaRetaguarda);
            if (sumarioLojaRetaguarda == null)
            {
                erro = "Loja com código " + Loja.ToString() + "não Cadastrada não Servidor Retaguarda.";
                return false;
            }
            //2º Lê os Tokens.
            if (sumarioLojaRetaguarda.LocalToken == null || sumarioLojaRetaguarda.ServerToken == null)
            {
                erro = "Loja com código " + Loja.ToString() + "não possui token vinculado.";
                return false;
            }

            Guid serverToken;
            if (!Guid.TryParse(sumarioLojaRetaguarda.ServerToken, out serverToken))
            {
                erro = "Erro ao Ler Server Token da Loja " + Loja.ToString() + ", valor inválido.";
                return false;
            }

            Guid localToken;
            if (!Guid.TryParse(sumarioLojaRetaguarda.LocalToken, out localToken))
            {
                erro = "Erro ao Ler Local Token da Loja " + Loja.ToString() + ", valor inválido.";
                return false;
            }
            //3º Confere Tokens
            if (localToken != LocalToken || serverToken != ServerToken)
            {
                erro = "Token Inválido para essa Loja (Loja:" + Loja.ToString() + ").";
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Resumo de Status de Sincronização de Dados das Lojas
    /// </summary>
    public class SynchSumarioLojas
    {
        public decimal Loja { get; set; }
        /// <summary>
        /// Tokens are held as strings and only parsed to Guid inside ValidarConexaoLoja, which
        /// rejects null or malformed values.
        /// </summary>
        public string ServerToken { get; set; }
        public string LocalToken { get; set; }
        public int? QtdeUploadPendente { get; set; }
        /// <summary>
        /// CanDownloadXML reads a null here as zero pending downloads.
        /// </summary>
        public int? QtdeDownloadPendente { get; set; }
        public DateTime DataConsulta { get; set; }
        public string Ativa { get; set; }
    }
}
