/*
 * Tracks replication health for one store and keeps upload and download separate. For each
 * direction it stores the last error text, the error record number, the last successful connection
 * time and the last run time, with extra timestamps and an error for upload processing. Almost
 * every date and error field is nullable, so a row can exist with only its keys, store number and
 * GUID filled in.
 */
namespace WindowsServiceServer
{
    using System;
    
    public partial class LOJAS_STATUS_REPLICACOES
    {
        public decimal LOJA_STATUS_REPLICACAO { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
        public decimal REGISTRO { get; set; }
        /// <summary>
        /// The store number is kept as its own column, in addition to the LOJAS navigation property
        /// below.
        /// </summary>
        public decimal LOJA { get; set; }
        public string ERRO_UPLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMA_CONEXAO_SUCESSO_UPLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMA_CONEXAO_SUCESSO_DOWNLOAD { get; set; }
        public Nullable<decimal> REGISTRO_ERRO_DOWNLOAD { get; set; }
        public Nullable<decimal> REGISTRO_ERRO_UPLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMA_EXECUCAO_OPERACAO_UPLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMA_EXECUCAO_OPERACAO_DOWNLOAD { get; set; }
        public string ERRO_DOWNLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMO_PROCESSAMENTO_UPLOAD { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMO_PROCESSAMENTO_UPLOAD_SUCESSO { get; set; }
        public string ERRO_PROCESSAMENTO_UPLOAD { get; set; }
        public Nullable<decimal> REGISTRO_ERRO_PROCESSAMENTO_UPLOAD { get; set; }
        public System.Guid GUID { get; set; }
    
        /// <summary>
        /// This is the single side of the LOJAS.LOJAS_STATUS_REPLICACOES collection.
        /// </summary>
        public virtual LOJAS LOJAS { get; set; }
    }
}
