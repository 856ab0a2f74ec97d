using LogServiceLibrary;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WCF_IPC_Library
{
    public class HostWCF_ServiceIPCBase<TServiceServer, TServiceCallback> : InitializableLifeCycleObject, System.ComponentModel.INotifyPropertyChanged where TServiceServer : IServiceIPCRegistravel
    {
        /// <summary>
        /// Timer para tentar reconectar ou criar o Server WCF
        /// </summary>
        private System.Timers.Timer ReconnectTimer;

        /// <summary>
        /// Variável interna para guardar a referência do SERVER WCF
        /// </summary>
        private TServiceServer serverImplementation;

        /// <summary>
        /// String de nome do NamedPipe para Comunicação IPC
        /// </summary>
        private string nomeNamedPipe;

        /// <summary>
        /// Endereço Base de Rede para a criação de um host IPC do Tipo "net.pipe://localhost"
        /// </summary>
        private const string baseAddress = "net.pipe://localhost";

        /// <summary>
        /// Host IPC
        /// </summary>
        private System.ServiceModel.ServiceHost hostIPC;
        #region Constructor
        public HostWCF_ServiceIPCBase()
        {
            // One-shot timer. The host opens 1 second after Initialize, on a timer thread.
            ReconnectTimer = new System.Timers.Timer(1000);
            ReconnectTimer.AutoReset = false;
            ReconnectTimer.Elapsed += ReconnectTimer_Elapsed;
        }
        #endregion Constructor

        private void ReconnectTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ReconnectTimer.Stop();

            try
            {
                StartWCF_IPCHost();
            }
            catch (Exception ex)
            {
                // The timer would discard the exception, e.g. from building the host or its endpoint.
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Não foi possível criar Host IPC(" + nomeNamedPipe + ")." + Environment.NewLine + ex.Message, LogHelper.LogType.Error);
            }
        }

        #region Host WCF IPC

        /// <summary>
        /// Inicializa o servidor WCF para responder a requisições na porta IPC(Inter Process Comunication) usando WCF com bynding de net.pipe
        /// </summary>
        public async void Initialize(TServiceServer ServerImplementation, string NomeNamedPipe)
        {
            // Guarda a referência do Server WCF no registratário local desta classe
            serverImplementation = ServerImplementation;

            //Guarda o nome do NamedPipe que será o "End Point"
            nomeNamedPipe = NomeNamedPipe;

            // Started before the base check, so opening does not depend on this method returning.
            ReconnectTimer.Start();

            base.Initialize();
        }

        public void Terminate()
        {
            // Stops pending retries before the host is closed.
            ReconnectTimer.Stop();

            base.Terminate();

            // Null when the timer has not fired yet.
            if (hostIPC != null)
            {
                hostIPC.Close();
            }
        }

        private void StartWCF_IPCHost()
        {
            // Salva o Endereço de Rede IPC
            string address = baseAddress + "/" + nomeNamedPipe;

            // Handlers are removed from the previous host so its late events do not trigger
            // another rebuild.
            if (hostIPC != null)
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Recriando Host IPC(" + nomeNamedPipe + ").", LogHelper.LogType.Warning);

                hostIPC.Closing -= HostIPC_Closing;
                hostIPC.Faulted -= HostIPC_Faulted;
                // Releases the pipe address of a host that is still open, as after a second Initialize.
                hostIPC.Abort();
                hostIPC = null;
            }

            // Passing an instance makes it a singleton host. WCF requires
            // InstanceContextMode.Single on that service type.
            hostIPC = new System.ServiceModel.ServiceHost(serverImplementation, new Uri(address));

            hostIPC.AddServiceEndpoint(typeof(TServiceServer), new System.ServiceModel.NetNamedPipeBinding(), address);

            // Inclui um comportamento de depuração para retornar os detalhes da exceção no lado do cliente 
            hostIPC.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
            // Removed first because the behavior collection is keyed by type and rejects a
            // duplicate. Exception details are sent to clients inside faults.
            hostIPC.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior { IncludeExceptionDetailInFaults = true });

            // Adicione um manipulador de eventos ao evento de estado do canal IPC
            hostIPC.Closed += HostIPC_Closed;
            hostIPC.Closing += HostIPC_Closing;
            hostIPC.Faulted += HostIPC_Faulted;

            string ql = Environment.NewLine;

            // Abre o In-Process Comunication ServiceHost para que os Clientes possam utilizar o Canal
            // WCF para uma comunicação bilateral
            try
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Abrindo Host do IPC(" + nomeNamedPipe + ").", LogHelper.LogType.Info);
                // Exceptions here are only logged. A retry happens only through the Faulted
                // handler.
                hostIPC.Open();
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Host do IPC (" + nomeNamedPipe + ") aberto com Sucesso.", LogHelper.LogType.Info);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Abertura do Host IPC(" + nomeNamedPipe + ") rejeitada:" + ql + ex.Message, LogHelper.LogType.Error);
            }
            catch (TimeoutException ex)
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Tempo Excedido para a abertura do Host IPC(" + nomeNamedPipe + ")." + ql + ex.Message, LogHelper.LogType.Error);
            }
            catch (Exception ex)
            {
                LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Não foi possível abrir Host IPC(" + nomeNamedPipe + ")." + ql + ex.Message, LogHelper.LogType.Error);
            }
        }

        private void HostIPC_Closed(object sender, EventArgs e)
        {
            LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Host IPC (" + nomeNamedPipe + ") fechado", LogHelper.LogType.Info);
        }
        private void HostIPC_Faulted(object sender, EventArgs e)
        {
            ReconnectTimer.Stop();

            LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Host IPC (" + nomeNamedPipe + ")parado devido a Falha (Faulted).", LogHelper.LogType.Error);
            // Aborts the faulted host so the pipe address is released before the rebuild.
            hostIPC.Abort();

            // After Terminate the host is not rebuilt.
            if (Terminated)
                return;

            // Rebuild 5 seconds after the fault.
            ReconnectTimer.Interval = 5000;
            ReconnectTimer.Start();
        }
        private void HostIPC_Closing(object sender, EventArgs e)
        {
            LogHelper.Log(LogServiceLibrary.LogHelper.LogTarget.LogBothEventLogAndFile, "Fechando Host IPC (" + nomeNamedPipe + ").", LogHelper.LogType.Info);
        }
        #endregion Host WCF IPC

        #region AsynchronousOperations
        private Task StartWCF_IPCHostAsync()
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => StartWCF_IPCHost());
        }

        /// <summary>
        /// Completes when Initialize returns. The host opens about 1 second later.
        /// </summary>
        public Task InitializeAsync(TServiceServer ServerImplementation, string NomeNamedPipe)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => Initialize(ServerImplementation, NomeNamedPipe));
        }

        public Task TerminateAsync()
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() => Terminate());
        }

        #endregion AsynchronousOperations

        #region NotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        #endregion NotifyPropertyChanged
    }
}
