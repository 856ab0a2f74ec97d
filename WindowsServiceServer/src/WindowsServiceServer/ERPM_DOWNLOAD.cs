/*
 * Holds one queued download record: its content, origin and destination, sent flag and send time,
 * and the machine, user and application it came from.
 */
namespace WindowsServiceServer
{
    using System;
    
    public class ERPM_DOWNLOAD
    {
        public decimal REGISTRO { get; set; }
        public System.DateTime DATA_HORA { get; set; }
        public string BANCO_DE_DADOS { get; set; }
        public string ORIGEM { get; set; }
        public string DESTINO { get; set; }
        public string CONTEUDO { get; set; }
        public string ENVIADO { get; set; }
        public string APLICACAO { get; set; }
        public string MAQUINA { get; set; }
        public string USUARIO { get; set; }
        public System.Guid GUID { get; set; }
        public Nullable<System.DateTime> DATA_ENVIADO { get; set; }
        public string OBJETO_DB_INSERCAO { get; set; }
        /// <summary>
        /// Nullable here, unlike ERPM_UPLOAD.ENDPOINT, so a download row may belong to no endpoint.
        /// </summary>
        public Nullable<decimal> ENDPOINT { get; set; }
    
        public virtual ENDPOINT ENDPOINT1 { get; set; }
    }
}
