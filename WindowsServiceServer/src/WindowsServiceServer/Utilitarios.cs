/*
 * Writes a store's replication result back to the back-office database through a stored procedure,
 * returning the same (success, message) tuple that the hub methods send to store clients.
 */
using System;
using System.Data.SqlClient;
using LogServiceLibrary;

namespace WindowsServiceServer
{
    public class Utilitarios
    {
        /// <summary>
        /// Atualiza o Status da Operações da Loja para o Retaguarda Atualizar quando os Dados Chegarem.
        /// </summary>
        /// <param name="Loja">Código da Loja</param>
        /// <param name="Sucesso">Status da aplicação dos Dados</param>
        /// <param name="Erro">Mensagem de Erro, caso tenha ocorrido</param>
        /// <param name="Registro">Identificação do Registro Atualizado</param>
        /// <param name="Operacao">Operacao Realizada (I,U,D) Inclusão (Insert), Update, Delete)</param>
        /// <returns></returns>
        public static Tuple<bool,string> UpdateLojasStatusReplicacoes(decimal Loja, bool Sucesso, String Erro, long  Registro, string Operacao)
        {
            using (Model.VELVATIXEntityModel ctx = Model.VELVATIXEntityModel.CreateContext())
            {
                using (System.Data.Entity.DbContextTransaction trans = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        // On success the error text is replaced by null, so any message sent with
                        // Sucesso = true is not stored; Registro is converted to decimal for the
                        // procedure.
                        ctx.USP_UPD_LOJAS_STATUS_REPLICACOES_ATUALIZAERRO(Loja,(Sucesso?null:Erro),Convert.ToDecimal(Registro),Operacao);
                        ctx.SaveChanges();
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure rolls back, logs the store code with the exception and returns
                        // false instead of throwing, so the hub can hand the tuple straight to the
                        // client.
                        trans.Rollback();
                        LogHelper.Log(LogHelper.LogTarget.Database, "Erro ao Atualizar Tabela LOJAS_STATUS_REPLICACOES.(Loja:" + Loja.ToString() + ")." + System.Environment.NewLine + ex.Message);
                        return new Tuple<bool, string>(false, "Erro ao Inserir dados na Base de Dados do Servidor Retaguarda." + System.Environment.NewLine + ex.Message);
                    }
                }
            }
            return new Tuple<bool, string>(true, "Dados Atualizados com Sucesso.");
        }
    }
}
