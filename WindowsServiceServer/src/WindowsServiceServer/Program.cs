/*
 * Entry point that hands the process to Topshelf, which runs ServerService either as a Windows
 * service or from the console. Topshelf builds one ServerService and forwards start and stop to
 * its Start and Stop, whose boolean results tell the host whether the change succeeded. Install
 * hooks create the event log source before installation. After installation they write default
 * settings to the configuration file and try to start the new service.
 */
namespace WindowsServiceServer
{
    using System;
    using LogServiceLibrary;
    using SharedUtils;
    using SharedWindowsServicesUtilities;
    using Topshelf;
    using Topshelf.ServiceConfigurators;
    using WindowsServiceServer.Util;

    internal class Program
    {
        /// <summary>
        /// Shared by ServerService, the event log source and the controller in AfterInstall, so the
        /// installed name, the log source and the controller lookup stay the same.
        /// </summary>
        public static string ServiceName = "SelnerelSyncServerService";
        public static string LogName = "Selnerel";

        static void Main(string[] args)
        {
            var DisplayNomeServico = "Selnerel Synchronization Server Service";
            var DescricaoServico = "Serviço de que possibilita sincronização de dados com Retaguarda Selnerel";
            var NomeServico = ServiceName;

            // Set here as well as in ServerService.Start, because the install hooks and
            // OnException never run Start but still log under these names.
            LogHelper.AppName = Program.ServiceName;
            LogHelper.LogName = Program.LogName;

            HostFactory.Run(configurator =>
            {
                configurator.Service<ServerService>((ServiceConfigurator<ServerService> service) =>
                {
                    service.ConstructUsing(factory =>
                    {
                        return new ServerService();
                    });

                    service.WhenStarted((ServerService servico, HostControl hostControl) =>
                    {
                        return servico.Start(hostControl);
                    });

                    service.WhenStopped((ServerService servico, HostControl hostControl) => servico.Stop(hostControl));
                });

                configurator.RunAsLocalSystem();

                configurator.SetDisplayName(DisplayNomeServico);
                configurator.SetDescription(DescricaoServico);
                configurator.SetServiceName(NomeServico);
                configurator.DependsOnEventLog();
                configurator.OnException(ex =>
                {
                    LogHelper.Log(LogHelper.LogTarget.Ambos, "Erro Fatal Inesperado." + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException, LogHelper.LogType.Erro);
                });
                // Recovery applies only when the process crashes, not on a normal stop. Topshelf
                // takes the RestartService argument in minutes, so each of the two restart actions
                // waits one minute.
                configurator.EnableServiceRecovery(c =>
                {
                    c.OnCrashOnly();
                    c.RestartService(1);
                    c.RestartService(1);
                    c.SetResetPeriod(0);
                });
                configurator.BeforeInstall(() => EventLogHelper.CreateEventLogSource(Program.ServiceName, Program.LogName));
                configurator.AfterInstall(() =>
                {
                    XmlConfigHelperRetaguarda.SetConfigFileDefaultValues();
                    // Any failure to start is swallowed, so the installation itself is not
                    // reported as failed.
                    using (var controller = new System.ServiceProcess.ServiceController(Program.ServiceName))
                    try
                    {
                        controller.Start();
                    }
                    catch { }
                });
            });
        }
    }
}
