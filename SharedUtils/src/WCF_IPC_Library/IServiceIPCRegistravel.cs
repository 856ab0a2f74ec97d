using System.ServiceModel;

namespace WCF_IPC_Library
{
    /// <summary>
    /// Operações de registro dos clientes IPC, para que o serviço possa chamá-los de volta (callback).
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IServiceIPCRegistravel
    {
        [OperationContract]
        void RegistrarClient(string NomeClient);
        [OperationContract]
        void CancelarRegistroClient();
    }
}
