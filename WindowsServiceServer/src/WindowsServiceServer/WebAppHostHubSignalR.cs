/*
 * Singleton that hosts the SignalR endpoint in a self-hosted OWIN web app configured by Startup.
 * The port and address come from the ServidorWeb section of ServerService.ServiceConfig. Start
 * runs the set-up on a worker task and Stop disposes the host. The Up flag tracks whether the host
 * is running and raises OnUpChanged on each change, which ServiceRetaguardaIPC_Implementation
 * relays to the configuration window.
 */
namespace WindowsServiceServer
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR;
    using Microsoft.Owin.Cors;
    using Microsoft.Owin.Hosting;
    using Owin;
    using LogServiceLibrary;
    using WindowsServiceServer.Util;
    
    internal sealed class WebAppHostHubSignalR
    {
        /// <summary>
        /// Holds the single instance, which the CLR creates once through this nested class's static
        /// initializer.
        /// </summary>
        private class Nested
        {
            internal static readonly WebAppHostHubSignalR instance = new WebAppHostHubSignalR();
        }

        private IDisposable _webApphost;
        private bool up;
        private int portHub;

        WebAppHostHubSignalR()
        {
        }

        public static WebAppHostHubSignalR Instance 
        { 
            get
            {
                return Nested.instance;
            }
        }

        public bool Up
        {
            get { return up; }
            private set
            {
                // The event is raised only on a real change, so a repeated Stop, or a Stop before
                // any Start, notifies nobody.
                if (value != up)
                {
                    up = value;
                    OnUpChanged?.Invoke(up);
                }
            }
        }
        /// <summary>
        /// Porta que o o Hub esta ouvindo
        /// </summary>
        public int PortHub { get => portHub; set => portHub = value; }
        public IDisposable WebApphost { get => _webApphost; set => _webApphost = value; }

        public Task Start()
        {
            // Runs UpWebApp off the caller's thread. An exception thrown there is stored in the
            // returned task and rethrown where InitWork awaits it.
            return Task.Factory.StartNew(() =>
            {
                UpWebApp();
            });
        }

        /// <summary>
        /// Does nothing to the host if Start never finished, since WebApphost stays null.
        /// </summary>
        public void Stop()
        {
            WebApphost?.Dispose();
            Up = false;
        }

        private void UpWebApp()
        {
            LogHelper.Log(LogHelper.LogTarget.Ambos, "Lendo Configurações para Inicio do Servidor Web.", LogHelper.LogType.Trace);
            PortHub = ServerService.ServiceConfig.Configs["ServidorWeb"].GetInt("Porta");
            string port = PortHub.ToString();
            string endereco = string.Empty;

            // Detection is on when the key is missing. If no IPv4 address is found, the host falls
            // back to '*', meaning all addresses.
            if (ServerService.ServiceConfig.Configs["ServidorWeb"].GetBoolean("DetectarIPAutomaticamente", true))
            {
                if (!Utilitarios.GetLocalIPAddress(out endereco))
                {
                    LogHelper.Log(LogHelper.LogTarget.Ambos, "Não foi possível detectar o IP Servidor Web, o endereço '*' foi utilizado.", LogHelper.LogType.Alerta);
                    endereco = "*";
                }
            }
            else
            {
                endereco = ServerService.ServiceConfig.Configs["ServidorWeb"].GetString("EnderecoOuIP", "*");
            }

            string baseAddress = "http://" + endereco + ":" + port;
            LogHelper.Log(LogHelper.LogTarget.Ambos, "Iniciando Servidor Web.", LogHelper.LogType.Trace);

            // Start OWIN host 
            WebApphost = WebApp.Start<Startup>(url: baseAddress);
            // Set only after WebApp.Start returns, so a failed start leaves Up false and
            // WebApphost null.
            Up = true;
            Console.WriteLine("Serviço 'ouvindo' no endereço {0}", baseAddress);
            LogHelper.Log(LogHelper.LogTarget.Ambos, string.Format("Serviço 'ouvindo' no endereço {0}", baseAddress), LogHelper.LogType.Trace);
        }

        public event Action<bool> OnUpChanged;
    }
}
