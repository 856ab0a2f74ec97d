/*
 * Keeps an in-memory snapshot of per-store replication summaries read from the back-office
 * database and refreshes it on a timer. One shared instance is reached through Instance. Start
 * must run before any refresh, because Refresh reads through the context that Start creates. The
 * timer fires once, one second after Start, and each Refresh re-arms it for 30 seconds in its
 * finally block, so timer-driven refreshes never overlap and keep going after a failed query.
 */
using LogServiceLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Timers;

namespace WindowsServiceServer
{
    public sealed class LojasRetaguardaStatusReplicacaoService
    {
        /// <summary>
        /// The key is the store number converted to int. ConcurrentDictionary lets other threads
        /// read while Refresh updates it from the timer's thread-pool thread.
        /// </summary>
        public readonly ConcurrentDictionary<int, SynchSumarioLojas> LojasStatusReplicacoes;
        private VELVATIXEntityModel velvatix;
        private System.Timers.Timer timer;

        public event EventHandler OnRefreshed;

        private LojasRetaguardaStatusReplicacaoService()
        {
            LojasStatusReplicacoes = new ConcurrentDictionary<int, SynchSumarioLojas>();
            timer = new System.Timers.Timer();
            // With AutoReset off, the timer fires once per Start. The gap is therefore measured
            // from the end of one refresh to the start of the next.
            timer.AutoReset = false;
            // The first tick comes one second after Start; Refresh then switches the interval to
            // 30 seconds.
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
        }

        public static LojasRetaguardaStatusReplicacaoService Instance
        {
            get {
                return Nested.instance;
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            Refresh();
        }
        
        public DateTimeOffset DataUltimaAtualizacao { get; private set; }

        public void Start()
        {
            // Each call creates a new context and replaces any earlier one.
            velvatix = VELVATIXEntityModel.CreateContext();
            timer.Start();
        }

        /// <summary>
        /// This stops only the timer; a Refresh already running will start it again in its finally
        /// block.
        /// </summary>
        public void Stop() => timer.Stop();
       

        public void Refresh()
        {
            try
            {
                /*
                 Resgata a soma de uploads pendentes por loja do banco de dados do Retaguarda.
                 */

                SynchSumarioLojas lojaStatusMonitoramento;
                // AsNoTracking keeps the long-lived context from accumulating entities across
                // refreshes, and each pass sees current database values.
                List<SynchSumarioLojas> res = velvatix.SynchSumarioLojas.AsNoTracking().ToList();
                foreach (SynchSumarioLojas item in res)
                {
                    // The indexer adds new stores and overwrites existing ones; if two rows
                    // convert to the same int key, the later row wins.
                    LojasStatusReplicacoes[Convert.ToInt32(item.Loja)] = item;
                }

                /*
                 verifica se a lista de lojas do resultado anterior deixou de existir no banco de dados, neste caso remove da lista
                 visto que provalvelmente a tabela do Retaguarda registros de lojas foi limpo manualmente.
                */
                foreach (KeyValuePair<int, SynchSumarioLojas> item in LojasStatusReplicacoes)
                {
                    // A key stays only if this result has a row with that store number. For
                    // example, if the dictionary held 5, 7 and 9 and the query returned 5 and 7,
                    // key 9 is removed. Removing while enumerating a ConcurrentDictionary does not
                    // throw.
                    if ((from l in res where l.Loja == item.Key select l).FirstOrDefault() == null)
                    {
                        LojasStatusReplicacoes.TryRemove(item.Key, out lojaStatusMonitoramento);
                    }
                }

                // This is set only on success, so after later failures it still shows the time of
                // the last good read.
                DataUltimaAtualizacao = DateTimeOffset.Now;
                LogHelper.Log(LogHelper.LogTarget.File, "Lojas Cadastradas e/ou com XML's pendentes Obtidas com Sucesso.", LogHelper.LogType.Info);
            }
            catch (Exception ex)
            {
                // Only the message is logged. The dictionary keeps whatever it held when the error
                // occurred, which may be a partly applied update.
                LogHelper.Log(LogHelper.LogTarget.File, "Erro ao Obter dados da base de dados do Retaguarda(Lojas Cadastradas e/ou com XML's pendentes)" + Environment.NewLine + ex.Message, LogHelper.LogType.Error);
            }
            finally
            {
                // From now on, each refresh is scheduled 30 seconds after the previous one ends.
                timer.Interval = 30000;
                timer.Start();
                // The event fires with null event args after both success and failure, so a
                // handler cannot tell from the event alone whether the data changed.
                OnRefreshed?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The CLR initializes this static field once, no later than the first read of Instance,
        /// which gives one instance without explicit locking.
        /// </summary>
        class Nested
        {
            internal static readonly LojasRetaguardaStatusReplicacaoService instance = new LojasRetaguardaStatusReplicacaoService();
        }
    }
}
