/*
 * Lists the three states a hub can report, including Desconhecido.
 */
namespace WindowsUI_WindowsService_SharedServer.IPC.DTO
{
    public enum HubState
    {
        Desconhecido,
        Online,
        Offline
    }
}
