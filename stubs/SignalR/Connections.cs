// Stand-in for ASP.NET SignalR 2's connection tracking (Microsoft.AspNet.SignalR.Core; not served
// here): the open connections, each with its hubs, headers, groups and the queue of server-to-client
// calls that its long poll picks up.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hosting
{
    internal static class Connections
    {
        private static readonly ConcurrentDictionary<string, Connection> Open = new ConcurrentDictionary<string, Connection>();

        public static Connection Find(string connectionId) =>
            connectionId != null && Open.TryGetValue(connectionId, out Connection connection) ? connection : null;

        public static void Add(Connection connection) => Open[connection.Id] = connection;

        public static Connection Remove(string connectionId) =>
            connectionId != null && Open.TryRemove(connectionId, out Connection connection) ? connection : null;

        public static List<Connection> Idle(TimeSpan timeout) => Open.Values.Where(c => c.IsIdle(timeout)).ToList();
    }

    internal sealed class Connection
    {
        private readonly object _lock = new object();
        private readonly List<JObject> _messages = new List<JObject>();
        private TaskCompletionSource<bool> _poll;
        private DateTime _lastSeen = DateTime.UtcNow;
        private long _cursor;

        public Connection(string id, IReadOnlyList<Type> hubs, HeaderCollection headers)
        {
            Id = id;
            Hubs = hubs;
            Headers = headers;
        }

        public string Id { get; }

        /// <summary>The hubs named in connectionData: they get this connection's events.</summary>
        public IReadOnlyList<Type> Hubs { get; }

        /// <summary>The headers of the connect (or latest reconnect) request.</summary>
        public HeaderCollection Headers { get; set; }

        /// <summary>"hub.group" names this connection was added to.</summary>
        public ConcurrentDictionary<string, bool> Groups { get; } = new ConcurrentDictionary<string, bool>();

        public string Cursor
        {
            get { lock (_lock) return _cursor.ToString(); }
        }

        /// <summary>Queues a call of method on the client and wakes the waiting poll.</summary>
        public void Send(string hubName, string method, object[] args)
        {
            var message = new JObject { ["H"] = hubName, ["M"] = method, ["A"] = JArray.FromObject(args ?? new object[0]) };
            lock (_lock)
            {
                _messages.Add(message);
                _cursor++;
                _poll?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Waits up to hold for queued calls and answers them as {"C": cursor, "M": [...]}. A newer
        /// poll (or End) releases an older one, which answers no messages.
        /// </summary>
        public async Task<JObject> Poll(TimeSpan hold)
        {
            var poll = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_lock)
            {
                _poll?.TrySetResult(false);
                _poll = poll;
                if (_messages.Count > 0)
                {
                    poll.TrySetResult(true);
                }
            }

            await Task.WhenAny(poll.Task, Task.Delay(hold));

            lock (_lock)
            {
                var messages = new JArray();
                if (_poll == poll)
                {
                    _poll = null;
                    messages = new JArray(_messages);
                    _messages.Clear();
                }
                _lastSeen = DateTime.UtcNow;
                return new JObject { ["C"] = _cursor.ToString(), ["M"] = messages };
            }
        }

        /// <summary>Releases a waiting poll (the connection is ending).</summary>
        public void End()
        {
            lock (_lock)
            {
                _poll?.TrySetResult(false);
                _poll = null;
            }
        }

        /// <summary>True when no poll is waiting and none has ended within timeout.</summary>
        public bool IsIdle(TimeSpan timeout)
        {
            lock (_lock)
            {
                return _poll == null && DateTime.UtcNow - _lastSeen > timeout;
            }
        }
    }
}
