/*
 * Derives from HubPipelineModule without overriding anything, so it keeps the default pipeline
 * behavior.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace WindowsServiceServer.Hubs
{
    public class SynchHubPipeLineModule : HubPipelineModule
    {
    }
}
