namespace WindowsServiceServer.CosmosPortalReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Mobile_integracaoClient : System.ServiceModel.ClientBase<WindowsServiceServer.CosmosPortalReference.IMobile_integracao>, WindowsServiceServer.CosmosPortalReference.IMobile_integracao {
        
        public Mobile_integracaoClient() {
        }
        
        public Mobile_integracaoClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Mobile_integracaoClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Mobile_integracaoClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Mobile_integracaoClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void GetOptions() {
            base.Channel.GetOptions();
        }
        
        public System.Threading.Tasks.Task GetOptionsAsync() {
            return base.Channel.GetOptionsAsync();
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response registrar(WindowsServiceServer.CosmosPortalReference.dto_registro_telefone dados) {
            return base.Channel.registrar(dados);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> registrarAsync(WindowsServiceServer.CosmosPortalReference.dto_registro_telefone dados) {
            return base.Channel.registrarAsync(dados);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_usuario validarUsuario(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario) {
            return base.Channel.validarUsuario(usuario);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_usuario> validarUsuarioAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario) {
            return base.Channel.validarUsuarioAsync(usuario);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao[] listarNotificacoes(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario) {
            return base.Channel.listarNotificacoes(usuario);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao[]> listarNotificacoesAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario_integracao usuario) {
            return base.Channel.listarNotificacoesAsync(usuario);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao notificacao(WindowsServiceServer.CosmosPortalReference.dto_busca_notificacao notificacao1) {
            return base.Channel.notificacao(notificacao1);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_workflow_integracao> notificacaoAsync(WindowsServiceServer.CosmosPortalReference.dto_busca_notificacao notificacao) {
            return base.Channel.notificacaoAsync(notificacao);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_notificacao(WindowsServiceServer.CosmosPortalReference.dto_resposta_notificacao resposta) {
            return base.Channel.responder_notificacao(resposta);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_notificacaoAsync(WindowsServiceServer.CosmosPortalReference.dto_resposta_notificacao resposta) {
            return base.Channel.responder_notificacaoAsync(resposta);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response acao_botao(WindowsServiceServer.CosmosPortalReference.dto_notificacao_acao acao) {
            return base.Channel.acao_botao(acao);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> acao_botaoAsync(WindowsServiceServer.CosmosPortalReference.dto_notificacao_acao acao) {
            return base.Channel.acao_botaoAsync(acao);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response salvar_anexo() {
            return base.Channel.salvar_anexo();
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> salvar_anexoAsync() {
            return base.Channel.salvar_anexoAsync();
        }
        
        public System.IO.Stream download(string nome_arquivo) {
            return base.Channel.download(nome_arquivo);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> downloadAsync(string nome_arquivo) {
            return base.Channel.downloadAsync(nome_arquivo);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_conferencia[] listarConferencias(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta) {
            return base.Channel.listarConferencias(consulta);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_conferencia[]> listarConferenciasAsync(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta) {
            return base.Channel.listarConferenciasAsync(consulta);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response conferencia(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta) {
            return base.Channel.conferencia(consulta);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> conferenciaAsync(WindowsServiceServer.CosmosPortalReference.dto_consulta_conferencia consulta) {
            return base.Channel.conferenciaAsync(consulta);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response checkin(WindowsServiceServer.CosmosPortalReference.dto_checkin dados) {
            return base.Channel.checkin(dados);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> checkinAsync(WindowsServiceServer.CosmosPortalReference.dto_checkin dados) {
            return base.Channel.checkinAsync(dados);
        }
        
        public void rastreio() {
            base.Channel.rastreio();
        }
        
        public System.Threading.Tasks.Task rastreioAsync() {
            return base.Channel.rastreioAsync();
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_questionario[] questionarios_pendentes() {
            return base.Channel.questionarios_pendentes();
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_questionario[]> questionarios_pendentesAsync() {
            return base.Channel.questionarios_pendentesAsync();
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_Endpoint[] baixar_filiais() {
            return base.Channel.baixar_filiais();
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_Endpoint[]> baixar_filiaisAsync() {
            return base.Channel.baixar_filiaisAsync();
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_questionarios(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario) {
            return base.Channel.responder_questionarios(questionario);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_questionariosAsync(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario) {
            return base.Channel.responder_questionariosAsync(questionario);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response responder_questionarios_novos(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario) {
            return base.Channel.responder_questionarios_novos(questionario);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> responder_questionarios_novosAsync(WindowsServiceServer.CosmosPortalReference.request_envio_questionarios questionario) {
            return base.Channel.responder_questionarios_novosAsync(questionario);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_json_std_response enviarFotosRespostasQuestionarios() {
            return base.Channel.enviarFotosRespostasQuestionarios();
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_json_std_response> enviarFotosRespostasQuestionariosAsync() {
            return base.Channel.enviarFotosRespostasQuestionariosAsync();
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_autocomplete[] buscar_usuario(WindowsServiceServer.CosmosPortalReference.dto_usuario usuario) {
            return base.Channel.buscar_usuario(usuario);
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_autocomplete[]> buscar_usuarioAsync(WindowsServiceServer.CosmosPortalReference.dto_usuario usuario) {
            return base.Channel.buscar_usuarioAsync(usuario);
        }
        
        public WindowsServiceServer.CosmosPortalReference.dto_gravacao[] listarGravacoes() {
            return base.Channel.listarGravacoes();
        }
        
        public System.Threading.Tasks.Task<WindowsServiceServer.CosmosPortalReference.dto_gravacao[]> listarGravacoesAsync() {
            return base.Channel.listarGravacoesAsync();
        }
    }
}
