/*
 * Adds request/response calls on top of one-way SignalR. The server invokes a client method with
 * an extra Guid appended, and the client answers by calling SendClientResponse with that Guid,
 * which completes a waiting TaskCompletionSource. The pending requests live in a static dictionary
 * shared by every hub instance and by the static sender.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace WindowsServiceServer.Hubs
{
    public abstract class SmartHub : Hub
    {
        private static readonly ConcurrentDictionary<Guid, TaskCompletionSource<object>> ClientResponses = new ConcurrentDictionary<Guid, TaskCompletionSource<object>>();
        /// <summary>
        /// Returns false when the identifier is unknown, for example when the wait already timed
        /// out and the entry was removed. It also returns false when the request was already
        /// completed.
        /// </summary>
        public bool SendClientResponse(Guid Identificador, object Response)
        {
            TaskCompletionSource<object> tcs;
            bool result = false;
            result = ClientResponses.TryGetValue(Identificador, out tcs);
            if (result)
            {
                result = tcs.TrySetResult(Response);
            }
            return result;
        }

        public static async Task<TResponse> SendToClientAndWaitResponse<TResponse>(IHubContext context, string ConnectionId, String Method, int SecondsWaitFromResponse, TResponse TimeOutResponse, params object[] parameters)
        {
            //Cria um identificador unico para esse processo
            Guid _identificador = Guid.NewGuid();
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            ClientResponses.TryAdd(_identificador, tcs);
            IClientProxy proxy = context.Clients.Client(ConnectionId);
            // The identifier is appended as the last argument, for example [10] becomes [10,
            // guid], and the client must echo it back.
            Array.Resize(ref parameters, parameters.Length + 1);
            parameters[parameters.Length - 1] = _identificador;
            try
            {
                await proxy.Invoke(Method, parameters);
                int TimeOut = SecondsWaitFromResponse * 1000;
                var task = tcs.Task;
                // Races the reply against a delay of SecondsWaitFromResponse × 1000 ms; for
                // example, 10 seconds gives 10000 ms. A reply that arrives later finds no entry
                // and is dropped.
                if (task == await Task.WhenAny(task, Task.Delay(TimeOut)))
                {
                    // The raw reply is turned into a string and parsed as JSON into TResponse.
                    TResponse response = JsonConvert.DeserializeObject<TResponse>((await task).ToString());
                    return response;
                }
                else
                {
                    return TimeOutResponse;
                }
            }
            finally
            {
                // Runs on every exit, including an exception from Invoke, so that the entry never
                // outlives the wait.
                ClientResponses.TryRemove(_identificador, out tcs);
            }
        }
    }
}
