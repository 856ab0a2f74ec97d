/*
 * WCF endpoint for the configuration window, served over the named pipe opened by
 * WindowsServiceServerRetaguardaHostIPC. Its constructor subscribes to the hub's Up changes and to
 * the IPC host's client-state event. Each of these events is relayed through InvokeInAllClients as
 * a callback to the registered UI clients. Queries read live state from the SignalR host
 * singleton, and the database test delegates to the shared utilities.
 */
using System;
using System.Linq;
using System.ServiceModel;
using WindowsUI_WindowsService_SharedServer.IPC.DTO;
using SharedWindowsServicesUtilities;
using WindowsUI_WindowsService_SharedServer.IPC;

namespace WindowsServiceServer
{
    /// <summary>
    /// Classe que expõe métodos do Serviço WCF que abre IPC com a Janela de Configuração
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class ServiceRetaguardaIPC_Implementation : WCF_IPC_Library.WCFServiceIPCRegistravel<IServiceRetaguardaIPC_CallBack>, IServiceRetaguardaIPC
    {
        /// <summary>
        /// Built by StartHost. With InstanceContextMode.Single, WCF uses this one object for every
        /// call, and the singletons' events keep a reference to it through these handlers.
        /// </summary>
        internal ServiceRetaguardaIPC_Implementation()
        {
            WebAppHostHubSignalR.Instance.OnUpChanged += WebAppHostHubSignalR_OnUpChanged;
            WindowsServiceServerRetaguardaHostIPC.Instance.OnClientStateChanged += WindowsServiceServerRetaguardaHostIPC_OnClientStateChanged;
        }

        void WindowsServiceServerRetaguardaHostIPC_OnClientStateChanged(string obj)
        {
            this.InvokeInAllClients(x => x.ClientConnectionStateChanged(obj));
        }

        void WebAppHostHubSignalR_OnUpChanged(bool obj)
        {
            this.InvokeInAllClients(x => x.HubStateChanged(ConvertBoolToHubState(obj)));
        }

        #region IServiceRetaguardaIPC Members

        public ServiceRetaguardaConfig GetCurrentConfig()
        {
            throw new NotSupportedException();
        }

        public HubState GetCurrentHubState()
        {
            // Reflects the Up flag, which turns true only after the OWIN host has started and
            // false again on Stop.
            return ConvertBoolToHubState(WebAppHostHubSignalR.Instance.Up);
        }

        public void RestartWindowsService()
        {
            throw new NotSupportedException();
        }

        public bool SetCurrentConfig(ServiceRetaguardaConfig NewConfig, out string Result)
        {
            throw new NotSupportedException();
        }

        public void StopWindowsService()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IServiceRetaguardaIPC Members


        public Tuple<bool, string> TestDataBaseConnection(string InstanceName, bool WindowsAuthentication, string User, string Password, string Catalog)
        {
            // Resolves to the shared utilities class, since this file imports
            // SharedWindowsServicesUtilities and not the Util namespace. Its tuple is returned
            // unchanged.
            return Utilitarios.TestaConexaoSQLServer(InstanceName, WindowsAuthentication, User, Password, Catalog);
        }

        #endregion

        public int GetCurrentPortTCP()
        {
            // Stays zero until UpWebApp has read the configured port.
            return WebAppHostHubSignalR.Instance.PortHub;
        }

        private static HubState ConvertBoolToHubState(bool Up)
        {
            return Up ? HubState.Online : HubState.Offline;
        }
    }
}
