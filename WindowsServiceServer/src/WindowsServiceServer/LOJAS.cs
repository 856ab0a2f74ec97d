/*
 * Represents one store record: identifying and origin-tracking numbers, the store's server address
 * and MAC, the database name, type and credentials used to reach it, job identifiers, notification
 * e-mail fields and an active flag. It also carries three child collections that link the store to
 * its sync tokens, point-of-sale entries and replication status rows.
 */
namespace WindowsServiceServer
{
    using System;
    using System.Collections.Generic;
    
    public partial class LOJAS
    {
        /// <summary>
        /// Each child collection starts as an empty HashSet, so callers can add or enumerate
        /// children right away without a null check. A HashSet also ignores a second add of the
        /// same object.
        /// </summary>
        public LOJAS()
        {
            this.LOJAS_AUTENTICACAO_SYNC_TOKEN = new HashSet<LOJAS_AUTENTICACAO_SYNC_TOKEN>();
            this.LOJAS_PDV = new HashSet<LOJAS_PDV>();
            this.LOJAS_STATUS_REPLICACOES = new HashSet<LOJAS_STATUS_REPLICACOES>();
        }
    
        public decimal REGISTRO { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
        public string NOME_RESUMIDO { get; set; }
        public decimal LOJA { get; set; }
        public string IP_SERVIDOR_LOJA { get; set; }
        public string USUARIO_BANCO { get; set; }
        public string SENHA_BANCO { get; set; }
        public string EMAIL_PROBLEMA { get; set; }
        public string EMAIL_VALOR_VENDA { get; set; }
        public string BANCO_LOJA { get; set; }
        public string JOB_ID { get; set; }
        public string CRIAR_JOB { get; set; }
        public System.Guid GUID { get; set; }
        public string JOB_ID_2 { get; set; }
        public string JOB_ID_3 { get; set; }
        public string MAC_SERVIDOR_LOJA { get; set; }
        public string TIPO_BANCO { get; set; }
        public string ATIVA { get; set; }
    
        /// <summary>
        /// This collection holds the many side of the relation whose single side is
        /// LOJAS_AUTENTICACAO_SYNC_TOKEN.LOJAS.
        /// </summary>
        public virtual ICollection<LOJAS_AUTENTICACAO_SYNC_TOKEN> LOJAS_AUTENTICACAO_SYNC_TOKEN { get; set; }
        public virtual ICollection<LOJAS_PDV> LOJAS_PDV { get; set; }
        public virtual ICollection<LOJAS_STATUS_REPLICACOES> LOJAS_STATUS_REPLICACOES { get; set; }
    }
}
