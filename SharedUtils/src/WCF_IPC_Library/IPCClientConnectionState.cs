namespace WCF_IPC_Library
{
    /// <summary>
    /// Estado da conexão IPC do cliente (janela de configuração) com o Windows Service.
    /// </summary>
    public enum IPCClientConnectionState
    {
        Indefinido,
        ServicoNaoInstalado,
        ServicoNaoExecutando,
        Conectando,
        Conectado,
        Desconectando,
        Desconectado
    }
}
