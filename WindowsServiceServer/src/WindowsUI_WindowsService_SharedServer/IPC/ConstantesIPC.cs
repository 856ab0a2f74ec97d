/*
 * Shared names for the Windows service, its WCF named pipe and the relative path to the service
 * configuration file.
 */
using System;

namespace WindowsUI_WindowsService_SharedServer.IPC
{
    public static class ConstantesIPC
    {
        /// <summary>
        /// WCF NamePipe channel names
        /// </summary>
        public const String NomeWindowsService = "SelnerelSyncServerService";
        public const String NomeNamedPipe = "SelnerelSyncWCFServiceRetaguardaIPC";
        public const String NomeArquivoConfiguracaoServico = @"..\Service\ServerSynchService.config";
    }
}
