/*
 * Fills in missing settings in the service's XML configuration file and saves it, creating the
 * file when it is absent. Keys already present keep their values, so this can run at install time
 * and on every Start without overwriting settings changed later.
 */
namespace WindowsServiceServer.Util
{
    using System.IO;
    using Nini.Config;
    using SharedWindowsServicesUtilities;

    internal static class XmlConfigHelperRetaguarda
    {

        public static void SetConfigFileDefaultValues()
        {
            // GetFullPath resolves the '..' so the path points to the Service folder beside the
            // service directory. This is the same file ServerService.Start loads.
            string file = Path.GetFullPath(Path.Combine(SharedWindowsServicesUtilities.Utilitarios.ServiceDirectory(), "..\\Service", "ServerSynchService.config"));
            var fileInfo = new FileInfo(file);

            XmlConfigSource xmlConfig;

            if (!fileInfo.Exists)
                xmlConfig = new XmlConfigSource();
            else
                xmlConfig = new XmlConfigSource(file);

            // Each section and each key is added only when missing.
            IConfig Serviço = xmlConfig.Configs["RetaguardaSQLServer"];
            if (Serviço == null)
                Serviço = xmlConfig.AddConfig("RetaguardaSQLServer");
            if (Serviço.Get("Server") == null)
                Serviço.Set("Server", ".");
            if (Serviço.Get("Database") == null)
                Serviço.Set("Database", "VELVATIX_EMPRESA_DADOS");
            if (Serviço.Get("WindowsAuthentication") == null)
                Serviço.Set("WindowsAuthentication", true);
            if (Serviço.Get("User") == null)
                Serviço.Set("User", "sa");
            if (Serviço.Get("Password") == null)
                Serviço.Set("Password", "<password>");

            IConfig servidorWeb = xmlConfig.Configs["ServidorWeb"];
            if (servidorWeb == null)
                servidorWeb = xmlConfig.AddConfig("ServidorWeb");
            if (servidorWeb.Get("Porta") == null)
                servidorWeb.Set("Porta", 8088);
            if (servidorWeb.Get("DetectarIPAutomaticamente") == null)
                servidorWeb.Set("DetectarIPAutomaticamente", true);
            if (servidorWeb.Get("EnderecoOuIP") == null)
                servidorWeb.Set("EnderecoOuIP", "*");

            // When the file did not exist, this writes a new file that contains only these
            // defaults.
            xmlConfig.Save(file);
        }
    }
}
