/*
 * SignalR hub through which registered endpoints exchange XML with the server database. On connect
 * and reconnect it reads the endpoint code and two tokens from the request headers and checks them
 * against the endpoints held by EndpointRetaguardaStatusReplicacaoService. A passing connection is
 * recorded in a static ConnectionManager and announced to the UI over IPC; a failing one is told
 * to disconnect. Every client-callable method validates again through ValidarConexaoEndpoint,
 * which also requires a recorded connection for the endpoint, so calls only succeed after a
 * successful OnConnected or OnReconnected. Results come back as tuples whose first item is the
 * success flag; DownloadXml yields the record number that DownloadXML_MarkAsRead takes.
 */
using WindowsServiceServer.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics;
using WindowsServiceServer.CosmosPortalReference;
using LogServiceLibrary;
using WindowsUI_WindowsService_SharedServer.IPC;

namespace WindowsServiceServer.Hubs
{
    public class SynchServerHub: SmartHub
    {
        /// <summary>
        /// Static, so it is shared by every hub instance and outlives each call; all connect,
        /// disconnect and validation paths read or change this one registry, keyed by endpoint code
        /// and connection id.
        /// </summary>
        private static readonly ConnectionManager EndpointsClientsConectados = new ConnectionManager();

        public class EndPointStatus
        {
            public Int32 EndPoint { get; set; }
            public Int32 Status { get; set; }
        }

        public static List<ConnectionManager.ClientConnectionResume> CurrentConnections
        {
            get
            {
                return EndpointsClientsConectados.GetAllConnections();
            }
        }

