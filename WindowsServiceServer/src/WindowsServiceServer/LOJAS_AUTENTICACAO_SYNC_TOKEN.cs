/*
 * Holds one sync token issued for a store: the token text, the store identifier it belongs to and
 * a status. It also records the creation time, which is required, optional times of use and of
 * invalidation, and a reference back to the owning LOJAS record.
 */
namespace WindowsServiceServer
{
    using System;
    
    public partial class LOJAS_AUTENTICACAO_SYNC_TOKEN
    {
        public decimal LOJA_AUTENTICACAO_SYNC_TOKEN { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
        public decimal REGISTRO { get; set; }
        public string TOKEN { get; set; }
        public string IDENTIFICADOR_LOJA { get; set; }
        public string STATUS { get; set; }
        public System.DateTime DATA_CRIACAO { get; set; }
        public Nullable<System.DateTime> DATA_UTILIZACAO { get; set; }
        public Nullable<System.DateTime> DATA_INUTILIZACAO { get; set; }
    
        /// <summary>
        /// This is the single side of the relation that LOJAS.LOJAS_AUTENTICACAO_SYNC_TOKEN
        /// collects.
        /// </summary>
        public virtual LOJAS LOJAS { get; set; }
    }
}
