namespace WindowsServiceServer.CosmosPortalReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_json_std_response", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_json_std_response : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string messageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int resultField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string data {
            get {
                return this.dataField;
            }
            set {
                if ((object.ReferenceEquals(this.dataField, value) != true)) {
                    this.dataField = value;
                    this.RaisePropertyChanged("data");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string message {
            get {
                return this.messageField;
            }
            set {
                if ((object.ReferenceEquals(this.messageField, value) != true)) {
                    this.messageField = value;
                    this.RaisePropertyChanged("message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int result {
            get {
                return this.resultField;
            }
            set {
                if ((this.resultField.Equals(value) != true)) {
                    this.resultField = value;
                    this.RaisePropertyChanged("result");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_registro_telefone", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_registro_telefone : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal operacaoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string phoneidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string usuarioField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal operacao {
            get {
                return this.operacaoField;
            }
            set {
                if ((this.operacaoField.Equals(value) != true)) {
                    this.operacaoField = value;
                    this.RaisePropertyChanged("operacao");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string phoneid {
            get {
                return this.phoneidField;
            }
            set {
                if ((object.ReferenceEquals(this.phoneidField, value) != true)) {
                    this.phoneidField = value;
                    this.RaisePropertyChanged("phoneid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string usuario {
            get {
                return this.usuarioField;
            }
            set {
                if ((object.ReferenceEquals(this.usuarioField, value) != true)) {
                    this.usuarioField = value;
                    this.RaisePropertyChanged("usuario");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_usuario", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_usuario : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string emailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nomeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nomeCompletoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string qlikViewGroupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenPHSField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codigo {
            get {
                return this.codigoField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoField, value) != true)) {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string email {
            get {
                return this.emailField;
            }
            set {
                if ((object.ReferenceEquals(this.emailField, value) != true)) {
                    this.emailField = value;
                    this.RaisePropertyChanged("email");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string nome {
            get {
                return this.nomeField;
            }
            set {
                if ((object.ReferenceEquals(this.nomeField, value) != true)) {
                    this.nomeField = value;
                    this.RaisePropertyChanged("nome");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string nomeCompleto {
            get {
                return this.nomeCompletoField;
            }
            set {
                if ((object.ReferenceEquals(this.nomeCompletoField, value) != true)) {
                    this.nomeCompletoField = value;
                    this.RaisePropertyChanged("nomeCompleto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string qlikViewGroup {
            get {
                return this.qlikViewGroupField;
            }
            set {
                if ((object.ReferenceEquals(this.qlikViewGroupField, value) != true)) {
                    this.qlikViewGroupField = value;
                    this.RaisePropertyChanged("qlikViewGroup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string token {
            get {
                return this.tokenField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenField, value) != true)) {
                    this.tokenField = value;
                    this.RaisePropertyChanged("token");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenPHS {
            get {
                return this.tokenPHSField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenPHSField, value) != true)) {
                    this.tokenPHSField = value;
                    this.RaisePropertyChanged("tokenPHS");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_usuario_integracao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_usuario_integracao : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string senhaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string tokenPHSField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codigo {
            get {
                return this.codigoField;
            }
            set {
                if ((object.ReferenceEquals(this.codigoField, value) != true)) {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string senha {
            get {
                return this.senhaField;
            }
            set {
                if ((object.ReferenceEquals(this.senhaField, value) != true)) {
                    this.senhaField = value;
                    this.RaisePropertyChanged("senha");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string token {
            get {
                return this.tokenField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenField, value) != true)) {
                    this.tokenField = value;
                    this.RaisePropertyChanged("token");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenPHS {
            get {
                return this.tokenPHSField;
            }
            set {
                if ((object.ReferenceEquals(this.tokenPHSField, value) != true)) {
                    this.tokenPHSField = value;
                    this.RaisePropertyChanged("tokenPHS");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_Endpoint", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_Endpoint : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int codigoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nomeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int codigo {
            get {
                return this.codigoField;
            }
            set {
                if ((this.codigoField.Equals(value) != true)) {
                    this.codigoField = value;
                    this.RaisePropertyChanged("codigo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string nome {
            get {
                return this.nomeField;
            }
            set {
                if ((object.ReferenceEquals(this.nomeField, value) != true)) {
                    this.nomeField = value;
                    this.RaisePropertyChanged("nome");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="request_envio_questionarios", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class request_envio_questionarios : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private dto_perguntas[] perguntasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private dto_escolhas[] escolhasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private dto_respostas[] respostasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private dto_arquivos[] arquivosField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public dto_perguntas[] perguntas {
            get {
                return this.perguntasField;
            }
            set {
                if ((object.ReferenceEquals(this.perguntasField, value) != true)) {
                    this.perguntasField = value;
                    this.RaisePropertyChanged("perguntas");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public dto_escolhas[] escolhas {
            get {
                return this.escolhasField;
            }
            set {
                if ((object.ReferenceEquals(this.escolhasField, value) != true)) {
                    this.escolhasField = value;
                    this.RaisePropertyChanged("escolhas");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public dto_respostas[] respostas {
            get {
                return this.respostasField;
            }
            set {
                if ((object.ReferenceEquals(this.respostasField, value) != true)) {
                    this.respostasField = value;
                    this.RaisePropertyChanged("respostas");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public dto_arquivos[] arquivos {
            get {
                return this.arquivosField;
            }
            set {
                if ((object.ReferenceEquals(this.arquivosField, value) != true)) {
                    this.arquivosField = value;
                    this.RaisePropertyChanged("arquivos");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_perguntas", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_perguntas : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> data_crField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_xField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_yField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal ind_tipoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string texto_perguntaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal viaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal via_assincronaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> data_cr {
            get {
                return this.data_crField;
            }
            set {
                if ((this.data_crField.Equals(value) != true)) {
                    this.data_crField = value;
                    this.RaisePropertyChanged("data_cr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_x {
            get {
                return this.geo_xField;
            }
            set {
                if ((this.geo_xField.Equals(value) != true)) {
                    this.geo_xField = value;
                    this.RaisePropertyChanged("geo_x");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_y {
            get {
                return this.geo_yField;
            }
            set {
                if ((this.geo_yField.Equals(value) != true)) {
                    this.geo_yField = value;
                    this.RaisePropertyChanged("geo_y");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal ind_tipo {
            get {
                return this.ind_tipoField;
            }
            set {
                if ((this.ind_tipoField.Equals(value) != true)) {
                    this.ind_tipoField = value;
                    this.RaisePropertyChanged("ind_tipo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string texto_pergunta {
            get {
                return this.texto_perguntaField;
            }
            set {
                if ((object.ReferenceEquals(this.texto_perguntaField, value) != true)) {
                    this.texto_perguntaField = value;
                    this.RaisePropertyChanged("texto_pergunta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal via {
            get {
                return this.viaField;
            }
            set {
                if ((this.viaField.Equals(value) != true)) {
                    this.viaField = value;
                    this.RaisePropertyChanged("via");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal via_assincrona {
            get {
                return this.via_assincronaField;
            }
            set {
                if ((this.via_assincronaField.Equals(value) != true)) {
                    this.via_assincronaField = value;
                    this.RaisePropertyChanged("via_assincrona");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_escolhas", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_escolhas : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal cod_escolhaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string texto_escolhaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal cod_escolha {
            get {
                return this.cod_escolhaField;
            }
            set {
                if ((this.cod_escolhaField.Equals(value) != true)) {
                    this.cod_escolhaField = value;
                    this.RaisePropertyChanged("cod_escolha");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string texto_escolha {
            get {
                return this.texto_escolhaField;
            }
            set {
                if ((object.ReferenceEquals(this.texto_escolhaField, value) != true)) {
                    this.texto_escolhaField = value;
                    this.RaisePropertyChanged("texto_escolha");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_respostas", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_respostas : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal cod_escolhaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal cod_respostaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal codigo_pdvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> data_crField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_xField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_yField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string texto_justificativaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal viaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal cod_escolha {
            get {
                return this.cod_escolhaField;
            }
            set {
                if ((this.cod_escolhaField.Equals(value) != true)) {
                    this.cod_escolhaField = value;
                    this.RaisePropertyChanged("cod_escolha");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal cod_resposta {
            get {
                return this.cod_respostaField;
            }
            set {
                if ((this.cod_respostaField.Equals(value) != true)) {
                    this.cod_respostaField = value;
                    this.RaisePropertyChanged("cod_resposta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal codigo_pdv {
            get {
                return this.codigo_pdvField;
            }
            set {
                if ((this.codigo_pdvField.Equals(value) != true)) {
                    this.codigo_pdvField = value;
                    this.RaisePropertyChanged("codigo_pdv");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> data_cr {
            get {
                return this.data_crField;
            }
            set {
                if ((this.data_crField.Equals(value) != true)) {
                    this.data_crField = value;
                    this.RaisePropertyChanged("data_cr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_x {
            get {
                return this.geo_xField;
            }
            set {
                if ((this.geo_xField.Equals(value) != true)) {
                    this.geo_xField = value;
                    this.RaisePropertyChanged("geo_x");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_y {
            get {
                return this.geo_yField;
            }
            set {
                if ((this.geo_yField.Equals(value) != true)) {
                    this.geo_yField = value;
                    this.RaisePropertyChanged("geo_y");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string texto_justificativa {
            get {
                return this.texto_justificativaField;
            }
            set {
                if ((object.ReferenceEquals(this.texto_justificativaField, value) != true)) {
                    this.texto_justificativaField = value;
                    this.RaisePropertyChanged("texto_justificativa");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal via {
            get {
                return this.viaField;
            }
            set {
                if ((this.viaField.Equals(value) != true)) {
                    this.viaField = value;
                    this.RaisePropertyChanged("via");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_arquivos", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_arquivos : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string base64Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> data_crField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_xField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal geo_yField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal ind_posicaoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nome_arquivoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal viaField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string base64 {
            get {
                return this.base64Field;
            }
            set {
                if ((object.ReferenceEquals(this.base64Field, value) != true)) {
                    this.base64Field = value;
                    this.RaisePropertyChanged("base64");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> data_cr {
            get {
                return this.data_crField;
            }
            set {
                if ((this.data_crField.Equals(value) != true)) {
                    this.data_crField = value;
                    this.RaisePropertyChanged("data_cr");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_x {
            get {
                return this.geo_xField;
            }
            set {
                if ((this.geo_xField.Equals(value) != true)) {
                    this.geo_xField = value;
                    this.RaisePropertyChanged("geo_x");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal geo_y {
            get {
                return this.geo_yField;
            }
            set {
                if ((this.geo_yField.Equals(value) != true)) {
                    this.geo_yField = value;
                    this.RaisePropertyChanged("geo_y");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal ind_posicao {
            get {
                return this.ind_posicaoField;
            }
            set {
                if ((this.ind_posicaoField.Equals(value) != true)) {
                    this.ind_posicaoField = value;
                    this.RaisePropertyChanged("ind_posicao");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string nome_arquivo {
            get {
                return this.nome_arquivoField;
            }
            set {
                if ((object.ReferenceEquals(this.nome_arquivoField, value) != true)) {
                    this.nome_arquivoField = value;
                    this.RaisePropertyChanged("nome_arquivo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal via {
            get {
                return this.viaField;
            }
            set {
                if ((this.viaField.Equals(value) != true)) {
                    this.viaField = value;
                    this.RaisePropertyChanged("via");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_gravacao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_gravacao : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string url_gravacao_mp4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string url_gravacao_ogvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string url_gravacao_webmField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string url_gravacao_mp4 {
            get {
                return this.url_gravacao_mp4Field;
            }
            set {
                if ((object.ReferenceEquals(this.url_gravacao_mp4Field, value) != true)) {
                    this.url_gravacao_mp4Field = value;
                    this.RaisePropertyChanged("url_gravacao_mp4");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string url_gravacao_ogv {
            get {
                return this.url_gravacao_ogvField;
            }
            set {
                if ((object.ReferenceEquals(this.url_gravacao_ogvField, value) != true)) {
                    this.url_gravacao_ogvField = value;
                    this.RaisePropertyChanged("url_gravacao_ogv");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string url_gravacao_webm {
            get {
                return this.url_gravacao_webmField;
            }
            set {
                if ((object.ReferenceEquals(this.url_gravacao_webmField, value) != true)) {
                    this.url_gravacao_webmField = value;
                    this.RaisePropertyChanged("url_gravacao_webm");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_workflow_integracao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_workflow_integracao : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_busca_notificacao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_busca_notificacao : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_resposta_notificacao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_resposta_notificacao : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_notificacao_acao", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_notificacao_acao : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_conferencia", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_conferencia : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_consulta_conferencia", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_consulta_conferencia : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_checkin", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_checkin : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_questionario", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_questionario : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="dto_autocomplete", Namespace="http://schemas.datacontract.org/2004/07/cosmos_protected_classes")]
    [System.SerializableAttribute()]
    public partial class dto_autocomplete : object {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CosmosPortalReference.IMobile_integracao")]
    public interface IMobile_integracao {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/GetOptions", ReplyAction="http://tempuri.org/IMobile_integracao/GetOptionsResponse")]
        void GetOptions();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/GetOptions", ReplyAction="http://tempuri.org/IMobile_integracao/GetOptionsResponse")]
        System.Threading.Tasks.Task GetOptionsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/registrar", ReplyAction="http://tempuri.org/IMobile_integracao/registrarResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response registrar(WindowsServiceServer.CosmosPortalReference.dto_registro_telefone dados);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/registrar", ReplyAction="http://tempuri.org/IMobile_integracao/registrarResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> registrarAsync(WindowsServiceServer.CosmosPortalReference.dto_registro_telefone dados);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/validarUsuario", ReplyAction="http://tempuri.org/IMobile_integracao/validarUsuarioResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_usuario validarUsuario(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/validarUsuario", ReplyAction="http://tempuri.org/IMobile_integracao/validarUsuarioResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_usuario> validarUsuarioAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarNotificacoes", ReplyAction="http://tempuri.org/IMobile_integracao/listarNotificacoesResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao[] listarNotificacoes(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarNotificacoes", ReplyAction="http://tempuri.org/IMobile_integracao/listarNotificacoesResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao[]> listarNotificacoesAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/notificacao", ReplyAction="http://tempuri.org/IMobile_integracao/notificacaoResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao notificacao([System.ServiceModel.MessageParameterAttribute(Name="notificacao")] WindowsServiceServer.CosmosPortalReference.dto_busca_notificacao notificacao1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/notificacao", ReplyAction="http://tempuri.org/IMobile_integracao/notificacaoResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao> notificacaoAsync(WindowsServiceServer.CosmosPortalReference.dto_busca_notificacao notificacao);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_notificacao", ReplyAction="http://tempuri.org/IMobile_integracao/responder_notificacaoResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_notificacao(WindowsServiceServer.CosmosPortalReference.dto_resposta_notificacao resposta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_notificacao", ReplyAction="http://tempuri.org/IMobile_integracao/responder_notificacaoResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_notificacaoAsync(WindowsServiceServer.CosmosPortalReference.dto_resposta_notificacao resposta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/acao_botao", ReplyAction="http://tempuri.org/IMobile_integracao/acao_botaoResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response acao_botao(WindowsServiceServer.CosmosPortalReference.dto_notificacao_acao acao);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/acao_botao", ReplyAction="http://tempuri.org/IMobile_integracao/acao_botaoResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> acao_botaoAsync(WindowsServiceServer.CosmosPortalReference.dto_notificacao_acao acao);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/salvar_anexo", ReplyAction="http://tempuri.org/IMobile_integracao/salvar_anexoResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response salvar_anexo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/salvar_anexo", ReplyAction="http://tempuri.org/IMobile_integracao/salvar_anexoResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> salvar_anexoAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/download", ReplyAction="http://tempuri.org/IMobile_integracao/downloadResponse")]
        System.IO.Stream download(string nome_arquivo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/download", ReplyAction="http://tempuri.org/IMobile_integracao/downloadResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> downloadAsync(string nome_arquivo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarConferencias", ReplyAction="http://tempuri.org/IMobile_integracao/listarConferenciasResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_conferencia[] listarConferencias(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarConferencias", ReplyAction="http://tempuri.org/IMobile_integracao/listarConferenciasResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_conferencia[]> listarConferenciasAsync(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/conferencia", ReplyAction="http://tempuri.org/IMobile_integracao/conferenciaResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response conferencia(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/conferencia", ReplyAction="http://tempuri.org/IMobile_integracao/conferenciaResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> conferenciaAsync(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/checkin", ReplyAction="http://tempuri.org/IMobile_integracao/checkinResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response checkin(WindowsServiceServer.CosmosPortalReference.dto_checkin dados);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/checkin", ReplyAction="http://tempuri.org/IMobile_integracao/checkinResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> checkinAsync(WindowsServiceServer.CosmosPortalReference.dto_checkin dados);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/rastreio", ReplyAction="http://tempuri.org/IMobile_integracao/rastreioResponse")]
        void rastreio();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/rastreio", ReplyAction="http://tempuri.org/IMobile_integracao/rastreioResponse")]
        System.Threading.Tasks.Task rastreioAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/questionarios_pendentes", ReplyAction="http://tempuri.org/IMobile_integracao/questionarios_pendentesResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_questionario[] questionarios_pendentes();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/questionarios_pendentes", ReplyAction="http://tempuri.org/IMobile_integracao/questionarios_pendentesResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_questionario[]> questionarios_pendentesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/baixar_filiais", ReplyAction="http://tempuri.org/IMobile_integracao/baixar_filiaisResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_Endpoint[] baixar_filiais();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/baixar_filiais", ReplyAction="http://tempuri.org/IMobile_integracao/baixar_filiaisResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_Endpoint[]> baixar_filiaisAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_questionarios", ReplyAction="http://tempuri.org/IMobile_integracao/responder_questionariosResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_questionarios(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_questionarios", ReplyAction="http://tempuri.org/IMobile_integracao/responder_questionariosResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_questionariosAsync(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_questionarios_novos", ReplyAction="http://tempuri.org/IMobile_integracao/responder_questionarios_novosResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_questionarios_novos(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/responder_questionarios_novos", ReplyAction="http://tempuri.org/IMobile_integracao/responder_questionarios_novosResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_questionarios_novosAsync(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/enviarFotosRespostasQuestionarios", ReplyAction="http://tempuri.org/IMobile_integracao/enviarFotosRespostasQuestionariosResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_json_std_response enviarFotosRespostasQuestionarios();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/enviarFotosRespostasQuestionarios", ReplyAction="http://tempuri.org/IMobile_integracao/enviarFotosRespostasQuestionariosResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> enviarFotosRespostasQuestionariosAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/buscar_usuario", ReplyAction="http://tempuri.org/IMobile_integracao/buscar_usuarioResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_autocomplete[] buscar_usuario(WindowsServiceServer.CosmosPortalReference.dto_usuario usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/buscar_usuario", ReplyAction="http://tempuri.org/IMobile_integracao/buscar_usuarioResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_autocomplete[]> buscar_usuarioAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario usuario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarGravacoes", ReplyAction="http://tempuri.org/IMobile_integracao/listarGravacoesResponse")]
        WindowsServiceServer.CosmosPortalReference.dto_gravacao[] listarGravacoes();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobile_integracao/listarGravacoes", ReplyAction="http://tempuri.org/IMobile_integracao/listarGravacoesResponse")]
        System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_gravacao[]> listarGravacoesAsync();
    }
}
