/*
 * Describes a point-of-sale terminal that belongs to a store: its IP, register number and GUID,
 * plus the database name and credentials used to reach it, with a reference back to the parent
 * LOJAS record.
 */
namespace WindowsServiceServer
{
    using System;
    
    public partial class LOJAS_PDV
    {
        public decimal LOJA_PDV { get; set; }
        public Nullable<decimal> FORMULARIO_ORIGEM { get; set; }
        public Nullable<decimal> TAB_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_MASTER_ORIGEM { get; set; }
        public Nullable<decimal> REG_LOG_INCLUSAO { get; set; }
        public decimal REGISTRO { get; set; }
        public string IP { get; set; }
        public decimal CAIXA { get; set; }
        public System.Guid GUID { get; set; }
        public string USUARIO_BANCO { get; set; }
        public string SENHA_BANCO { get; set; }
        public string BANCO_PDV { get; set; }
    
        /// <summary>
        /// This is the single side of the LOJAS.LOJAS_PDV collection.
        /// </summary>
        public virtual LOJAS LOJAS { get; set; }
    }
}
