// Stand-in for the ASP.NET SignalR 2 server API (Microsoft.AspNet.SignalR.Core; not served here),
// with only the members the hubs and the Captura services use: Hub (Context, Clients, Groups and
// the connection events), GlobalHost.HubPipeline.AddModule, GlobalHost.ConnectionManager
// .GetHubContext<T>(), IHubContext, HubConfiguration.EnableDetailedErrors, HubPipelineModule and
// IClientProxy.Invoke. The protocol itself is in HubDispatcher.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// A hub: a new instance serves each call and each connection event. Its public instance
    /// methods, its own or inherited from a base hub, are what clients can call.
    /// </summary>
    public abstract class Hub
    {
        public HubCallerContext Context { get; internal set; }

        /// <summary>Clients.Client(id) is dynamic: any method called on it is sent to that client.</summary>
        public HubConnectionContext Clients { get; internal set; }

        public IGroupManager Groups { get; internal set; }

        public virtual Task OnConnected() => Task.CompletedTask;

        public virtual Task OnReconnected() => Task.CompletedTask;

        public virtual Task OnDisconnected(bool stopCalled) => Task.CompletedTask;
    }

    public sealed class HubCallerContext
    {
        internal HubCallerContext(string connectionId, HeaderCollection headers)
        {
            ConnectionId = connectionId;
            Headers = headers;
        }

        public string ConnectionId { get; }

        /// <summary>The headers of the request being served (for OnDisconnected, of the connection).</summary>
        public HeaderCollection Headers { get; }
    }

    /// <summary>Request headers: names as the client sent them, looked up case-insensitively (null when missing).</summary>
    public sealed class HeaderCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal HeaderCollection(NameValueCollection headers)
        {
            foreach (string name in headers.AllKeys)
            {
                _headers[name] = headers[name];
            }
        }

        public string this[string key] => _headers.TryGetValue(key, out string value) ? value : null;

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _headers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);
    }

    public interface IHubContext
    {
        HubConnectionContext Clients { get; }
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public interface IHubPipeline
    {
        IHubPipeline AddModule(HubPipelineModule pipelineModule);
    }

    public static class GlobalHost
    {
        public static IHubPipeline HubPipeline { get; } = new ModuleList();

        public static IConnectionManager ConnectionManager { get; } = new HubContexts();

        private sealed class ModuleList : IHubPipeline
        {
            private readonly List<HubPipelineModule> _modules = new List<HubPipelineModule>();

            public IHubPipeline AddModule(HubPipelineModule pipelineModule)
            {
                _modules.Add(pipelineModule);
                return this;
            }
        }

        private sealed class HubContexts : IConnectionManager
        {
            public IHubContext GetHubContext<T>() where T : Hub => new HubContext(typeof(T).Name);
        }

        private sealed class HubContext : IHubContext
        {
            public HubContext(string hubName)
            {
                Clients = new HubConnectionContext(hubName);
            }

            public HubConnectionContext Clients { get; }
        }
    }

    public class HubConfiguration
    {
        /// <summary>When set, a failing hub call answers the exception's message; otherwise a generic one.</summary>
        public bool EnableDetailedErrors { get; set; }
    }

    internal sealed class GroupManager : IGroupManager
    {
        private readonly string _hubName;

        public GroupManager(string hubName)
        {
            _hubName = hubName;
        }

        public Task Add(string connectionId, string groupName)
        {
            Connections.Find(connectionId)?.Groups.TryAdd(_hubName + "." + groupName, true);
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    /// <summary>Base of a hub pipeline module. The stand-in offers no hook points (the project's module overrides none).</summary>
    public abstract class HubPipelineModule
    {
    }

    public interface IClientProxy
    {
        /// <summary>Sends a call of method with args to the client(s); completes once queued.</summary>
        Task Invoke(string method, params object[] args);
    }

    /// <summary>The clients of one hub, as seen from a hub or a hub context.</summary>
    public sealed class HubConnectionContext
    {
        private readonly string _hubName;

        internal HubConnectionContext(string hubName)
        {
            _hubName = hubName;
        }

        /// <summary>A proxy for one connection: call any method on it (dynamic) or use it as IClientProxy.</summary>
        public dynamic Client(string connectionId) => new ClientProxy(_hubName, connectionId);
    }

    internal sealed class ClientProxy : DynamicObject, IClientProxy
    {
        private readonly string _hubName;
        private readonly string _connectionId;

        public ClientProxy(string hubName, string connectionId)
        {
            _hubName = hubName;
            _connectionId = connectionId;
        }

        public Task Invoke(string method, params object[] args)
        {
            Connections.Find(_connectionId)?.Send(_hubName, method, args);
            return Task.CompletedTask;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Invoke(binder.Name, args);
            return true;
        }
    }
}
