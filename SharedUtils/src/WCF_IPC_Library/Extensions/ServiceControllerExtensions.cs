using System.Linq;
using System.ServiceProcess;

namespace WCF_IPC_Library.Extensions
{
    public static class ServiceControllerExtensions
    {
        /// <summary>
        /// Verifica se o Windows Service de nome informado está instalado.
        /// </summary>
        public static bool Instalado(this ServiceController controller, string NomeServico)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName == NomeServico);
        }

        /// <summary>
        /// Status atual do serviço, lido novamente do gerenciador de serviços.
        /// </summary>
        public static ServiceControllerStatus RefreshedStatus(this ServiceController controller)
        {
            controller.Refresh();
            return controller.Status;
        }
    }
}
