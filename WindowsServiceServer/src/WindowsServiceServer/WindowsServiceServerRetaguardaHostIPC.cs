/*
 * Singleton that owns the WCF named-pipe host for the configuration window. StartHost creates the
 * service implementation and passes it, with the pipe name from ConstantesIPC, to the base class.
 * Stop terminates the base host. BroadcastToUI_ClientStateChanged raises OnClientStateChanged,
 * which the implementation forwards to the UI clients.
 */
using System;
using WindowsUI_WindowsService_SharedServer.IPC;

namespace WindowsServiceServer
{
    public sealed class WindowsServiceServerRetaguardaHostIPC : WCF_IPC_Library.HostWCF_ServiceIPCBase<IServiceRetaguardaIPC, IServiceRetaguardaIPC_CallBack>
    {
        private class Nested
        {
            internal static readonly WindowsServiceServerRetaguardaHostIPC instance = new WindowsServiceServerRetaguardaHostIPC();
        }

        private WindowsServiceServerRetaguardaHostIPC()
        {
        }

        public static WindowsServiceServerRetaguardaHostIPC Instance
        {
            get
            {
                return Nested.instance;
            }
        }
        /// <summary>
        /// Calls the base method directly, because this class hides InitializeAsync with a version
        /// that throws. Each call builds a new implementation object.
        /// </summary>
        internal void StartHost()
        {
            base.InitializeAsync(new ServiceRetaguardaIPC_Implementation(), ConstantesIPC.NomeNamedPipe);
        }

        internal void Stop()
        {
            base.Terminate();
        }

        #region HostWCF_ServiceIPCBase Members

        /// <summary>
        /// These new members only hide the base ones. A call through a reference typed as the base
        /// class still reaches the base method, so only callers using this type are steered to
        /// StartHost and Stop.
        /// </summary>
        public new void Terminate()
        {
            throw new InvalidOperationException("Não é possível executar Terminate() Diretamente, utiliza o método Stop().");
        }

        public new void Initialize(IServiceRetaguardaIPC ServerImplementation, string NomeNamedPipe)
        {
            throw new InvalidOperationException("Não é possível executar Initialize() Diretamente, utiliza o método StartHost().");
        }

        public new void InitializeAsync(IServiceRetaguardaIPC ServerImplementation, string NomeNamedPipe)
        {

            throw new InvalidOperationException("Não é possível executar InitializeAsync() Diretamente, utiliza o método StartHost().");
        }

        #endregion
        public void BroadcastToUI_ClientStateChanged(string Message)
        {
            // Raises the event only when a handler is attached, so a broadcast before the
            // implementation exists does nothing.
            if (OnClientStateChanged != null)
                OnClientStateChanged(Message);
        }

        public event Action<string> OnClientStateChanged;
    }
}
