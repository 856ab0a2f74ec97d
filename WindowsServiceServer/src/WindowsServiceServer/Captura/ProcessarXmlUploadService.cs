using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml;
using LogServiceLibrary;
using SharedWindowsServicesUtilities;

namespace WindowsServiceServer.Captura
{
    public sealed class ProcessarXmlUploadService
    {

        private ProcessarXmlUploadService()
        { }
        public static ProcessarXmlUploadService Instance { get { return Nested.instance; } }
        private class Nested
        {
            static Nested()
            { }
            internal static readonly ProcessarXmlUploadService instance = new ProcessarXmlUploadService();
        }

        private readonly ConcurrentDictionary<Decimal, bool> EndpointProcessandoXmlUpload = new ConcurrentDictionary<Decimal, bool>();

        /// <summary>
        /// Disparado quando as informações de pendência de processamento de XML das endpoints são atualizadas.
        /// Enfileira o processamento de XML de Upload para cada endpoint que possua pendências.
        /// </summary>
        /// <param name="sender">Referencia do serviço que enviou o evento.</param>
        /// <param name="e">Argumentos do evento.</param>
        private void EndpointRetaguardaStatusReplicacaoService_OnRefreshed(object sender, EventArgs e)
        {
            LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio do Processo Global de Processamento de XML de Upload.", LogHelper.LogType.Information);
            //Verificar caso seja localizada alguma endpoint com XML de Upload pendente
            foreach (KeyValuePair<int, EndpointRetaguardaStatusReplicacaoService.EndpointPendenciaProcessamentoXML> Item in EndpointRetaguardaStatusReplicacaoService.Instance.EndpointPendentesProcessamentoUpload)
            {
                //Quando a quantidade pendente for maior que zero, enfileira o processamento de XML de Upload da Endpoint
                if (Item.Value.QuantidadePendente > 0)
                {
                    EnfileirarProcessamento(Item.Key);
                }
            }
        }

        /// <summary>
        /// Método Principal do Serviço
        /// </summary>
        public void Start()
        {
            //Processa as pendências atuais
            EndpointRetaguardaStatusReplicacaoService_OnRefreshed(this, null);

            //Subscreve ao evento de atualização das informações de Pendencia de Processamento de XML Upload
            EndpointRetaguardaStatusReplicacaoService.Instance.OnRefreshed -= EndpointRetaguardaStatusReplicacaoService_OnRefreshed;
            EndpointRetaguardaStatusReplicacaoService.Instance.OnRefreshed += EndpointRetaguardaStatusReplicacaoService_OnRefreshed;

        }

        /// <summary>
        /// Enfileira o processamento de XML de Upload da Endpoint, caso ainda não exista um processamento em execução.
        /// </summary>
        /// <param name="Endpoint">Endpoint a ser verificada.</param>
        private void EnfileirarProcessamento(int Endpoint)
        {
            bool ExistingThread = false;

            //Verifica se a endpoint já está no pool, caso contrário a adiciona

            if (!EndpointProcessandoXmlUpload.TryGetValue(Endpoint, out ExistingThread))
            {
                ExistingThread = false;
                if (!EndpointProcessandoXmlUpload.TryAdd(Endpoint, ExistingThread))
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro ao Enfileirar Processamento de XML de Upload recebidos da Endpoint:" + Endpoint, LogHelper.LogType.Error);
                    return;
                }
                else
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Endpoint " + Endpoint + " adicionada ao Pool de Processamento de XML de Upload.", LogHelper.LogType.Information);
                }
            }

