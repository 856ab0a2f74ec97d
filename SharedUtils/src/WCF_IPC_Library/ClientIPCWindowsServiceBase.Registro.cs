using System.Threading.Tasks;

namespace WCF_IPC_Library
{
    public partial class ClientIPCWindowsServiceBase<TServiceServer, TServiceCallBack>
    {
        /// <summary>
        /// Registra este cliente no serviço, que passa a chamá-lo de volta (callback).
        /// </summary>
        private Task RegistrarClientAsync()
        {
            return Task.Factory.StartNew(() => PipeProxy.RegistrarClient(nomeExecutavelClient));
        }

        private Task CancelarRegistroClientAsync()
        {
            return Task.Factory.StartNew(() => PipeProxy.CancelarRegistroClient());
        }
    }
}
