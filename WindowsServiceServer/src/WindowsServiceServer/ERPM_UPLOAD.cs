/*
 * Holds one uploaded record for an endpoint, with its content, import flag and import time, host
 * and application.
 */
namespace WindowsServiceServer
{
    using System;
    
    public class ERPM_UPLOAD
    {
        public decimal REGISTRO { get; set; }
        public System.DateTime DATA_HORA { get; set; }
        public string BANCO_DE_DADOS { get; set; }
        public string CONTEUDO { get; set; }
        public string IMPORTADO { get; set; }
        public System.Guid GUID { get; set; }
        public Nullable<System.DateTime> DATA_IMPORTADO { get; set; }
        public string host_name { get; set; }
        public string APLICATION { get; set; }
        /// <summary>
        /// Required here, unlike the nullable ENDPOINT of ERPM_DOWNLOAD.
        /// </summary>
        public decimal ENDPOINT { get; set; }
    
        public virtual ENDPOINT ENDPOINT1 { get; set; }
    }
}
