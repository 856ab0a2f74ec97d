/*
 * Topshelf service object that loads the configuration, starts the named-pipe IPC host,
 * auto-update, the SignalR web host and the capture and replication workers, and shuts the
 * long-lived hosts down on stop. Start must read the configuration before InitWork, because the
 * web host and the entity context read the static ServiceConfig. Start returns true once InitWork
 * reaches its first incomplete await, so later start-up steps run after Topshelf already counts
 * the service as started. The auto-update service can request a stop through the saved
 * HostControl, which leads Topshelf back into Stop.
 */
namespace WindowsServiceServer
{
    using System;
    using System.ServiceProcess;
    using System.Threading;
    using LogServiceLibrary;
    using Nini.Config;
    using SharedUtils;
    using SharedWindowsServicesUtilities;
    using Topshelf;
    using Utilitarios = SharedWindowsServicesUtilities.Utilitarios;
    using WindowsServiceServer.Util;

    public class ServerService : ServiceControl
    {
        /// <summary>
        /// Loaded on each Start and read by WebAppHostHubSignalR.UpWebApp and by the entity
        /// context's CreateContext. Neither works before it is set.
        /// </summary>
        internal static XmlConfigSource ServiceConfig;
        /// <summary>
        /// Cancelled in EndWork, and static and public so that any code holding its token sees the
        /// stop.
        /// </summary>
        public static CancellationTokenSource cancelSource = new CancellationTokenSource();
        private AssemblyInfoHelper assemblyHelper = new SharedUtils.AssemblyInfoHelper(System.Reflection.Assembly.GetEntryAssembly());
        /// <summary>
        /// Kept from Start so that ParadaParaAtualizacaoSolicitada can ask Topshelf to stop later.
        /// </summary>
        static HostControl StartHostControl;
        private string ServiceName = Program.ServiceName;

        public bool Start(HostControl hostControl)
        {
            StartHostControl = hostControl;

            LogHelper.AppName = ServiceName;
            LogHelper.LogName = Program.LogName;
            EventLogHelper.CreateEventLogSource(ServiceName, Program.LogName);
            LogHelper.Log(LogHelper.LogTarget.Ambos, "Versão:" + assemblyHelper.Version + Environment.NewLine + "Elevated:" + ElevatedPermissionsHelper.IsAdmin.ToString(), LogHelper.LogType.Trace);

            ///escrevendo em config padrões que não tenham sido definidos em Setup
            XmlConfigHelperRetaguarda.SetConfigFileDefaultValues();


            //lendo arquivos de config.
            try
            {
                // This is the same file that SetConfigFileDefaultValues has just written, reached
                // through the sibling Service folder.
                ServiceConfig = new XmlConfigSource(Utilitarios.ServiceDirectory() + @"\..\Service\ServerSynchService.config");
            }
            catch (Exception ex)
            {
                LogHelper.Log(LogHelper.LogTarget.Ambos, "Erro ao Ler arquivo de Configuração, a inicialização do serviço foi interrompida." + Environment.NewLine + ex.Message, LogHelper.LogType.Erro);
                // Returning false makes Topshelf treat the start as failed, and no worker has been
                // started at this point.
                return false;
            }
            InitWork();
            return true;
        }

        public bool Stop(HostControl hostControl)
        {
            LogHelper.Log(LogHelper.LogTarget.Ambos, "Iniciando processo de encerramento do Serviço.", LogHelper.LogType.Trace);

            EndWork().Wait();

            LogHelper.Log(LogHelper.LogTarget.Ambos, "Serviço " + ServiceName + " encerrado com Sucesso.", LogHelper.LogType.Trace);
            return true;
        }

        private async void InitWork()
        {
            WindowsServiceServerRetaguardaHostIPC.Instance.StartHost();
            // Passes ParadaParaAtualizacaoSolicitada so the update service can stop this service.
            // The services below start only after this call and the hub start have completed.
            await AutoUpdateWindowsService.Instance.InitializeAsync(ServiceName, 60, "<auto-update-app-id>", ParadaParaAtualizacaoSolicitada);
            await WebAppHostHubSignalR.Instance.Start();
            EndpointRetaguardaStatusReplicacaoService.Instance.Start();
            Captura.ProcessarXmlUploadService.Instance.Start();
            Captura.EnvioXmlDownloadService.Instance.Start();
            Captura.RecebimentoUploadXmlService.Instance.Start();
        }

        /// <summary>
        /// Stop waits for this task, so the update service is terminated and the hosts are disposed
        /// before it reports success, and their errors reach Topshelf.
        /// </summary>
        private async System.Threading.Tasks.Task EndWork()
        {
            cancelSource.Cancel();
            await AutoUpdateWindowsService.Instance.TerminateAsync();
            WebAppHostHubSignalR.Instance.Stop();
            WindowsServiceServerRetaguardaHostIPC.Instance.Stop();
        }

        void ParadaParaAtualizacaoSolicitada()
        {
            // Topshelf answers this request by calling Stop, which waits for EndWork.
            StartHostControl.Stop();
        }
    }
}
