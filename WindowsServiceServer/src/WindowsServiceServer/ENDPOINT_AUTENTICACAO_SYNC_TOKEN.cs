/*
 * Holds one sync token issued for an endpoint, with its status, its creation time and the optional
 * times it was used and made unusable.
 */
namespace WindowsServiceServer
{
    using System;
    
    public class ENDPOINT_AUTENTICACAO_SYNC_TOKEN
    {
        public decimal ENDPOINT_AUTENTICACAO_SYNC_TOKEN1 { get; set; }
        /// <summary>
        /// Decimal number of the owning endpoint, matching ENDPOINT.ENDPOINT1, while ENDPOINT1 here
        /// is the reference to that endpoint object.
        /// </summary>
        public decimal ENDPOINT { get; set; }
        public string TOKEN { get; set; }
        public string IDENTIFICADOR_ENDPOINT { get; set; }
        public string STATUS { get; set; }
        public System.DateTime DATA_CRIACAO { get; set; }
        public Nullable<System.DateTime> DATA_UTILIZACAO { get; set; }
        public Nullable<System.DateTime> DATA_INUTILIZACAO { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
    
        public virtual ENDPOINT ENDPOINT1 { get; set; }
    }
}
