using System;
using System.Threading.Tasks;
using WCF_IPC_Library.Extensions;

namespace WCF_IPC_Library
{
    public partial class ClientIPCWindowsServiceBase<TServiceServer, TServiceCallBack> : InitializableLifeCycleObject , System.ComponentModel.INotifyPropertyChanged where TServiceServer : IServiceIPCRegistravel
    {
        /// <summary>
        /// String de nome do NamedPipe para Comunicação IPC
        /// </summary>
        private string nomeNamedPipe;
        /// <summary>
        /// Propriedade que retorna o nome do Executável Cliente associado a essa comunicação IPC
        /// </summary>
        private string nomeExecutavelClient;

        /// <summary>
        /// String do nome do Windows Service associado a esse cliente
        /// </summary>
        private string nomeWindowsService;

        /// <summary>
        /// Handed to the DuplexChannelFactory. It receives the calls the service makes back to this
        /// client.
        /// </summary>
        private TServiceCallBack callbackimple;

        /// <summary>
        /// Controlador do Windows Service NOVO método de checar se o service está rodando e abilitado
        /// </summary>
        private System.ServiceProcess.ServiceController _serviceController;

        /// <summary>
        /// Replaced with a new channel after every fault. Event handlers move with it.
        /// </summary>
        private TServiceServer pipeProxy;
        private System.ServiceModel.ChannelFactory<TServiceServer> pipeFactory;

        /// <summary>
        /// Variável para realizar a reconexão automática atraves da Interface IPC(Inter-Process. Comunication)
        /// </summary>
        private System.Timers.Timer IPCReconnectTimer;

        #region Events Declarations
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected event EventHandler Abrindo;
        protected event EventHandler Falta;
        protected event EventHandler Fechando;
        protected event EventHandler Fechado;
        protected event EventHandler Aberto;
        #endregion

        #region Constructors
        protected ClientIPCWindowsServiceBase()
        {
            // One-shot timer (AutoReset false). Each handler restarts it explicitly. The first
            // attempt runs 1 second after Initialize, and retries run every 5 seconds.
            IPCReconnectTimer = new System.Timers.Timer(1000);
            IPCReconnectTimer.Elapsed += IPCReconnectTimer_Elapsed;
            IPCReconnectTimer.AutoReset = false;
        }
        #endregion

        #region Enviroment Controller

        /// <summary>
        /// Variável para controlar o cliente em relação a sua conexão IPC 
        /// </summary>
        private IPCClientConnectionState _windowsServiceIPCConnection_CurrentState;

