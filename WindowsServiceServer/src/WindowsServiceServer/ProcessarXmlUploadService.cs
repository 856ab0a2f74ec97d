using LogServiceLibrary;
using SharedWindowsServicesUtilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Xml;

namespace WindowsServiceServer
{
    public sealed class ProcessarXmlUploadService
    {
        private readonly ConcurrentDictionary<decimal, bool> LojasProcessandoXmlUpload = new ConcurrentDictionary<decimal, bool>();

        private ProcessarXmlUploadService()
        {
        }

        public static ProcessarXmlUploadService Instance
        {
            get {
                return Nested.instance;
            }
        }

        /*
         Este processo retorna um snapshot das Lojas que emitiram Status de Replicação seja por conclusão de uma determinada tarefa de processamento ou por um mecanismo do agent
         baseado a processar periodicamente.
         */
        private void LojasRetaguardaStatusReplicacaoService_OnRefreshed(object sender, EventArgs e)
        {
            /* 
             Identifica nesse snapshot se a Loja em verificação possui XML's pendentes de processamento e caso exista agrenda processo de processamento.
             */
            foreach (KeyValuePair<int, SynchSumarioLojas> loja in LojasRetaguardaStatusReplicacaoService.Instance.LojasStatusReplicacoes)
            {
                if (loja.Value.QtdeUploadPendente > 0)
                {
                    EnfileirarProcessamento(loja.Value);
                }
            }
        }

        public void Start()
        {
            LojasRetaguardaStatusReplicacaoService_OnRefreshed(this, null);
            LojasRetaguardaStatusReplicacaoService.Instance.OnRefreshed -= LojasRetaguardaStatusReplicacaoService_OnRefreshed;
            LojasRetaguardaStatusReplicacaoService.Instance.OnRefreshed += LojasRetaguardaStatusReplicacaoService_OnRefreshed;
        }

        /*
         Este processo será responsável por atualizar a fila de processamento de uploads das lojas que foram recepcionadas pelo servidor.
         Visto que deve-se garantir ordem sequencial de processamento de uploads o servidor possui uma thread por loja para que possa garantir 
         a devida ordem de upload por loja e agilidade de processamento tendo em vista que poderá executar em paralelo varias instruções referente a
         n lojas cadastradas, caso haja pendêncas.
         */
        private void EnfileirarProcessamento(SynchSumarioLojas LojaSumario)
        {
            bool allowEnqueueNextProcess;

            if (!LojasProcessandoXmlUpload.TryGetValue(LojaSumario.Loja, out allowEnqueueNextProcess))
            {
                allowEnqueueNextProcess = false;

                if (!LojasProcessandoXmlUpload.TryAdd(LojaSumario.Loja, allowEnqueueNextProcess))
                {
                    LogHelper.Log(LogHelper.LogTarget.File,
                        "Erro ao Enfileirar Processamento de XML de Upload recebidos da Loja:" + LojaSumario.ToString(),
                        LogHelper.LogType.Error);
                    return;
                }
            }

            if (!allowEnqueueNextProcess)
            {
                if (LojasProcessandoXmlUpload.TryUpdate(LojaSumario.Loja, true, false))
                {
                    //Enfileira o processamento proprio da thread de tal modo que a thread nao execute o CallBack em seu contexto.
                    ThreadPool.QueueUserWorkItem(ProcessaXmlUploadCore, LojaSumario.Loja);
                }
            }
        }

