/*
 * WCF duplex contract for controlling the Windows service, reading or replacing its configuration,
 * querying hub state and TCP port, and testing database connections; the service pushes hub-state
 * and client-connection changes back through the callback interface.
 */
using WindowsUI_WindowsService_SharedServer.IPC.DTO;
using System;
using System.ServiceModel;
using LogServiceLibrary;
using WCF_IPC_Library;

namespace WindowsUI_WindowsService_SharedServer.IPC {
#region Interfaces Comum
    /// <summary>
    /// SessionMode.Required rejects bindings without sessions, and the duplex callback channel
    /// depends on that session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IServiceRetaguardaIPC_CallBack))]
    public interface IServiceRetaguardaIPC : IServiceIPCRegistravel
    {
        [OperationContract]
        void StopWindowsService();
        [OperationContract]
        void RestartWindowsService();
        [OperationContract]
        ServiceRetaguardaConfig GetCurrentConfig();
        [OperationContract]
        bool SetCurrentConfig(ServiceRetaguardaConfig NewConfig, out string Result);
        [OperationContract]
        HubState GetCurrentHubState();
        [OperationContract]
        int GetCurrentPortTCP();
        [OperationContract]
        Tuple<bool, string> TestDataBaseConnection(string InstanceName, bool WindowsAuthentication, string User, string Password, string Catalog);
       
    }
#endregion

#region Interfaces de Callback

   public interface IServiceRetaguardaIPC_CallBack
    {
        /// <summary>
        /// One-way, so the service sends notifications without waiting for any client reply.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void HubStateChanged(HubState newState);
        [OperationContract(IsOneWay = true)]
        void ClientConnectionStateChanged(String NomeClient);
    }
       #endregion
}
