/*
 * Holds one endpoint row together with its replication status, its download and upload rows and
 * its sync tokens.
 */
namespace WindowsServiceServer
{
    using System;
    using System.Collections.Generic;
    
    public class ENDPOINT
    {
        /// <summary>
        /// The collections start empty, so a new endpoint can take related rows without a null
        /// check.
        /// </summary>
        public ENDPOINT()
        {
            this.ERPM_DOWNLOAD = new HashSet<ERPM_DOWNLOAD>();
            this.ERPM_UPLOAD = new HashSet<ERPM_UPLOAD>();
            this.ENDPOINT_AUTENTICACAO_SYNC_TOKEN = new HashSet<ENDPOINT_AUTENTICACAO_SYNC_TOKEN>();
        }
    
        /// <summary>
        /// The endpoint number, stored as a decimal. The related types hold it in their ENDPOINT
        /// property and point back through their ENDPOINT1 reference.
        /// </summary>
        public decimal ENDPOINT1 { get; set; }
        public string NOME_RESUMIDO { get; set; }
        public string EMAIL_PROBLEMA { get; set; }
        public string ATIVO { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
    
        public virtual ENDPOINT_STATUS_REPLICACOES ENDPOINT_STATUS_REPLICACOES { get; set; }
        public virtual ICollection<ERPM_DOWNLOAD> ERPM_DOWNLOAD { get; set; }
        public virtual ICollection<ERPM_UPLOAD> ERPM_UPLOAD { get; set; }
        public virtual ICollection<ENDPOINT_AUTENTICACAO_SYNC_TOKEN> ENDPOINT_AUTENTICACAO_SYNC_TOKEN { get; set; }
    }
}
