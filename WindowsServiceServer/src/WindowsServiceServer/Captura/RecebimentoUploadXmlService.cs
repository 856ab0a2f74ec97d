/*
 * A singleton polls about every 10 seconds and, for each endpoint listed in
 * SynchServerHub.CurrentConnections, queues at most one background job that asks that endpoint's
 * client over SignalR for pending XML uploads, one reply at a time. A concurrent dictionary keyed
 * by endpoint holds a busy flag. EnfileirarProcessamento atomically switches the flag from false
 * to true before queuing, and RecebeXmlUploadCore sets it back in its finally block. Start
 * supplies the hub context and enables the timer, and nothing runs before it. Each job's result is
 * logged and recorded through Utilitarios.UpdateEndpointStatusReplicacoes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;
using WindowsServiceServer.Hubs;
using Microsoft.AspNet.SignalR;
using WindowsServiceServer.Util;
using LogServiceLibrary;
using static LogServiceLibrary.LogHelper;
using System.Threading.Tasks;

namespace WindowsServiceServer.Captura
{
    public sealed class RecebimentoUploadXmlService
    {
        /// <summary>
        /// Created disabled. Timer_Elapsed stops it for the length of a pass and restarts it
        /// afterwards, so passes cannot overlap, and the 10000 ms interval counts from the end of
        /// each pass.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Assigned only in Start, and passed on each request so that SmartHub can reach the
        /// endpoint's connection.
        /// </summary>
        private IHubContext Context;

        private RecebimentoUploadXmlService()
        {
            //Timer Para Disparar Chamada de Verificação de UPLOAD de XML a cada 10 Segundos 
            timer = new System.Timers.Timer();
            timer.Enabled = false;
            timer.Interval = 10000;
        }
        /// <summary>
        /// The instance is built the first time Nested is touched, so the CLR's type initializer
        /// gives lazy, once-only construction without explicit locking.
        /// </summary>
        public static RecebimentoUploadXmlService Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        private class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            internal static readonly RecebimentoUploadXmlService instance = new RecebimentoUploadXmlService();
        }
        /// <summary>
        /// The int endpoint is widened to the decimal key. The value is true while a job for that
        /// endpoint is queued or running. The shown code only adds and toggles entries and never
        /// removes them.
        /// </summary>
        private readonly ConcurrentDictionary<decimal, bool> EndpointRecebendoXmlUpload = new ConcurrentDictionary<decimal, bool>();

        public void Start()
        {
            Context = GlobalHost.ConnectionManager.GetHubContext<SynchServerHub>();
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            LogHelper.Log(LogTarget.File, "Inicio do Processo Global de Upload de XML.", LogType.Trace);
            // If the same endpoint appears more than once in the list, the busy flag lets only one
            // of the repeats queue a job.
            foreach (var conn in SynchServerHub.CurrentConnections)
            {
                EnfileirarProcessamento(conn.Endpoint);
            }
            timer.Start();

        }
        /// <summary>
        /// On first sight of an endpoint it adds a false entry. If TryAdd loses a race with another
        /// thread, the endpoint is skipped until the next tick. TryUpdate(true, false) is a
        /// compare-and-swap, so of two callers that both read false, only one queues work and the
        /// other logs at Debug level.
        /// </summary>
        private void EnfileirarProcessamento(int Endpoint)
        {
            bool ProcessandoEndpoint;
            if (!EndpointRecebendoXmlUpload.TryGetValue(Endpoint, out ProcessandoEndpoint))
            {
                ProcessandoEndpoint = false;
                if (!EndpointRecebendoXmlUpload.TryAdd(Endpoint, ProcessandoEndpoint))
                {
                    LogHelper.Log(LogTarget.File, "Erro ao Enfileirar Recebimento de XML de Upload recebidos da Endpoint:" + Endpoint.ToString(), LogType.Error);
                    return;
                }
                else
                {
                    LogHelper.Log(LogTarget.File, "Endpoint " + Endpoint.ToString() + " adicionada ao Pool de Recebimento de XML de Upload.", LogType.Trace);
                }
            }

            // An endpoint whose flag already reads true is skipped without any log entry.
            if (ProcessandoEndpoint == false)
            {
                if (EndpointRecebendoXmlUpload.TryUpdate(Endpoint, true, false))
                {
                    // The thread pool does not observe the Task from the async lambda, so any
                    // error must be caught inside RecebeXmlUploadCore. The endpoint is boxed as
                    // the state object and unboxed back to int.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(async waitcontext => await RecebeXmlUploadCore(waitcontext)), Endpoint);
                    LogHelper.Log(LogTarget.File, "Thread de Recebimento de XML de Upload da Endpoint " + Endpoint.ToString() + " enfileirada com sucesso.", LogType.Trace);
                }
                else
                {
                    LogHelper.Log(LogTarget.File, "Inicio Recebimento de XML de Upload da Endpoint " + Endpoint.ToString() + " cancelado devido a ja existir um processo dessa mesma Endpoint em execução.", LogType.Debug);
                }
            }

        }
        public async Task RecebeXmlUploadCore(Object EndpointContext)
        {
            int Endpoint = (int)EndpointContext;
            try
            {
                LogHelper.Log(LogTarget.File, "Inicio Recebimento de XML de Upload da Endpoint " + EndpointContext.ToString(), LogType.Trace);
                //Valida se Enpoint esta Conectada?
                var Conn = SynchServerHub.CurrentConnections.Where(conn => conn.Endpoint == Endpoint).FirstOrDefault();
                // The connection is checked again because the endpoint may disconnect between
                // queuing and running. The finally block still clears the flag on this early
                // return.
                if (Conn == null)
                {
                    LogHelper.Log(LogTarget.File, "Erro no Recebimento de XML's de Upload da Endpoint " + Endpoint.ToString() + Environment.NewLine + "Endpoint Desconectada.", LogType.Error);
                    return;
                }

                //Obter ConnectionId da Endpoint(Pode Existir Duas, Virifica se Alguma Esta Logada, seleciona Primeira Encotrada)
                var EndpointConnection = Conn.Connections.Values.FirstOrDefault();
                // An endpoint may hold more than one connection. The first one found is used as
                // the target of every request in this job.
                if (EndpointConnection == null)
                {
                    LogHelper.Log(LogTarget.File, "Erro no Recebimento de XML's de Upload da Endpoint " + Endpoint.ToString() + Environment.NewLine + "Endpoint não Possui Conexão Ativa.", LogType.Error);
                    return;
                }

                //processar todos os XML's
                var Resultado = await UploadTodosXmlPendentes(Endpoint, EndpointConnection.ConnectionId);
                // Item1 and Item2 of the last reply from the upload loop are logged here, and
                // Item3 is stored along with them.
                LogHelper.Log(LogTarget.File, "Fim do Processo de Recebimento de XML's de Upload da Endpoint " + Endpoint.ToString() + Environment.NewLine + "Sucesso:" + Resultado.Item1.ToString() + Environment.NewLine + "Msg:" + Resultado.Item2, LogType.Trace);
                //registrar o timestemp do último upload (Também registra o status do último upload)
                Utilitarios.UpdateEndpointStatusReplicacoes(Endpoint, Resultado.Item1, Resultado.Item2, Resultado.Item3, "U");
            }
            catch (Exception Ex)
            {
                LogHelper.Log(LogTarget.File, "Erro no Recebimento de XML's de Upload da Endpoint " + Endpoint.ToString() + Environment.NewLine + Ex.Message + Environment.NewLine + Ex.InnerException, LogType.Error);

            }
            finally
            {
                // The flag goes from true to false only if it is still true, so the endpoint
                // becomes eligible again on the next tick after success, an early return or an
                // exception.
                EndpointRecebendoXmlUpload.TryUpdate(Endpoint, false, true);
            }
        }

        /// <summary>
        /// Asks the client for one XML per round trip and loops while the reply's Item1 is true and
        /// its Item3 is nonzero. For example, replies (true,"ok",57), then (true,"ok",58), then
        /// (false,"fim",0) make three calls and return the third. A timeout returns
        /// (false,"TimeOut",0), and an exception sets Item1 false, so both end the loop.
        /// </summary>
        private async Task<Tuple<bool, String, long>> UploadTodosXmlPendentes(int Endpoint, string ConnectionId)
        {
            long ultimoNSUPed = 0;
            string Mensagem = null;
            bool Error = false;
            do
            {
                try
                {
                    // Waits 10 seconds for a reply. The trailing 10 is the only argument forwarded
                    // to the client method, and SmartHub adds the request identifier after it.
                    Tuple<bool, string, long> response = await SmartHub.SendToClientAndWaitResponse<Tuple<bool, string, long>>(Context, ConnectionId, "SendOneXmlToServer", 10, new Tuple<bool, string, long>(false, "TimeOut", 0), 10);
                    Error = response.Item1;
                    Mensagem = response.Item2;
                    ultimoNSUPed = response.Item3;
                }
                catch (Exception Ex)
                {
                    Mensagem = Ex.Message;
                    Error = false;
                    ultimoNSUPed = 0;
                }

            } while (Error && (ultimoNSUPed != 0));
            return new Tuple<bool, string, long>(Error, Mensagem, ultimoNSUPed);

        }
    }

}
