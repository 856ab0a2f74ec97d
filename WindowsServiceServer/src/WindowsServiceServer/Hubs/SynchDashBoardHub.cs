/*
 * Serves the dashboard. It lists registered endpoints with a connected flag, lets a connection
 * join a SignalR group, and checks dashboard logins through the remote integration service client.
 */
using Microsoft.AspNet.SignalR;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using WindowsServiceServer.CosmosPortalReference;

namespace WindowsServiceServer.Hubs
{
    public class SynchDashBoardHub : Hub
    {
        /// <summary>
        /// FullGroupJoin is a full outer join on Endpoint. An endpoint registered but not connected
        /// gets Status 0. A connected endpoint gets Status 1, even if it is missing from the
        /// registered list.
        /// </summary>
        public IEnumerable<SynchServerHub.EndPointStatus> GetEndpointConectadas()
        {
            var Endpoints = EndpointRetaguardaStatusReplicacaoService.Instance.EndpointCadastradasRetaguarda.Values.ToList();
            var EndpointsConnected = SynchServerHub.CurrentConnections;
            return Endpoints.FullGroupJoin(
                            EndpointsConnected,
                            lc => lc.Endpoint,
                            lh => lh.Endpoint,
                            (chave, lc, lh) => new SynchServerHub.EndPointStatus
                            {
                                EndPoint = chave,
                                Status = lh.Count() > 0 ? 1 : 0
                            });
        }
        public void JoinToGroup(string GroupName) {
            Groups.Add(this.Context.ConnectionId, GroupName);
        }

        /// <summary>
        /// Only LoginType 1 is checked. The returned codigo converted to int must be nonzero, and
        /// every other type yields false. There is no await, so the method completes synchronously.
        /// </summary>
        public async Task<Boolean> Login(int LoginType, string User, string Password)
        {
            Boolean result = false;
            switch (LoginType)
            {
                case 1: //COSMOS
                    using (Mobile_integracaoClient Cosmosclient = new Mobile_integracaoClient()) {
                        dto_usuario_integracao user = new dto_usuario_integracao { codigo = User, senha = Password };
                        result = Convert.ToInt32(Cosmosclient.validarUsuario(user).codigo) != 0;
                    }
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