        /// <summary>
        /// Propriedade que controla as ações que devem ser feitas
        /// quando o estado de IPC é alterado
        /// </summary>
        public IPCClientConnectionState WindowsServiceIPCConnection_CurrentState
        {
            get
            {
                return _windowsServiceIPCConnection_CurrentState;
            }
            set
            {
                // Assigning the current state again does nothing: no notification and no log
                // entry.
                if (_windowsServiceIPCConnection_CurrentState != value)
                {
                    // Built before the assignment so it still holds the old state, e.g.
                    // "...de:Conectando para:Conectado".
                    string mens = "Status de Conexão com Serviço do Windows Alterado de:" + _windowsServiceIPCConnection_CurrentState.ToString() + " para:" + value.ToString();

                    //Atribui o algor no campo
                    _windowsServiceIPCConnection_CurrentState = value;

                    //Notifica que a propriedade Alterou ...
                    // Caso o "binding" esteja associado a algum controle, ele deve Automáticamente atulizar
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(SharedUtils.ReflectionHelpers.GetPropertyName(() => WindowsServiceIPCConnection_CurrentState)));

                    // Logged only after listeners have been notified.
                    LogServiceLibrary.LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, mens, LogServiceLibrary.LogHelper.LogType.Info);
                }
            }
        }
        #endregion

        protected TServiceServer PipeProxy
        {
            get
            {
                return pipeProxy;
            }

            private set
            {
                pipeProxy = value;
            }
        }

        #region Initialization and Termination

        /// <summary>
        /// The base Initialize at the end is what rejects a second call or a call after Terminate.
        /// </summary>
        public void Initialize(string NomeWindowsService, string NomeExecutavelClient, TServiceCallBack callbackImplementation, string NomeNamedPipe)
        {
            // Salva o Callback de Implementação da Interface serviço
            callbackimple = callbackImplementation;

            nomeExecutavelClient = NomeExecutavelClient;

            nomeWindowsService = NomeWindowsService;

            nomeNamedPipe = NomeNamedPipe;

            LogServiceLibrary.LogHelper.AppName = NomeExecutavelClient;
            LogServiceLibrary.LogHelper.LogName = "Selnerel";

            //Inicializa o serviço de Controle do Windows Service
            _serviceController = new System.ServiceProcess.ServiceController(nomeWindowsService);

            //Cria o binding WCF com o Server
            CriaCanalComunicacaoServico();

            // Infome ao timer para iniciar a atividade de sincronismos depois de 1 segundo
            IPCReconnectTimer.Start();

            Initialize();
        }

        public async void Terminate()
        {
            // Sets Terminated before closing, so the Closed event raised below is ignored and no
            // reconnect is scheduled.
            base.Terminate();
            // Disposing the timer cancels a scheduled reconnect, so no channel is opened after
            // termination.
            IPCReconnectTimer.Dispose();
            _serviceController.Dispose();
            // Feche o Proxy de Conexão IPC
            if (pipeProxy != null)
            {
                System.ServiceModel.IClientChannel channelChecker = (System.ServiceModel.IClientChannel)PipeProxy;
                // Only an Opened or Opening channel is unregistered and closed. Any other channel
                // is left as it is.
                if ((channelChecker.State == System.ServiceModel.CommunicationState.Opened) || (channelChecker.State == System.ServiceModel.CommunicationState.Opening))
                {
                    try
                    {
                        // Unregisters with the service while the channel that carries this call is
                        // still open.
                        await CancelarRegistroClientAsync();

                        ((System.ServiceModel.IClientChannel)PipeProxy).Close();
                    }
                    catch (Exception)
                    {
                        //Ignora o erro pois na dúvida, já tentou fazer uma desconexão; o canal é abortado
                        ((System.ServiceModel.IClientChannel)PipeProxy).Abort();
                    }
                }
            }
            pipeFactory.Abort();
        }

        public Task InitializeAsync()
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => Initialize());
        }

        /// <summary>
        /// Terminate is async void, so this task completes at its first await, not when the close
        /// finishes.
        /// </summary>
        public Task TerminateAsync()
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => Terminate());
        }

        #endregion

        /// <summary>
        /// Timer que trata a reconexão com o servidor - Evento de Temporizador decrecido
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPCReconnectTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Paro o timer em execução
            IPCReconnectTimer.Stop();

            // Chama a função de Tentativa de Conexão
            IPCHostConnect();
        }

        /// <summary>
        /// Método que cria o binding para utilizar o IPC entre os dois processos
        /// </summary>
        private void CriaCanalComunicacaoServico()
        {
            //Aborta o Factory anterior (o canal dele já foi abortado)
            pipeFactory?.Abort();

            //buscando todos os eventos de pipeProxy.Open e Colocando na mão do Garbage Colector
            System.ServiceModel.IClientChannel procProxyChannel = (System.ServiceModel.IClientChannel)PipeProxy;
            // Null on the first call. Later, the old channel's handlers are removed so events from
            // the aborted channel no longer change state.
            if (procProxyChannel != null)
            {
                procProxyChannel.Closed -= pipeProxyClosed;
                procProxyChannel.Faulted -= PipeProxyFaulted;
                procProxyChannel.Opened -= PipeProxyOpened;
                procProxyChannel.Closing -= pipeProxyClosing;
                procProxyChannel.Opening -= pipeProxy_Opening;
                procProxyChannel = null;                
            }

            pipeFactory = new System.ServiceModel.DuplexChannelFactory<TServiceServer>(callbackimple, new System.ServiceModel.NetNamedPipeBinding() { ReceiveTimeout = new TimeSpan(24, 0, 0) }, new System.ServiceModel.EndpointAddress("net.pipe://localhost/" + nomeNamedPipe));

            //Cria um Proxy para os callback´s deste Processo
            PipeProxy = pipeFactory.CreateChannel();

            ((System.ServiceModel.IClientChannel)PipeProxy).Closed += pipeProxyClosed;

            ((System.ServiceModel.IClientChannel)PipeProxy).Faulted += PipeProxyFaulted;

            ((System.ServiceModel.IClientChannel)PipeProxy).Opened += PipeProxyOpened;

            ((System.ServiceModel.IClientChannel)PipeProxy).Closing += pipeProxyClosing;

            ((System.ServiceModel.IClientChannel)PipeProxy).Opening += pipeProxy_Opening;
        }

        /// <summary>
        /// Runs on a timer thread. A missing or stopped service schedules a retry without touching
        /// the channel. A successful Open continues in PipeProxyOpened.
        /// </summary>
        private void IPCHostConnect()
        {
            LogServiceLibrary.LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Inicio de Conexão com Windows Service de nome " + nomeWindowsService + "(" + nomeNamedPipe + ").", LogServiceLibrary.LogHelper.LogType.Info);

            WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Conectando;

            IPCClientConnectionState InitialState = IPCClientConnectionState.Indefinido;

            ResetInitialIPCConnectionStateInDebug(ref InitialState);

            // Controla a Main
            // Verifica se o Serviço está instalado no Windows
            if (_serviceController.Instalado(nomeWindowsService) == false)
            {
                // Checked before the running status, so a missing service is reported as not
                // installed.
                InitialState = IPCClientConnectionState.ServicoNaoInstalado;
            }
            else if (_serviceController.RefreshedStatus() != System.ServiceProcess.ServiceControllerStatus.Running)
            {
                InitialState = IPCClientConnectionState.ServicoNaoExecutando;
            }


            //Verifica se pode de alguma maneira continuar
            if (InitialState != IPCClientConnectionState.Indefinido)
            {
                //Atualiza o Status e Coloca o timer para executar daqui a cinco segundos na hora
                WindowsServiceIPCConnection_CurrentState = InitialState;
                // The interval stays 5 s for every later run.
                IPCReconnectTimer.Interval = 5000;
                IPCReconnectTimer.Start();

                return;
            }

            // Blocks for up to 5 seconds.
            try
            {
                //Tenta Abrir um Cliente para o IPC - Caso consiga mudar o State
                ((System.ServiceModel.IClientChannel)PipeProxy).Open(new TimeSpan(0, 0, 5));
            }
            catch (Exception e)
            {
                LogServiceLibrary.LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Erro ao Conectar ao 'Windows Service' de nome " + nomeWindowsService + "." + Environment.NewLine + e.Message, LogServiceLibrary.LogHelper.LogType.Error);

                // An Open failure takes the same path as a channel fault: abort, rebuild, retry in
                // 5 s.
                PipeProxyFaulted(null, null);

                return;
            }
        }

        /// <summary>
        /// Runs on the thread that calls Open.
        /// </summary>
        private void pipeProxy_Opening(object sender, EventArgs e)
        {
            WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Conectando;

            // Notifica a view que a conexão está abrindo
            Abrindo?.Invoke(this, e);
        }

        private void pipeProxyClosing(object sender, EventArgs e)
        {
            WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Desconectando;

            // Notifica a view que a conexão está Fechando
            Fechando?.Invoke(this, e);
        }

        /// <summary>
        /// Closing is expected after Terminate, so it is not reported.
        /// </summary>
        private void pipeProxyClosed(object sender, EventArgs e)
        {
            //Ignora esses eventos caso tenha sido o Terminate
            if (Terminated == true)
            {
                return;
            }

            // A plain close cancels any pending retry. Only the fault path schedules a reconnect.
            IPCReconnectTimer.Stop();

            WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Desconectado;

            // Notifica a view que a conexão está Fechando
            Fechado?.Invoke(this, e);
        }

        /// <summary>
        /// async void: exceptions must be caught here. The state becomes Conectado only after
        /// registration with the service succeeds.
        /// </summary>
        private async void PipeProxyOpened(object sender, EventArgs e)
        {
            // The channel is open, so no retry is needed.
            IPCReconnectTimer.Stop();

            // Colocando a minha porta IPC no Manager
            Task IPCHost = RegistrarClientAsync();

            // Espere a Execução da rotina de IPC terminar
            try
            {
                await IPCHost;
                WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Conectado;
                
                // Notifica a interface que a conexão abriu
                Aberto?.Invoke(this, e);
            }
            catch (Exception ec)
            {
                // Fecha por que algo deu errado no IPC ou na leitura
                LogServiceLibrary.LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Erro ao Registrar Cliente no WCF do 'Windows Service' de nome " + nomeWindowsService + Environment.NewLine + ec.Message, LogServiceLibrary.LogHelper.LogType.Error);

                // A failed registration is treated like a channel fault, so the open channel is
                // aborted and rebuilt.
                PipeProxyFaulted(null, null);

                // Termina a Execução
                return;
            }
        }

        /// <summary>
        /// Protected so derived classes can force a reconnect. sender and e may be null.
        /// </summary>
        protected void PipeProxyFaulted(object sender, EventArgs e)
        {
            IPCReconnectTimer.Stop();

            // Aponta o estado do IPC para falha para o culsioso
            ((System.ServiceModel.IClientChannel)PipeProxy).Abort();

            // After Terminate the channel is only aborted: no new channel and no reconnect.
            if (Terminated)
                return;

            // Abort above raises Closing and Closed on this channel, and the Closed handler stops
            // the timer. The timer is therefore restarted only at the end.
            WindowsServiceIPCConnection_CurrentState = IPCClientConnectionState.Desconectado;

            // Notifica a aplicação que rodou em falta e fechou o canal IPC
            Falta?.Invoke(this, e);

            // Reconexão - Recria o binding
            CriaCanalComunicacaoServico();

            // Retry 5 seconds after the fault.
            IPCReconnectTimer.Interval = 5000;

            // Tenta reconectar ao Server em 5 segundos
            IPCReconnectTimer.Start();
        }

        /// <summary>
        /// Esta função somente é executada em ambiente de desenvolvimento para permirtir
        /// que o nome seja encontrado
        /// </summary>
        /// <param name="InitialState"></param>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ResetInitialIPCConnectionStateInDebug(ref IPCClientConnectionState InitialState)
        {
            InitialState = IPCClientConnectionState.Indefinido;
        }

        private Task IPCHostConnectAsync()
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => IPCHostConnect());
        }
    }
}
