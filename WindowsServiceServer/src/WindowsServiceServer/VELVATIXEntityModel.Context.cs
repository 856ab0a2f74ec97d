/*
 * Entity Framework context over the server database. It has sets for endpoints, their sync tokens,
 * replication status and the ERPM upload and download tables, plus wrappers around stored
 * procedures. Callers obtain it from CreateContext, which builds an EntityClient connection string
 * from the RetaguardaSQLServer section of ServerService.ServiceConfig, so the configuration must
 * be loaded first. Each wrapper turns its arguments into ObjectParameters, runs the function
 * import through the underlying ObjectContext and returns the int that ExecuteFunction yields.
 */
namespace WindowsServiceServer
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    
    /// <summary>
    /// Database-first context: the model comes from the VELVATIXEntityModel csdl/ssdl/msl resources, not
    /// from code.
    /// </summary>
    public class VELVATIXEntityModel : DbContext
    {
        /// <summary>
        /// Looks up the named connection string in the application configuration file.
        /// CreateContext uses the string overload instead.
        /// </summary>
        public VELVATIXEntityModel()
            : base("name=VELVATIXEntityModel")
        {
        }
    
        /// <summary>
        /// Throwing here stops Entity Framework from building a model from the classes. The context
        /// therefore works only with a metadata connection string such as the one CreateContext
        /// builds.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ENDPOINT> ENDPOINT { get; set; }
        public virtual DbSet<ENDPOINT_AUTENTICACAO_SYNC_TOKEN> ENDPOINT_AUTENTICACAO_SYNC_TOKEN { get; set; }
        public virtual DbSet<ERPM_DOWNLOAD> ERPM_DOWNLOAD { get; set; }
        public virtual DbSet<ERPM_UPLOAD> ERPM_UPLOAD { get; set; }
        public virtual DbSet<ENDPOINT_STATUS_REPLICACOES> ENDPOINT_STATUS_REPLICACOES { get; set; }
    
        public virtual int USP_INS_ERPM_UPLOAD(Nullable<decimal> rEGISTRO, Nullable<decimal> eNDPOINT, string xML_Transacao)
        {
            // A null argument still produces a parameter, typed decimal and without a value, so
            // the function import always receives all its parameters and the database gets NULL.
            // Every wrapper below repeats this pattern for each argument.
            var rEGISTROParameter = rEGISTRO.HasValue ?
                new ObjectParameter("REGISTRO", rEGISTRO) :
                new ObjectParameter("REGISTRO", typeof(decimal));
    
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            var xML_TransacaoParameter = xML_Transacao != null ?
                new ObjectParameter("XML_Transacao", xML_Transacao) :
                new ObjectParameter("XML_Transacao", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_INS_ERPM_UPLOAD", rEGISTROParameter, eNDPOINTParameter, xML_TransacaoParameter);
        }
    
        public virtual int USP_PROCESSA_ERPM_UPLOAD(Nullable<decimal> eNDPOINT)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_PROCESSA_ERPM_UPLOAD", eNDPOINTParameter);
        }
    
        /// <summary>
        /// The caller creates xML and rEGISTRO as ObjectParameters and reads their Value after the
        /// call, which is how this procedure's outputs come back.
        /// </summary>
        public virtual int USP_SEL_ERPM_DOWNLOAD(Nullable<decimal> eNDPOINT, ObjectParameter xML, ObjectParameter rEGISTRO)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_SEL_ERPM_DOWNLOAD", eNDPOINTParameter, xML, rEGISTRO);
        }
    
        /// <summary>
        /// rEGISTRO and cONTEUDO are likewise created by the caller and read back after the call.
        /// </summary>
        public virtual int USP_SEL_UPD_ERPM_UPLOAD(Nullable<decimal> eNDPOINT, ObjectParameter rEGISTRO, ObjectParameter cONTEUDO)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_SEL_UPD_ERPM_UPLOAD", eNDPOINTParameter, rEGISTRO, cONTEUDO);
        }
    
        /// <summary>
        /// Called from UpdateEndpointStatusReplicacoes, where a successful operation passes eRRO as
        /// null. Here that becomes a string-typed parameter with no value.
        /// </summary>
        public virtual int USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO(Nullable<decimal> eNDPOINT, string eRRO, Nullable<decimal> rEGISTRO, string oPERACAO)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            var eRROParameter = eRRO != null ?
                new ObjectParameter("ERRO", eRRO) :
                new ObjectParameter("ERRO", typeof(string));
    
            var rEGISTROParameter = rEGISTRO.HasValue ?
                new ObjectParameter("REGISTRO", rEGISTRO) :
                new ObjectParameter("REGISTRO", typeof(decimal));
    
            var oPERACAOParameter = oPERACAO != null ?
                new ObjectParameter("OPERACAO", oPERACAO) :
                new ObjectParameter("OPERACAO", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO", eNDPOINTParameter, eRROParameter, rEGISTROParameter, oPERACAOParameter);
        }
    
        /// <summary>
        /// Works like the wrapper above, but has no operation parameter.
        /// </summary>
        public virtual int USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO_PROCESSAMENTO(Nullable<decimal> eNDPOINT, string eRRO, Nullable<decimal> rEGISTRO)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            var eRROParameter = eRRO != null ?
                new ObjectParameter("ERRO", eRRO) :
                new ObjectParameter("ERRO", typeof(string));
    
            var rEGISTROParameter = rEGISTRO.HasValue ?
                new ObjectParameter("REGISTRO", rEGISTRO) :
                new ObjectParameter("REGISTRO", typeof(decimal));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_UPD_ENDPOINT_STATUS_REPLICACOES_ATUALIZAERRO_PROCESSAMENTO", eNDPOINTParameter, eRROParameter, rEGISTROParameter);
        }
    
        /// <summary>
        /// Takes only the endpoint and the operation. A null for either is sent as a typed
        /// parameter without a value.
        /// </summary>
        public virtual int USP_UPD_ENDPOINT_STATUS_REPLICACOES_DATA_ULTIMA_EXECUCAO_OPERACAO(Nullable<decimal> eNDPOINT, string oPERACAO)
        {
            var eNDPOINTParameter = eNDPOINT.HasValue ?
                new ObjectParameter("ENDPOINT", eNDPOINT) :
                new ObjectParameter("ENDPOINT", typeof(decimal));
    
            var oPERACAOParameter = oPERACAO != null ?
                new ObjectParameter("OPERACAO", oPERACAO) :
                new ObjectParameter("OPERACAO", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_UPD_ENDPOINT_STATUS_REPLICACOES_DATA_ULTIMA_EXECUCAO_OPERACAO", eNDPOINTParameter, oPERACAOParameter);
        }
    
        public virtual int USP_UPD_ERPM_DOWNLOAD(Nullable<decimal> rEGISTRO)
        {
            var rEGISTROParameter = rEGISTRO.HasValue ?
                new ObjectParameter("REGISTRO", rEGISTRO) :
                new ObjectParameter("REGISTRO", typeof(decimal));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("USP_UPD_ERPM_DOWNLOAD", rEGISTROParameter);
        }

        /// <summary>
        /// Takes a full EntityClient connection string made of the provider, the metadata resources
        /// and the SQL connection string, as CreateContext builds it.
        /// </summary>
        public VELVATIXEntityModel(string connectionString)
            : base(connectionString)
        {
        }

        public static VELVATIXEntityModel CreateContext()
        {
            string connectionString = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder()
            {
                Provider = "System.Data.SqlClient",
                Metadata = "res://*/VELVATIXEntityModel.csdl|res://*/VELVATIXEntityModel.ssdl|res://*/VELVATIXEntityModel.msl",
                ProviderConnectionString = SharedWindowsServicesUtilities.Utilitarios.GetSQLConnectionString(ServerService.ServiceConfig, "RetaguardaSQLServer")
            }.ConnectionString;

            return new VELVATIXEntityModel(connectionString);
        }
    }
}
