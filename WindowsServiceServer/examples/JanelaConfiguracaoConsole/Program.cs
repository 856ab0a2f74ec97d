using System;
using WCF_IPC_Library;
using WindowsUI_WindowsService_SharedServer.IPC;
using WindowsUI_WindowsService_SharedServer.IPC.DTO;

namespace JanelaConfiguracaoConsole
{
    /// <summary>
    /// Exemplo da biblioteca WCF_IPC_Library: a janela de configuração em modo console. Conecta ao serviço,
    /// mostra o estado do Hub, a porta e um teste de conexão com a base de dados, e os callbacks recebidos.
    /// Uso: JanelaConfiguracaoConsole.exe servidor usuario senha banco (somente Windows).
    /// </summary>
    class Program : ClientIPCWindowsServiceBase<IServiceRetaguardaIPC, IServiceRetaguardaIPC_CallBack>, IServiceRetaguardaIPC_CallBack
    {
        Program(string[] args)
        {
            Aberto += (sender, e) =>
            {
                Console.WriteLine("Estado do Hub: " + PipeProxy.GetCurrentHubState());
                Console.WriteLine("Porta TCP: " + PipeProxy.GetCurrentPortTCP());
                var teste = PipeProxy.TestDataBaseConnection(args[0], false, args[1], args[2], args[3]);
                Console.WriteLine("Conexão com a base de dados: " + teste.Item1 + " " + teste.Item2);
            };
        }

        public void HubStateChanged(HubState newState)
        {
            Console.WriteLine("Callback - Estado do Hub: " + newState);
        }

        public void ClientConnectionStateChanged(string NomeClient)
        {
            Console.WriteLine("Callback - " + NomeClient);
        }

        static void Main(string[] args)
        {
            var janela = new Program(args);
            janela.Initialize(ConstantesIPC.NomeWindowsService, "JanelaConfiguracaoConsole", janela, ConstantesIPC.NomeNamedPipe);
            Console.WriteLine("Conectando ao serviço " + ConstantesIPC.NomeWindowsService + ". Enter encerra.");
            Console.ReadLine();
            janela.Terminate();
        }
    }
}