        /// <summary>
        /// Both branches return base.OnConnected(). A rejected connection is only left out of the
        /// registry and asked to disconnect, so its later calls fail the active-connection check in
        /// ValidarConexaoEndpoint.
        /// </summary>
        public override Task OnConnected()
        {
            string erro;
            if (ValidarConexaoInicialEndpoint(out erro))
            {
                EndpointsClientsConectados.Add(EndPoint, LocalToken, ServerToken, Context.ConnectionId);
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, $"Client com Id {Context.ConnectionId} conectado com Sucesso!(Endpoint:{EndPoint}).", LogServiceLibrary.LogHelper.LogType.Info);
                WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged("Endpoint " + EndPoint.ToString() + " Conectada.");
            }
            else
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, $"Client com Id {Context.ConnectionId} com conexão abortada.(Endpoint:{EndPoint}).{System.Environment.NewLine}Motivo:{erro}", LogServiceLibrary.LogHelper.LogType.Warning);
                // Invokes the client-side ForceClientDisconnect handler on this connection only,
                // passing the rejection reason so the client can show or log it.
                Clients.Client(Context.ConnectionId).ForceClientDisconnect(erro);
            }

            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            // Removes by both endpoint code and connection id, so one endpoint with several
            // connections loses only the one that dropped.
            EndpointsClientsConectados.Remove(EndPoint, Context.ConnectionId);
            LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, $"Client com Id {Context.ConnectionId} desconectado com Sucesso!(Endpoint:{EndPoint}).", LogServiceLibrary.LogHelper.LogType.Info);
            WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged("Endpoint " + EndPoint + " Desconectada.");
            return base.OnDisconnected(stopCalled);
        }

        /// <summary>
        /// Runs the same checks as OnConnected and adds the connection to the registry again under
        /// the same endpoint and tokens.
        /// </summary>
        public override Task OnReconnected()
        {
            string erro;
            if (ValidarConexaoInicialEndpoint(out erro))
            {
                EndpointsClientsConectados.Add(EndPoint, LocalToken, ServerToken, Context.ConnectionId);
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, $"Client com Id {Context.ConnectionId} reconectado com Sucesso!(Endpoint:{EndPoint}).", LogServiceLibrary.LogHelper.LogType.Info);
                WindowsServiceServerRetaguardaHostIPC.Instance.BroadcastToUI_ClientStateChanged("Endpoint " + EndPoint.ToString() + " Reconectada.");
            }
            else
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, $"Client com Id {Context.ConnectionId} com conexão abortada.(Endpoint:{EndPoint}).{System.Environment.NewLine}Motivo:{erro}", LogServiceLibrary.LogHelper.LogType.Warning);
                Clients.Client(Context.ConnectionId).ForceClientDisconnect(erro);
            }
            return base.OnReconnected();
        }

        /// <summary>
        /// Returns false when any of the Endpoint, ServerToken or LocalToken headers is missing, or
        /// when Endpoint is not an integer or either token is not a Guid.
        /// </summary>
        private Boolean HeadersValidos()
        {
            if (Context.Headers.Where(i => i.Key == "Endpoint").Count() == 0 || Context.Headers.Where(i => i.Key == "ServerToken").Count() == 0 || Context.Headers.Where(i => i.Key == "LocalToken").Count() == 0)
            {
                return false;
            }
            Int32 EndPointValue;
            Guid ServerTokenValue;
            Guid LocalTokenValue;
            if (!int.TryParse(Context.Headers["Endpoint"], out EndPointValue) || !Guid.TryParse(Context.Headers["ServerToken"], out ServerTokenValue) || !Guid.TryParse(Context.Headers["LocalToken"], out LocalTokenValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when exactly one header entry has the key "Endpoint".
        /// </summary>
        public Boolean ConexaoSynchEndpoint
        {
            get
            {
                return Context.Headers.Where(i => i.Key == "Endpoint").Count() == 1;
            }
        }



        /// <summary>
        /// Runs three checks in order, each stopping at the first failure with its message in erro.
        /// The endpoint code must be registered, both stored tokens must be set, and both must
        /// equal the header tokens. It does not consult the connection registry, because it runs
        /// before the connection is added.
        /// </summary>
        private Boolean ValidarConexaoInicialEndpoint(out string erro)
        {
            erro = "";

            if (!EndpointRetaguardaStatusReplicacaoService.Instance.EndpointCadastradasRetaguarda.ContainsKey(EndPoint))
            {
                erro = "Endpoint com código " + EndPoint.ToString() + " não Cadastrada não Servidor Retaguarda.";
                return false;
            }
            EndpointRetaguardaStatusReplicacaoService.EndpointCadastro Endpoint = EndpointRetaguardaStatusReplicacaoService.Instance.EndpointCadastradasRetaguarda[EndPoint];
            if (!Endpoint.LocalToken.HasValue || !Endpoint.ServerToken.HasValue)
            {
                erro = "Endpoint com código " + EndPoint.ToString() + " não possui token vinculado.";
                return false;
            }

            // Comparing a Nullable<Guid> with a Guid is lifted, and HasValue was checked above. A
            // mismatch in either token rejects the connection.
            if (Endpoint.LocalToken != LocalToken || Endpoint.ServerToken != ServerToken)
            {
                erro = "Token Inválido para essa Endpoint (Endpoint:" + EndPoint.ToString() + ").";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks as ValidarConexaoInicialEndpoint, preceded by a check that the registry
        /// holds connections for this endpoint, so the endpoint must be both registered and
        /// connected.
        /// </summary>
        private Boolean ValidarConexaoEndpoint(out string erro)
        {
            erro = "";

            if (EndpointsClientsConectados.ActiveConnections(EndPoint) == null)
            {
                erro = "Endpoint com código " + EndPoint.ToString() + " não Conectada no Servidor.";
                return false;
            }

            if (!EndpointRetaguardaStatusReplicacaoService.Instance.EndpointCadastradasRetaguarda.ContainsKey(EndPoint))
            {
                erro = "Endpoint com código " + EndPoint.ToString() + " não Cadastrada não Servidor Retaguarda.";
                return false;
            }
            EndpointRetaguardaStatusReplicacaoService.EndpointCadastro Endpoint = EndpointRetaguardaStatusReplicacaoService.Instance.EndpointCadastradasRetaguarda[EndPoint];
            if (!Endpoint.LocalToken.HasValue || !Endpoint.ServerToken.HasValue)
            {
                erro = "Endpoint com código " + EndPoint.ToString() + " não possui token vinculado.";
                return false;
            }

            if (Endpoint.LocalToken != LocalToken || Endpoint.ServerToken != ServerToken)
            {
                erro = "Token Inválido para essa Endpoint (Endpoint:" + EndPoint.ToString() + ").";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores one XML payload through USP_INS_ERPM_UPLOAD with the record number and endpoint
        /// code converted to decimal. Any exception is logged and returned as (false, message) and
        /// is not rethrown.
        /// </summary>
        public Tuple<Boolean, String> UploadXml(Int64 Registro, string Xml)
        {
            string erro;
            if (!ValidarConexaoEndpoint(out erro))
            {
                return new Tuple<Boolean, string>(false, erro);
            }

            using (VELVATIXEntityModel context = VELVATIXEntityModel.CreateContext())
            {
                try
                {
                    context.USP_INS_ERPM_UPLOAD(Convert.ToDecimal(Registro), Convert.ToDecimal(EndPoint), Xml);
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, "Erro ao processar XML Recebido (Upload) da Endpoint " + EndPoint.ToString() + ex.Message);
                    return new Tuple<Boolean, string>(false, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda." + System.Environment.NewLine + ex.Message);
                }
            }
            return new Tuple<Boolean, string>(true, "Dados Recebidos com Sucesso.");
        }

        /// <summary>
        /// After validation, passes the endpoint code as decimal and returns the Utilitarios result
        /// unchanged.
        /// </summary>
        public Tuple<Boolean, string> UpdateEndpointStatusReplicacoes(Boolean Sucesso, string Erro, Int64 Registro, string Operacao)
        {
            string erroValidacao;
            if (!ValidarConexaoEndpoint(out erroValidacao))
            {
                return new Tuple<Boolean, string>(false, erroValidacao);
            }

            return WindowsServiceServer.Util.Utilitarios.UpdateEndpointStatusReplicacoes(Convert.ToDecimal(EndPoint), Sucesso, Erro, Registro, Operacao);
        }

        /// <summary>
        /// Parsed from the request header on each access. If the header is absent or not an
        /// integer, TryParse leaves 0. For example "12" gives 12 and "abc" gives 0.
        /// </summary>
        private Int32 EndPoint
        {
            get
            {
                Int32 EndPoint;
                Int32.TryParse(Context.Headers["EndPoint"], out EndPoint);
                return EndPoint;
            }
        }

        /// <summary>
        /// Parsed from the header on each access. An absent or malformed value leaves the default
        /// Guid, which then fails the comparison with a set stored token.
        /// </summary>
        private Guid ServerToken
        {
            get
            {
                Guid guid;
                Guid.TryParse(Context.Headers["ServerToken"], out guid);
                return guid;
            }
        }

        private Guid LocalToken
        {
            get
            {
                Guid guid;
                Guid.TryParse(Context.Headers["LocalToken"], out guid);
                return guid;
            }
        }

        /// <summary>
        /// Returns (call ok, record found, record number, XML). A failed validation or a procedure
        /// exception gives (false, false, 0, message).
        /// </summary>
        public Tuple<Boolean, Boolean, Int64, String> DownloadXml()
        {
            Boolean ArquivoEncontrado = false;
            string erro;
            Int64 RegistroEncontrado = 0;
            string XmlEncontrado = "";
            if (!ValidarConexaoEndpoint(out erro))
            {
                return new Tuple<Boolean, Boolean, Int64, string>(false, false, 0, erro);

            }
            // Output parameters the stored procedure fills; their values are read after the
            // context is disposed.
            ObjectParameter XML = new ObjectParameter("XML", typeof(System.String));
            ObjectParameter REGISTRO = new ObjectParameter("REGISTRO", typeof(decimal));
            using (VELVATIXEntityModel context = VELVATIXEntityModel.CreateContext())
            {
                try
                {
                    context.USP_SEL_ERPM_DOWNLOAD(Convert.ToDecimal(EndPoint), XML, REGISTRO);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, "Erro ao obter XML Download para a Endpoint " + EndPoint.ToString() + ex.Message);
                    return new Tuple<Boolean, Boolean, Int64, string>(false, false, 0, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda." + System.Environment.NewLine + ex.Message);
                }
            }
            // A DBNull record number means nothing was pending, giving (true, false, 0, ""). If
            // the procedure returns record 57, the result is (true, true, 57, the XML text).
            if (REGISTRO.Value != DBNull.Value)
            {
                ArquivoEncontrado = true;
                RegistroEncontrado = Convert.ToInt64(REGISTRO.Value);
                XmlEncontrado = XML.Value.ToString();
            }
            return new Tuple<Boolean, Boolean, Int64, string>(true, ArquivoEncontrado, RegistroEncontrado, XmlEncontrado);
        }

        public Tuple<Boolean, String> DownloadXML_MarkAsRead(Int64 Registro)
        {
            string erro;
            if (!ValidarConexaoEndpoint(out erro))
            {
                return new Tuple<Boolean, string>(false, erro);
            }

            using (VELVATIXEntityModel context = VELVATIXEntityModel.CreateContext())
            {
                // The explicit transaction lets a failed update be rolled back before the error is
                // logged and returned.
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        context.USP_UPD_ERPM_DOWNLOAD(Convert.ToDecimal(Registro));
                        context.SaveChanges();
                        transaction.Commit();
                    }

                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        erro = "Erro ao Marcar XML de Download como Enviado.(Registro:" + Registro.ToString() + " EndPoint:" + EndPoint.ToString() + ")." + System.Environment.NewLine + ex.Message;
                        LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.EventLog, erro);
                        return new Tuple<Boolean, string>(false, erro);
                    }
                }
            }
            return new Tuple<Boolean, string>(true, "Dados Atualizados com Sucesso.");
        }

        /// <summary>
        /// Reads the pending count from the service's in-memory
        /// EndpointPendentesProcessamentoDownload rather than from the database. A null entry or a
        /// count of zero or less returns false. A count of 3 returns (true, "...(3 Linhas).").
        /// </summary>
        public Tuple<Boolean, String> CanDownloadXML()
        {
            string erro;
            Int32 TotalArquivos = 0;
            if (!ValidarConexaoEndpoint(out erro))
            {
                return new Tuple<Boolean, string>(false, erro);
            }

            EndpointRetaguardaStatusReplicacaoService.EndpointPendenciaProcessamentoXML Endpoint = EndpointRetaguardaStatusReplicacaoService.Instance.EndpointPendentesProcessamentoDownload[EndPoint];
            if (Endpoint == null || Endpoint.QuantidadePendente <= 0)
            {
                return new Tuple<Boolean, string>(false, "Não há dados Pendentes para Download.");
            }
            TotalArquivos = Endpoint.QuantidadePendente;

            return new Tuple<Boolean, string>(true, "Dados Pendentes para Download.(" + TotalArquivos.ToString() + " Linhas).");
        }


    }
}
