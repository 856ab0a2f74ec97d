// Stand-in for OWIN and Katana (Owin, Microsoft.Owin.Hosting, Microsoft.Owin.Cors; not served here),
// with only the members Startup and WebAppHostHubSignalR use: IAppBuilder.Map, UseCors and
// RunSignalR, CorsOptions.AllowAll and WebApp.Start<TStartup>(url). WebApp.Start runs the startup
// class's Configuration and serves the SignalR endpoints it set up with HttpListener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.Owin.Cors;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Map(string pathMatch, Action<IAppBuilder> configuration);

        IAppBuilder UseCors(CorsOptions options);

        void RunSignalR(HubConfiguration configuration);
    }
}

namespace Microsoft.Owin.Cors
{
    /// <summary>Only the allow-everything policy: any origin, method and header, with credentials.</summary>
    public sealed class CorsOptions
    {
        private CorsOptions()
        {
        }

        public static CorsOptions AllowAll { get; } = new CorsOptions();
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Creates TStartup, calls its Configuration(IAppBuilder) and listens on url (e.g.
        /// "http://127.0.0.1:8088" or "http://*:8088"). Disposing the result stops listening.
        /// </summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var endpoints = new List<HubDispatcher>();
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                .Invoke(startup, new object[] { new AppBuilder("", null, endpoints) });
            return new SelfHost(url, endpoints);
        }
    }

    internal sealed class AppBuilder : IAppBuilder
    {
        private readonly string _path;
        private readonly List<HubDispatcher> _endpoints;
        private CorsOptions _cors;

        public AppBuilder(string path, CorsOptions cors, List<HubDispatcher> endpoints)
        {
            _path = path;
            _cors = cors;
            _endpoints = endpoints;
        }

        public IAppBuilder Map(string pathMatch, Action<IAppBuilder> configuration)
        {
            configuration(new AppBuilder(_path + pathMatch.TrimEnd('/'), _cors, _endpoints));
            return this;
        }

        public IAppBuilder UseCors(CorsOptions options)
        {
            _cors = options;
            return this;
        }

        public void RunSignalR(HubConfiguration configuration)
        {
            _endpoints.Add(new HubDispatcher(_path, configuration, _cors != null));
        }
    }

    /// <summary>The HTTP server: hands each request to the endpoint whose path it is under.</summary>
    internal sealed class SelfHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<HubDispatcher> _endpoints;

        public SelfHost(string url, List<HubDispatcher> endpoints)
        {
            _endpoints = endpoints;
            _listener.Prefixes.Add(url.TrimEnd('/') + "/");
            _listener.Start();
            _ = Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Dispatch(context));
            }
        }

        private Task Dispatch(HttpListenerContext context)
        {
            HubDispatcher endpoint = _endpoints.FirstOrDefault(e => e.Serves(context.Request.Url.AbsolutePath));
            if (endpoint != null)
            {
                return endpoint.ProcessRequest(context);
            }
            context.Response.StatusCode = 404;
            context.Response.Close();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            foreach (HubDispatcher endpoint in _endpoints)
            {
                endpoint.Dispose();
            }
            _listener.Close();
        }
    }
}
