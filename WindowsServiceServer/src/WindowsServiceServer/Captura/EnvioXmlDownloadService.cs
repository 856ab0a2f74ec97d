/*
 * Sends each endpoint's pending download XML rows to its connected client over SignalR, with at
 * most one worker per endpoint at a time. Start captures the hub context, processes the current
 * pending rows, and then subscribes to the pending-status refresh event. For every endpoint with a
 * pending count above zero, EnfileirarProcessamento sets a per-endpoint flag in a concurrent
 * dictionary and queues EnvioXmlDownloadCore on the thread pool. That worker finds the endpoint's
 * connection, runs the row-by-row send loop, records the outcome and always clears the flag. The
 * loop commits a row as sent only when the client reports success.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.AspNet.SignalR;
using System.Data.SqlClient;
using LogServiceLibrary;
using WindowsServiceServer.Util;
using WindowsServiceServer.Hubs;
using SharedWindowsServicesUtilities;
using System.Data.Entity.Infrastructure;

namespace WindowsServiceServer.Captura
{
    class EnvioXmlDownloadService
    {
        
        private EnvioXmlDownloadService()
        { }
        public static EnvioXmlDownloadService Instance { get { return Nested.instance; } }
        /// <summary>
        /// Holder for the single instance. The empty static constructor means the field is
        /// initialized when Instance is first read, not earlier.
        /// </summary>
        private class Nested
        {
            static Nested()
            { }
            internal static readonly EnvioXmlDownloadService instance = new EnvioXmlDownloadService();
        }
        
        /// <summary>
        /// A true value means a send worker is queued or running for that endpoint. Keys are
        /// decimal, but callers pass int endpoints, which convert implicitly.
        /// </summary>
        private readonly ConcurrentDictionary<Decimal, bool> EndpointEnviandoXmlDownload = new ConcurrentDictionary<Decimal, bool>();

        /// <summary>
        /// Assigned in Start and read by DownloadTodosXmlPendentes. Start must therefore run before
        /// any send is queued.
        /// </summary>
        private IHubContext Context;

        /// <summary>
        /// Disparado quando as informações de pendência de processamento de XML das endpoints são atualizadas.
        /// Enfileira o envio de XML de Download para cada endpoint que possua pendências.
        /// </summary>
        /// <param name="sender">Referencia do serviço que enviou o evento.</param>
        /// <param name="e">Argumentos do evento.</param>
        private void EndpointRetaguardaStatusReplicacaoService_OnRefreshed(object sender, EventArgs e)
        {
            // Uses neither sender nor e, which lets Start call it directly with null arguments.
            LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio do Processo Global de Envio de XML de Download.", LogHelper.LogType.Information);
            //Verificar caso seja localizada alguma endpoint com XML de Download pendente
            foreach (KeyValuePair<int, EndpointRetaguardaStatusReplicacaoService.EndpointPendenciaProcessamentoXML> Item in EndpointRetaguardaStatusReplicacaoService.Instance.EndpointPendentesProcessamentoDownload)
            {
                //Quando a quantidade pendente for maior que zero, enfileira o envio de XML de Download da Endpoint
                if (Item.Value.QuantidadePendente > 0)
                {
                    // Item.Key is the endpoint number. Duplicate calls are harmless because the
                    // flag check in EnfileirarProcessamento ignores endpoints that already have a
                    // worker.
                    EnfileirarProcessamento(Item.Key);
                }
            }
        }

        /// <summary>
        /// Método Principal do Serviço
        /// </summary>
        public void Start()
        {
            // Set before the first pass, because the workers queued by that pass send through this
            // context.
            Context = GlobalHost.ConnectionManager.GetHubContext<SynchServerHub>();

            //Processa as pendências atuais
            EndpointRetaguardaStatusReplicacaoService_OnRefreshed(this, null);

            //Subscreve ao evento de atualização das informações de Pendencia de Processamento de XML Download
            EndpointRetaguardaStatusReplicacaoService.Instance.OnRefreshed -= EndpointRetaguardaStatusReplicacaoService_OnRefreshed;
            // The removal just before this line makes repeated Start calls leave exactly one
            // subscription instead of stacking handlers.
            EndpointRetaguardaStatusReplicacaoService.Instance.OnRefreshed += EndpointRetaguardaStatusReplicacaoService_OnRefreshed;
        }

        /// <summary>
        /// Enfileira o envio de XML de Download da Endpoint, caso ainda não exista um envio em execução.
        /// </summary>
        /// <param name="Endpoint">Endpoint a ser verificada.</param>
        private void EnfileirarProcessamento(int Endpoint)
        {
            // Holds the endpoint's current flag: true means a worker already owns it.
            bool ExistingThread = false;

            //Verifica se a endpoint já está no pool, caso contrário a adiciona

            if (!EndpointEnviandoXmlDownload.TryGetValue(Endpoint, out ExistingThread))
            {
                // TryGetValue leaves the out value at default false on a miss. This reset makes a
                // new entry start as idle.
                ExistingThread = false;
                // TryAdd fails only if another thread added the same endpoint between the lookup
                // and here. That round is then skipped, and a later refresh will find the entry.
                if (!EndpointEnviandoXmlDownload.TryAdd(Endpoint, ExistingThread))
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro ao Enfileirar Envio de XML de Download da Endpoint:" + Endpoint, LogHelper.LogType.Error);
                    return;
                }
                else
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Endpoint " + Endpoint + " adicionada ao Pool de Envio de XML de Download.", LogHelper.LogType.Information);
                }
            }

            // The TryUpdate below is an atomic compare-and-swap from false to true. When two
            // refreshes race for an idle endpoint, only one of them wins and queues a worker; the
            // other takes the warning branch.
            if (!ExistingThread)
            {
                //Inicializa a thread de envio
                if (EndpointEnviandoXmlDownload.TryUpdate(Endpoint, true, false))
                {
                    // Queue the task and data.
                    System.Threading.ThreadPool.QueueUserWorkItem(async waitcontext => 
                        await EnvioXmlDownloadCore(waitcontext), Endpoint);
                    // The boxed int passed as state reaches EnvioXmlDownloadCore as
                    // EndpointContext. The worker may already be running by the time this is
                    // logged.
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Thread de Envio de XML de Download da Endpoint " + Endpoint + " enfileirada com sucesso.", LogHelper.LogType.Information);
                }
                else
                {
                    // Reached when the flag was read as false but another thread set it to true
                    // before the swap.
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio do Envio de XML de Download da Endpoint " + Endpoint + " cancelado devido a ja existir um processo dessa mesma Endpoint em execução.", LogHelper.LogType.Warning);
                }
            }
        }

        /// <summary>
        /// Executa o envio dos XML's pendentes na Tabela ERPM_DOWNLOAD para a Endpoint
        /// </summary>
        /// <param name="EndpointContext">Endpoint a ser verificada.</param>
        public async System.Threading.Tasks.Task EnvioXmlDownloadCore(Object EndpointContext)
        {
            // Unboxes the thread-pool state, which EnfileirarProcessamento always supplies as an
            // int.
            int Endpoint = (int)EndpointContext;
            try
            {
                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio Envio de XML de Download para a Endpoint " + EndpointContext, LogHelper.LogType.Information);


                // Takes the first connection summary whose Endpoint matches. If none matches, the
                // endpoint is treated as disconnected.
                ConnectionManager.ClientConnectionResume EndpointConnection = SynchServerHub.CurrentConnections.Where((conn) => conn.Endpoint == Endpoint).FirstOrDefault();
                //Verifica se Endpoint esta conectada
                if (EndpointConnection == null)
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro no Envio de XML's de Download da Endpoint " + Endpoint + Environment.NewLine+"Endpoint Desconectada.", LogHelper.LogType.Error);
                    // Returning here still runs the finally block, so the flag is cleared and the
                    // next refresh can retry.
                    return;
                }

                // When an endpoint has several connections, only the first one found is used for
                // every row in this run.
                ConnectionManager.ClientConnectionDetails EndpointConn = EndpointConnection.Connections.Values.FirstOrDefault();
                if (EndpointConn == null)
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro no Envio de XML's de Download da Endpoint " + Endpoint + Environment.NewLine + "Endpoint não Possui Conexão Ativa.", LogHelper.LogType.Error);
                    return;
                }
                // Item1 is success, Item2 is the message, and Item3 is the REGISTRO of the failing
                // row, or 0 when there is none.
                Tuple<bool, string, long> Resultado = await DownloadTodosXmlPendentes(Endpoint, EndpointConn.ConnectionId);

                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Fim do Processo de Envio de XML's de Download da Endpoint " + Endpoint + Environment.NewLine + "Sucesso:" + Resultado.Item1 + Environment.NewLine + "Msg:" + Resultado.Item2, LogHelper.LogType.Information);
                // Stores the run's outcome, including the failing row number, for this endpoint
                // with the "D" argument.
                WindowsServiceServer.Util.Utilitarios.UpdateEndpointStatusReplicacoes(Endpoint, Resultado.Item1, Resultado.Item2, Resultado.Item3, "D");

            }
            catch (Exception ex)
            {
                // In this path the status update above is not reached, so only the log records the
                // failure.
                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro no Envio de XML's de Download da Endpoint " + Endpoint + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException, LogHelper.LogType.Error);
            }
            finally
            {
                // Swaps the flag from true back to false in every exit path, allowing the next
                // refresh to queue this endpoint again.
                EndpointEnviandoXmlDownload.TryUpdate(Endpoint, false, true);
            }
        }


        /// <summary>
        /// Sends rows one by one in REGISTRO order, each inside its own transaction, until none
        /// remain or one fails. Example: three pending rows that all succeed give a fourth query
        /// that returns null, and the result is (true, last client message, 0). If the client
        /// rejects row 2 instead, the result is (false, message, REGISTRO of row 2), and that row
        /// stays marked "N".
        /// </summary>
        private async Task<Tuple<bool, string,long>> DownloadTodosXmlPendentes(int Endpoint, String ConnectionId)
        {

            bool Sucesso = false;
            // Kept only if the first query finds no row. The result is then false with this
            // message, even though nothing failed.
            string Msg = "Operação não Iniciada";
            long LinhaErro = 0;
            Decimal _Endpoint;
            string XML = "";
            _Endpoint = Convert.ToDecimal(Endpoint);
            // The same number of seconds is passed to the wait call and also sent to the client as
            // an argument.
            int timeoutsegundos = 9;
            using (VELVATIXEntityModel Contexto = VELVATIXEntityModel.CreateContext())
            {
                //Loop principal de Envio
                while (true)
                {
                    // A per-row transaction means marking ENVIADO as "S" becomes permanent only
                    // when the client's reply is committed.
                    using (var Transacao = Contexto.Database.BeginTransaction())
                    {
                        //Carrega a linha mais antiga da tabela de envio que ainda não tenha sido enviado
                        ERPM_DOWNLOAD XmlDownload;
                        try
                        {
                            // Picks the lowest REGISTRO that is still unsent for this endpoint.
                            XmlDownload = Contexto.ERPM_DOWNLOAD.Where((ed) => ed.ENVIADO == "N" && ed.ENDPOINT == _Endpoint).OrderBy((ed) => ed.REGISTRO).FirstOrDefault();
                        }
                        catch (Exception ex)
                        {
                            Sucesso = false;
                            Msg = "Erro ao Receber do banco de Dados Retaguarda uma Linha de XML Pendente de DonwLoad." + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException;
                            LinhaErro = 0;
                            Transacao.Rollback();
                            break;
                        }
                        //Caso não tenha mais linhas pendentes de envio, encerra o loop
                        if (XmlDownload == null)
                        {
                            // Normal exit after at least one row has been sent. Sucesso and Msg
                            // keep the values from the previous row's reply.
                            break;
                        }

                        // The content is captured before the row is saved, so the payload sent is
                        // exactly what was read.
                        XML = XmlDownload.CONTEUDO;
                        //Atualiza a mesma como entregue para a serviço destino
                        XmlDownload.ENVIADO = "S";
                        try
                        {
                            // Writes inside the open transaction. The change is undone unless
                            // Commit runs later.
                            Contexto.SaveChanges();
                        }
                        catch (DbUpdateException dbex)
                        {
                            Sucesso = false;
                            Msg = "Erro ao Executar Update no Registro Pendente da Tabela ERPM_DOWNLOAD." + Environment.NewLine + dbex.Message;
                            LinhaErro = Convert.ToInt64(XmlDownload.REGISTRO);
                            Transacao.Rollback();
                            break;
                        }
                        catch (Exception ex)
                        {
                            Sucesso = false;
                            Msg = "Erro ao Executar Update no Registro Pendente da Tabela ERPM_DOWNLOAD." + Environment.NewLine + ex.Message;
                            LinhaErro = Convert.ToInt64(XmlDownload.REGISTRO);
                            Transacao.Rollback();
                            break;
                        }

                        //Envia o Arquivo para Endpoint Destino
                        try
                        {
                            // Calls the client method "ReceiveOneXmlFromServer" with the endpoint,
                            // the XML and the timeout. The supplied tuple, whose text describes a
                            // timeout, is the fallback reply.
                            var ResultadoExecucao = await SmartHub.SendToClientAndWaitResponse<Tuple<bool, string>>(Context, ConnectionId, "ReceiveOneXmlFromServer", timeoutsegundos, new Tuple<bool, string>(false, "TimeOut - A Endpoint não respondeu a Operação em tempo Hábil."), Endpoint, XML, timeoutsegundos);

                            Sucesso = ResultadoExecucao.Item1;
                            // A rejection from the client keeps its text but prefixes it with a
                            // transmission error.
                            Msg = Sucesso ? ResultadoExecucao.Item2 : "Erro ao Transmitir XML de Download para o Serviço da Endpoint" + Environment.NewLine + ResultadoExecucao.Item2;
                        }
                        catch (Exception ex)
                        {
                            Sucesso = false;
                            Msg = "Erro ao Transmitir XML de Download para o serviço da Endpoint" + Environment.NewLine + ex.Message;
                            LinhaErro = Convert.ToInt64(XmlDownload.REGISTRO);
                            Transacao.Rollback();
                            break;
                        }

                        if (Sucesso)
                        {
                            // Committing here makes this row's "S" mark permanent before the loop
                            // moves on to the next oldest row.
                            Transacao.Commit();
                            //Fim do envio do Arquivo para Endpoint Destino
                        }
                        else
                        {
                            // No explicit rollback is made here. The transaction is disposed
                            // uncommitted when the using block ends, and the loop then stops.
                            LinhaErro = Convert.ToInt64(XmlDownload.REGISTRO);
                        }

                    }
                    // Checked after the transaction has been disposed, so a failed row is never
                    // committed before the loop exits.
                    if (!Sucesso)
                    {
                        break;
                    }
                }
            }
            return new Tuple<bool, string, long>(Sucesso, Msg, LinhaErro);
        }
    }
}