        public void ProcessaXmlUploadCore(Object LojaContext)
        {
            decimal Loja = (decimal)LojaContext;
            /* 
            Aloca uma variavel que guardará o resultado de ultimo comando exetudado.
            */
            ERPM_UPLOAD rst = null;
            SqlParameter parameter = new SqlParameter("@ROWCOUNT", SqlDbType.Int);
            parameter.Direction = ParameterDirection.Output;
            bool commit;
            long commandRegistro = 0;

            /*
            Resgata a String de Retorno que receberá a mensagem de erro.
            */
            String RetornoXMLParse = "";
            try
            {
                int i;
                using (VELVATIXEntityModel velvatix = VELVATIXEntityModel.CreateContext())

                /* 
                loop de processamento de uploads.
                */
                while (true)
                {
                    commandRegistro = 0;
                    using (var tran = velvatix.Database.BeginTransaction(IsolationLevel.RepeatableRead))
                    {
                        commandRegistro = 0;
                        rst = velvatix.ERPM_UPLOAD.Where(e => e.IMPORTADO == "N" && e.EMPRESA == Loja)
                            .OrderBy(e => e.REGISTRO)
                            .FirstOrDefault();

                        if (rst != null)
                        {
                            commandRegistro = Convert.ToInt64(rst.REGISTRO);

                            var xmlSqlParseResult = Utilitarios.XmlToSQL(new SqlXml(new XmlTextReader(rst.CONTEUDO, XmlNodeType.Document, null) { XmlResolver = null }), SharedWindowsServicesUtilities.Utilitarios.GetSQLConnectionString(ServerService.ServiceConfig, "RetaguardaSQLServer"));

                            /*
                             A Verificação do conteúdo do arquivo é realizada a cada ciclo do processo.
                            */
                            if (!xmlSqlParseResult.Item1)
                            {
                                RetornoXMLParse = xmlSqlParseResult.Item2;
                                break;
                            }
                            else
                            {
                                var commands = xmlSqlParseResult.Item3;
                                var tablename = xmlSqlParseResult.Item4;

                                //um XML sem linhas não tem o que aplicar e é dado como importado
                                commit = true;
                                i = 0;
                                foreach (var item in commands)
                                {
                                    ++i;
                                    try
                                    {
                                        velvatix.Database.ExecuteSqlCommand(item, parameter);
                                        if (Convert.ToInt32(parameter.Value) > 1)
                                        {
                                            RetornoXMLParse = "Ao processar a " + i + "ª linha contida no XML," +
                                                              " a operação T-SQL de atualização afetou mais de um registro (" + Convert.ToString(parameter.Value) + " registros afetados)" +
                                                              " da tabela [" + tablename + "] onde o permitido é apenas um," +
                                                              " isso ocorre devido a inconsistência na configuração da chave primaria" +
                                                              " das tabelas envolvidas na replicação, operação cancelada.";

                                            commit = false;//Faz-Rollback
                                            break;
                                        }
                                        else
                                        {
                                            RetornoXMLParse = "";
                                            commit = true;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        RetornoXMLParse = "Tabela:" + tablename + Environment.NewLine + e.Message;
                                        commit = false;
                                        break;
                                    }
                                }

                                if (commit == true)
                                {
                                    /*
                                     O Processo deve realizar um commit efetivando as alterações no banco de dados
                                     apenas em caso de sucesso na importação do arquivo xml aplicando as alterações de banco
                                     nos caso de erro o processo realiza um rollback que poderá ser lançado como exceção
                                     no try cath ou por este processo tendo em vista a variavel de controle commit.
                                     */
                                    rst.IMPORTADO = "S";
                                    velvatix.SaveChanges();
                                    tran.Commit();
                                }
                                else
                                {
                                    tran.Rollback();
                                    break;
                                }
                            }
                        }
                    }

                    /* 
                    Caso a variavel RST.xml seja null significa que o comando em fila emitido por esse processo já foi processado o que faz com que com que o
                    resultado da consulta SQL resulte em um NULL, isso significa que o processo atingiu o fim da fila de processamento de uploads recebidos logo o processo
                    é finalizado.
                    */
                    if (rst == null)
                    {
                        break;
                    }



                }


            }
            catch (Exception e)
            {
                RetornoXMLParse = e.Message;
            }
            finally
            {
                try
                {
                    using (VELVATIXEntityModel velvatixStatus = VELVATIXEntityModel.CreateContext())
                        velvatixStatus.USP_UPD_LOJAS_STATUS_REPLICACOES_ATUALIZAERRO_PROCESSAMENTO(Loja, RetornoXMLParse, commandRegistro);
                }
                catch { }

                LojasProcessandoXmlUpload.TryUpdate(Loja, false, true);
            }
        }

        class Nested
        {
            internal static readonly ProcessarXmlUploadService instance = new ProcessarXmlUploadService();
        }
    }
}