            if (!ExistingThread)
            {
                //Inicializa a thread de processamento
                if (EndpointProcessandoXmlUpload.TryUpdate(Endpoint, true, false))
                {
                    // Queue the task and data.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ProcessaXmlUploadCore), Endpoint);
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Thread de Processamento de XML de Upload da Endpoint " + Endpoint + " enfileirada com sucesso.", LogHelper.LogType.Information);
                }
                else
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio Processamento de XML de Upload da Endpoint " + Endpoint + " cancelado devido a ja existir um processo dessa mesma Endpoint em execução.", LogHelper.LogType.Warning);
                }
            }
        }

        /// <summary>
        /// Executa o processamento dos XML's existentes na Tabela ERPM_UPLOAD
        /// </summary>
        /// <param name="EndpointContext">Endpoint a ser verificada.</param>
        public void ProcessaXmlUploadCore(Object EndpointContext)
        {
            int _Endpoint = (int)EndpointContext;
            ERPM_UPLOAD XmlUpload = null;

            long RegistroErro = 0;
            string Erro = null;
            try
            {
                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Inicio Processamento de XML de Upload da Endpoint " + EndpointContext, LogHelper.LogType.Information);

                using (VELVATIXEntityModel Contexto = VELVATIXEntityModel.CreateContext())

                //Loop de processamento de XML´s
                do
                {
                    using (var Transacao = Contexto.Database.BeginTransaction(IsolationLevel.RepeatableRead))
                    {
                        try
                        {
                            RegistroErro = 0;
                            //Carrega a linha mais antiga da tabela de upload que ainda não tenha sido importada
                            XmlUpload = Contexto.ERPM_UPLOAD.Where(e => e.IMPORTADO == "N" && e.ENDPOINT == _Endpoint).OrderBy(e => e.REGISTRO).FirstOrDefault();

                            //Caso não tenha mais linhas pendentes, o loop é encerrado
                            if (XmlUpload != null)
                            {
                                RegistroErro = Convert.ToInt64(XmlUpload.REGISTRO);
                                //Converte o XML em comandos T-SQL para a tabela destino.
                                Tuple<bool, string, List<string>, string> ResultadoTransfXML = Utilitarios.XmlToSQL(new System.Data.SqlTypes.SqlXml(new XmlTextReader(XmlUpload.CONTEUDO, XmlNodeType.Document, null) { XmlResolver = null }), Utilitarios.GetSQLConnectionString(ServerService.ServiceConfig, "RetaguardaSQLServer"));
                                if (!ResultadoTransfXML.Item1)
                                {
                                    Erro = ResultadoTransfXML.Item2;
                                    break;
                                }

                                //um XML sem linhas não tem o que aplicar e é dado como importado
                                bool resultadoexecucao = true;
                                int linha = 0;
                                foreach (string comando in ResultadoTransfXML.Item3)
                                {
                                    linha++;
                                    try
                                    {
                                        SqlParameter P1 =  new SqlParameter("@ROWCOUNT", SqlDbType.Int);
                                        P1.Direction = ParameterDirection.Output;

                                        Contexto.Database.ExecuteSqlCommand(comando, P1);
                                        if (Convert.ToInt32(P1.Value) > 1)
                                        {
                                            Erro = "Ao processar a " + linha + "ª linha contida no XML, a operação T-SQL de atualização afetou mais de um registro ("+ P1.Value + " registros afetados) da tabela [" + ResultadoTransfXML.Item4 + "] onde o permitido é apenas um, isso ocorre devido a inconsistência na configuração da chave primaria das tabelas envolvidas na replicação, operação cancelada.";
                                            resultadoexecucao = false;
                                            break;
                                            
                                        }
                                        else
                                        {
                                            Erro = "";
                                            resultadoexecucao = true;
                                        }
                                    }
                                    catch (Exception Exc)
                                    {
                                        Erro = "Tabela:" + ResultadoTransfXML.Item4 + Environment.NewLine + Exc.Message;
                                        resultadoexecucao = false;
                                        break;
                                    }
                                }

                                if (!resultadoexecucao)
                                {
                                    Transacao.Rollback();
                                    break;
                                }
                                else
                                {
                                    XmlUpload.IMPORTADO = "S";
                                    Contexto.SaveChanges();
                                    Transacao.Commit();
                                    Erro = null;
                                }
                            }
                        }

                        finally
                        {
                            if (Transacao != null)
                            { Transacao.Dispose(); }
                        }
                    }
                } while (XmlUpload != null);
            }
            catch (Exception ex)
            {

                Erro = ex.Message;
                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro no Processamento de XML de Upload da Endpoint " + _Endpoint + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException, LogHelper.LogType.Error);
            }
            finally
            {
                
                try
                {
                    using (VELVATIXEntityModel ContextoStatus = VELVATIXEntityModel.CreateContext())
                        ContextoStatus.USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO_PROCESSAMENTO(_Endpoint, Erro, RegistroErro);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Erro no Atualizar Status do processamento de Xml Recebidos por Upload da Endpoint " + _Endpoint + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException, LogHelper.LogType.Error);
                }

                EndpointProcessandoXmlUpload.TryUpdate(_Endpoint, false, true);
                LogHelper.Log(LogHelper.LogTarget.EventLogAndConsole, "Fim Processamento de XML de Upload da Endpoint " + EndpointContext + ".", LogHelper.LogType.Information);
            }
        }
    }
}
