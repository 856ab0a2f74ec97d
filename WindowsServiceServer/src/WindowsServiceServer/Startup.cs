using System.ComponentModel.Design;
using Owin;
using Microsoft.Owin.Hosting;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Cors;
using Microsoft.AspNet.SignalR.Hubs;
using WindowsServiceServer.Hubs;

namespace WindowsServiceServer
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // The module is added to the global pipeline, so it applies to every hub in the
            // process.
            GlobalHost.HubPipeline.AddModule(new SynchHubPipeLineModule());

            // Hubs are reached under /signalr on the OWIN base address.
            app.Map("/signalr", map =>
            {
                // Setup the CORS middleware to run before SignalR.
                // By default this will allow all origins. You can 
                // configure the set of origins and/or http verbs by
                // providing a cors options with a different policy.
                map.UseCors(CorsOptions.AllowAll);

                var hubConfiguration = new HubConfiguration
                {
                    // Enable detailed hub error
                    EnableDetailedErrors = true
                };

                // Detailed errors send exception messages to connected clients.
                map.RunSignalR(hubConfiguration);
            });
        }
    }
}
