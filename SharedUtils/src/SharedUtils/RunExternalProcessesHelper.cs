using System;
using System.Diagnostics;

namespace SharedUtils
{
    /// <summary>
    /// Classe que facilita o uso da invokação de outros processos(programas)
    /// </summary>
    class RunExternalProcessesHelper
    {
        /// <summary>
        /// Executa um arquivo executável ou seja *.EXE
        /// Em modo síncrono, a função retorna após o processo ser executado, terminando
        /// </summary>
        /// <param name="Resultado">Recebe o valor retornado pelo Processo executado</param>
        /// <param name="nomeExecutavel">Nome do arquivo Executável</param>
        /// <param name="PastaExecutavel">Caso adicionado o path do diretório onde o executável está localizado, deixe vazio para utilizar o diretório do processo corrente</param>
        /// <param name="argumentos">Argumentos passado na linha de comando</param>
        /// <param name="RunAsAdm">Executar em modo Administrador</param>
        internal static bool SyncExecute(out int Resultado, string nomeExecutavel, string PastaExecutavel = "", string argumentos = "", bool RunAsAdm = false)
        {
            // Stays -1 when the process cannot be started.
            Resultado = -1;
            // Only an empty string selects the current directory.
            if (PastaExecutavel == "")
            {
                PastaExecutavel = Environment.CurrentDirectory;
            }

            // Only Win32Exception becomes false, e.g. for a missing file or a declined elevation
            // prompt. Other exceptions propagate to the caller.
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // The "runas" verb only takes effect with shell execute, which is what raises the
                // elevation prompt.
                startInfo.UseShellExecute = true;
                // The working directory is always the current directory, whatever PastaExecutavel
                // is.
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                // Example: "C:\Tools" and "app.exe" give "C:\Tools\app.exe".
                startInfo.FileName = PastaExecutavel + "\\" + nomeExecutavel;
                startInfo.Arguments = argumentos;
                if (RunAsAdm == true)
                {
                    startInfo.Verb = "runas";
                }
                Process processoDataMigrator = new Process();
                processoDataMigrator.EnableRaisingEvents = true;
                processoDataMigrator = Process.Start(startInfo);
                // Blocks the calling thread until the child process exits.
                processoDataMigrator.WaitForExit();
                Resultado = processoDataMigrator.ExitCode;
                processoDataMigrator.Dispose();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                //Não é necessário mensagens aqui
                return false;
            }
            // True means the process started and exited. Any exit code, including a failure code,
            // still returns true.
            return true;
        }

        /// <summary>
        ///  Executa um arquivo executável ou seja *.EXE
        /// Em modo asíncrono, a função retorna logo após o processo ser iniciado independente de sua finalização
        /// </summary>
        /// <param name="nomeExecutavel">Nome do arquivo Executável</param>
        /// <param name="PastaExecutavel">Caso adicionado o path do diretório onde o executável está localizado, deixe vazio para utilizar o diretório do processo corrente</param>
        /// <param name="argumentos">Argumentos passado na linha de comando</param>
        /// <param name="RunAsAdm">Executar em modo Administrador</param>
        internal static bool AsyncExecute(string nomeExecutavel, string PastaExecutavel = "", string argumentos = "", bool RunAsAdm = false )
        {
            if (PastaExecutavel == "")
            {
                PastaExecutavel = Environment.CurrentDirectory;
            }

            // Same rules as SyncExecute, but no process handle is kept, so the exit code is never
            // available.
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = PastaExecutavel + "\\" + nomeExecutavel;
                startInfo.Arguments = argumentos;
                if (RunAsAdm == true)
                {
                    startInfo.Verb = "runas";
                }
                // Returns as soon as the process has started; the handle is released at once.
                Process.Start(startInfo)?.Dispose();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                //Não é necessário mensagens aqui
                return false;                
            }
            return true;
        }
    }
}
