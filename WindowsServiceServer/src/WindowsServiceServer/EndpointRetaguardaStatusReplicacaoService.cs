/*
 * Keeps an in-memory picture of the registered endpoints and of how many XML records each has
 * pending for download and upload, rebuilt from database summary rows on a timer. Start opens a
 * database context and fires the first Refresh after one second. Each Refresh reads the summary
 * rows, writes them into three dictionaries keyed by endpoint number and drops keys that are no
 * longer returned. It then schedules itself again thirty seconds later while the service is
 * started. Callers reach the single instance through Instance, read the public dictionaries under
 * a lock on each dictionary, and can listen to OnRefreshed.
 */
using LogServiceLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace WindowsServiceServer
{
    public sealed partial class EndpointRetaguardaStatusReplicacaoService
    {
        /// <summary>
        /// Maps an endpoint number to its latest registration, which every Refresh replaces. When
        /// reading it, lock on the dictionary itself, as Refresh does while writing.
        /// </summary>
        public readonly Dictionary<int, EndpointCadastro> EndpointCadastradasRetaguarda;
        /// <summary>
        /// Pending download counts per endpoint, with upload counts in the next dictionary. Unlike
        /// a registration, an entry here is replaced only by a row with a later query time.
        /// </summary>
        public readonly Dictionary<int, EndpointPendenciaProcessamentoXML> EndpointPendentesProcessamentoDownload;
        public readonly Dictionary<int, EndpointPendenciaProcessamentoXML> EndpointPendentesProcessamentoUpload;

        /// <summary>
        /// The constructor is private, so Instance is the only way to get the object. The timer
        /// does not repeat by itself: the first run comes one second after Start, and Refresh then
        /// sets the thirty-second interval.
        /// </summary>
        private EndpointRetaguardaStatusReplicacaoService()
        {
            EndpointCadastradasRetaguarda = new Dictionary<int, EndpointCadastro>();
            EndpointPendentesProcessamentoDownload = new Dictionary<int, EndpointPendenciaProcessamentoXML>();
            EndpointPendentesProcessamentoUpload = new Dictionary<int, EndpointPendenciaProcessamentoXML>();

            timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
        }

 

        private VELVATIXEntityModel velvatix;
        /// <summary>
        /// The instance is built when Nested is first touched, that is on the first read of
        /// Instance, and the runtime builds it only once even under concurrent reads. The empty
        /// static constructor keeps that initialization from happening earlier.
        /// </summary>
        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly EndpointRetaguardaStatusReplicacaoService instance = new EndpointRetaguardaStatusReplicacaoService();
        }

        public static EndpointRetaguardaStatusReplicacaoService Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        private System.Timers.Timer timer;

        /// <summary>
        /// Runs on a thread-pool thread, and Refresh restarts the timer when it ends.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            Refresh();
        }

        /// <summary>
        /// True between Start and Stop; a Refresh that ends after Stop does not schedule another.
        /// </summary>
        private bool Iniciado;

        public void Start()
        {
            // The context is created by each Start and reused by every Refresh until Stop disposes it.
            velvatix = VELVATIXEntityModel.CreateContext();
            Iniciado = true;
            timer.Start();
        }

        /// <summary>
        /// Clearing Iniciado first keeps a Refresh that is already running from restarting the
        /// timer. The context is disposed, but the field still refers to it until the next Start
        /// replaces it.
        /// </summary>
        public void Stop()
        {
            Iniciado = false;
            timer.Stop();
            velvatix?.Dispose();
        }


        /// <summary>
        /// Refresh is public, so it can also be called outside the timer. Such a call still
        /// restarts the timer in its finally block while the service is started.
        /// </summary>
        public void Refresh()
        {
            try
            {
                var EndpointsDB = GetSumarioEndpointDB();

                foreach ( var EndpointDB in EndpointsDB)
                {

                    // Convert.ToInt32 on a decimal rounds to the nearest integer, with halves
                    // going to the even one, so a whole number such as 15m becomes 15.
                    var Endpoint = Convert.ToInt32(EndpointDB.Endpoint);
                    Guid ServerToken;
                    Guid LocalToken;
                    // A token that is missing or not a valid Guid leaves Guid.Empty. The
                    // registration's nullable tokens are therefore never null here, so test for
                    // Guid.Empty instead.
                    Guid.TryParse(EndpointDB.ServerToken, out ServerToken);
                    Guid.TryParse(EndpointDB.LocalToken, out LocalToken);

                    // Ativa is true only for the exact text S. DataConsulta is converted from
                    // DateTime to DateTimeOffset using the local offset, unless the DateTime is
                    // marked UTC.
                    var EndpointCadastrada = new EndpointCadastro()
                    {
                        Endpoint = Endpoint,
                        LocalToken =  LocalToken,
                        ServerToken = ServerToken,
                        Ativa = EndpointDB.Ativa == "S",
                        DataUltimaConsulta = EndpointDB.DataConsulta
                    };



                    // If the query returns the same endpoint twice, the later row's registration
                    // wins.
                    lock (EndpointCadastradasRetaguarda)
                    {
                        if (!EndpointCadastradasRetaguarda.ContainsKey(Endpoint))
                        {
                            EndpointCadastradasRetaguarda.Add(Endpoint, EndpointCadastrada);
                        }
                        else
                        {
                            EndpointCadastradasRetaguarda[Endpoint] = EndpointCadastrada;
                        }
                    }

                    var EndpointPendentesDownload = new EndpointPendenciaProcessamentoXML()
                    {
                        QuantidadePendente= EndpointDB.QtdeDownloadPendente ?? 0,
                        DataUltimaConsulta = EndpointDB.DataConsulta
                    };

                    lock (EndpointPendentesProcessamentoDownload)
                    {
                        if (!EndpointPendentesProcessamentoDownload.ContainsKey(Endpoint))
                        {
                            EndpointPendentesProcessamentoDownload.Add(Endpoint, EndpointPendentesDownload);
                        }
                        else
                        {
                            var ItenResumoAnterior = EndpointPendentesProcessamentoDownload[Endpoint];

                            // Only a strictly later query time replaces the stored count. For
                            // example, a stored entry from 10:00:00 with 5 pending is replaced by
                            // a row from 10:00:30 with 2 pending, giving 2, while another row from
                            // 10:00:00 leaves the 5.
                            if (EndpointPendentesDownload.DataUltimaConsulta > ItenResumoAnterior.DataUltimaConsulta)
                                EndpointPendentesProcessamentoDownload[Endpoint] = EndpointPendentesDownload;
                        }
                    }


                    var EndpointPendentesUpload = new EndpointPendenciaProcessamentoXML()
                    {
                        QuantidadePendente = EndpointDB.QtdeUploadPendente ?? 0,
                        DataUltimaConsulta = EndpointDB.DataConsulta
                    };

                    lock (EndpointPendentesProcessamentoUpload)
                    {
                        if (!EndpointPendentesProcessamentoUpload.ContainsKey(Endpoint))
                        {
                            EndpointPendentesProcessamentoUpload.Add(Endpoint, EndpointPendentesUpload);
                        }
                        else
                        {
                            var ItenResumoAnterior = EndpointPendentesProcessamentoUpload[Endpoint];

                            if (EndpointPendentesUpload.DataUltimaConsulta > ItenResumoAnterior.DataUltimaConsulta)
                                EndpointPendentesProcessamentoUpload[Endpoint] = EndpointPendentesUpload;
                        }
                    }




                }


                // Keys the query no longer returns are removed. ToList loops over a copy, which
                // allows removing from the dictionary inside the loop. The decimal Endpoint is
                // compared with the int key, so a row with 12m keeps key 12.
                lock (EndpointCadastradasRetaguarda)
                    foreach (var EndpointCadastrada in EndpointCadastradasRetaguarda.ToList())
                    {
                        if (EndpointsDB.Where(l => l.Endpoint == EndpointCadastrada.Key).FirstOrDefault() == null)
                            EndpointCadastradasRetaguarda.Remove(EndpointCadastrada.Key);
                    }



                lock (EndpointPendentesProcessamentoDownload)
                    foreach (var EndpointDownload in EndpointPendentesProcessamentoDownload.ToList())
                    {
                        if (EndpointsDB.Where(l => l.Endpoint == EndpointDownload.Key).FirstOrDefault() == null)
                            EndpointPendentesProcessamentoDownload.Remove(EndpointDownload.Key);
                    }

                lock (EndpointPendentesProcessamentoUpload)
                    foreach (var EndpointUpload in EndpointPendentesProcessamentoUpload.ToList())
                    {
                        if (EndpointsDB.Where(l => l.Endpoint == EndpointUpload.Key).FirstOrDefault() == null)
                            EndpointPendentesProcessamentoUpload.Remove(EndpointUpload.Key);
                    }

                // Set only after every step above has succeeded, so it tells when the dictionaries
                // were last fully updated.
                DataUltimaAtualizacao = DateTimeOffset.Now;

                LogHelper.Log(LogHelper.LogTarget.EventLog, "Endpoint Cadastradas e/ou com XML's pendentes Obtidas com Sucesso.", LogHelper.LogType.INFO);
            }
            catch (Exception ex)
            {
                // After an error, the dictionaries stay as far as the loop had updated them, and
                // DataUltimaAtualizacao keeps its previous value.
                LogHelper.Log(LogHelper.LogTarget.EventLog, "Erro ao Obter dados da base de dados do Retaguarda(Endpoint Cadastradas e/ou com XML's pendentes)" + Environment.NewLine + ex.Message, LogHelper.LogType.DANGER);
            }
            finally
            {
                // The finally block schedules the next run while the service is started, even after
                // an error, so a failure in the database does not stop the loop.
                timer.Interval = 30 * 1000;
                // OnRefreshed is raised after failures as well as successes, with null event data,
                // on the thread that ran Refresh.
                OnRefreshed?.Invoke(this, null);
                if (Iniciado)
                    timer.Start();
            }
             

        }

        public event EventHandler OnRefreshed;

        public DateTimeOffset DataUltimaAtualizacao { get; private set; }

        public class EndpointCadastro
        {
            public int Endpoint { get; set; }
            public Guid? ServerToken { get; set; }
            public Guid? LocalToken { get; set; }
            public bool Ativa { get; set; }
            public DateTimeOffset DataUltimaConsulta { get; set; }
        }


        /// <summary>
        /// QuantidadePendente is 0 both when nothing is pending and when the database count was
        /// null.
        /// </summary>
        public class EndpointPendenciaProcessamentoXML
        {
            public int QuantidadePendente { get; set; }
            public DateTimeOffset DataUltimaConsulta { get; set; }
        }

        /// <summary>
        /// One summary row as read from the database, with the tokens as text and Ativa as a flag
        /// string that Refresh converts.
        /// </summary>
        public class EndpointSumarioDB
        {
            public decimal Endpoint { get; set; }

            public string ServerToken { get; set; }

            public string LocalToken { get; set; }

            public int? QtdeUploadPendente { get; set; }

            public int? QtdeDownloadPendente { get; set; }

            public DateTime DataConsulta { get; set; }

            public string Ativa { get; set; }
        }



    }
}
