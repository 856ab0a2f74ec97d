/*
 * Tracks live client connections grouped by endpoint number, each group holding a dictionary of
 * connections keyed by connection id. Add and Remove lock on a group's Connections dictionary.
 * Remove takes a group out of the map as soon as its last connection leaves, so Add checks under
 * that same lock that its group is still the one in the map before inserting, and retries if not.
 * A group therefore stays in the map only while it has connections, apart from the moment between
 * Add's GetOrAdd and its insert.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace WindowsServiceServer
{
    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<int, ClientConnectionResume> Endpoints;

        public ConnectionManager()
        {
            this.Endpoints = new ConcurrentDictionary<int, ClientConnectionResume>();
        }


        /// <summary>
        /// Returns null when the endpoint has no group.
        /// </summary>
        public ClientConnectionResume ActiveConnections(int Endpoint)
        {
            ClientConnectionResume _Conexao = null;
            this.Endpoints.TryGetValue(Endpoint, out _Conexao);
            return _Conexao;
        }

        /// <summary>
        /// The list is a copy of the groups, but each group's Connections dictionary is the live
        /// one, so read it under a lock on that dictionary.
        /// </summary>
        public List<ClientConnectionResume> GetAllConnections()
        {
            return Endpoints.Values.ToList();
        }

        /// <summary>
        /// A second Add with the same endpoint and connection id is ignored, and the tokens of the
        /// first Add are kept.
        /// </summary>
        public void Add(int Endpoint, Guid LocalToken, Guid ServerToken, string ConnectionId)
        {
            var Item = new ClientConnectionResume() { Endpoint = Endpoint };

            while (true)
            {
                // Item is inserted only when no group exists. Otherwise the existing group is used
                // and Item is dropped.
                ClientConnectionResume _Conexao = this.Endpoints.GetOrAdd(Endpoint, Item);

                lock (_Conexao.Connections)
                {
                    // Remove may have taken the group out of the map before this lock was taken; the
                    // connection then goes into the group that is in the map now.
                    ClientConnectionResume Atual;
                    if (!this.Endpoints.TryGetValue(Endpoint, out Atual) || Atual != _Conexao)
                        continue;

                    if (!_Conexao.Connections.ContainsKey(ConnectionId))
                        _Conexao.Connections.Add(ConnectionId, new ClientConnectionDetails() { ConnectionId = ConnectionId, LocalToken = LocalToken, ServerToken = ServerToken });
                    return;
                }
            }
        }

        public void Remove(int Endpoint, string ConnectionId)
        {
            ClientConnectionResume _Conexao;
            this.Endpoints.TryGetValue(Endpoint, out _Conexao);

            if (_Conexao != null)
            {
                lock (_Conexao.Connections)
                {

                    if (_Conexao.Connections.ContainsKey(ConnectionId))
                        _Conexao.Connections.Remove(ConnectionId);

                    // The group leaves the map while its lock is still held, which is what lets
                    // Add see the removal and retry.
                    if (!_Conexao.Connections.Any())
                    {
                        ClientConnectionResume RemoveItem;
                        this.Endpoints.TryRemove(Endpoint, out RemoveItem);
                    }
                }
            }
        }


        /// <summary>
        /// Connections is guarded by locking the dictionary itself, as Add and Remove do.
        /// </summary>
        public class ClientConnectionResume
        {
            public int Endpoint { get; set; }
            public Dictionary<string, ClientConnectionDetails> Connections { get; set; }

            public ClientConnectionResume()
            {
                Connections = new Dictionary<string, ClientConnectionDetails>();
            }
        }

        /// <summary>
        /// Add fills only the id and the two tokens, so LocalIP and IPReachServer stay null there.
        /// </summary>
        public class ClientConnectionDetails
        {
            public string ConnectionId { get; set; }
            public Guid LocalToken { get; set; }
            public Guid ServerToken { get; set; }
            public string LocalIP { get; set; }
            public string IPReachServer { get; set; }
        }


    }





}
