using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using LogServiceLibrary;

namespace WCF_IPC_Library
{
    /// <summary>
    /// Base do serviço IPC: guarda o canal de callback de cada cliente registrado.
    /// </summary>
    public abstract class WCFServiceIPCRegistravel<TCallback> : IServiceIPCRegistravel
    {
        private readonly ConcurrentDictionary<TCallback, string> ClientsRegistrados = new ConcurrentDictionary<TCallback, string>();

        public void RegistrarClient(string NomeClient)
        {
            ClientsRegistrados[OperationContext.Current.GetCallbackChannel<TCallback>()] = NomeClient;
        }

        public void CancelarRegistroClient()
        {
            string nome;
            ClientsRegistrados.TryRemove(OperationContext.Current.GetCallbackChannel<TCallback>(), out nome);
        }

        /// <summary>
        /// Chama todos os clientes registrados; um cliente cujo canal falhar deixa de ser chamado.
        /// </summary>
        protected void InvokeInAllClients(Action<TCallback> acao)
        {
            foreach (var client in ClientsRegistrados)
            {
                try
                {
                    acao(client.Key);
                }
                catch (Exception ex)
                {
                    string nome;
                    ClientsRegistrados.TryRemove(client.Key, out nome);
                    LogHelper.Log(LogHelper.LogTarget.LogBothEventLogAndFile, "Cliente IPC " + client.Value + " removido após falha:" + Environment.NewLine + ex.Message, LogHelper.LogType.Warning);
                }
            }
        }
    }
}
