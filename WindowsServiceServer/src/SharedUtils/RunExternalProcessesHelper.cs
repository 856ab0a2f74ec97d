/*
 * Starts an executable through the Windows shell, either waiting for it to exit and reporting its
 * exit code or returning once it has started. Both methods build the same start settings: the path
 * is the folder, a backslash and the file name, the working directory is always the current
 * directory, and RunAsAdm adds the runas verb to ask for elevation. A Win32Exception from the
 * start, such as a missing file or a declined elevation prompt, becomes a false result, and other
 * exceptions propagate.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace SharedUtils
{
    internal class RunExternalProcessesHelper
    {
        internal static bool SyncExecute(out int Resultado, string nomeExecutavel, string PastaExecutavel = "", string argumentos = "", bool RunAsAdm = false)
        {
            // A start that fails leaves Resultado at -1.
            Resultado = -1;

            // An empty folder means the current directory. For example, folder "" and file "a.exe"
            // give the current directory followed by \a.exe.
            if (PastaExecutavel == "")
                PastaExecutavel = Environment.CurrentDirectory;

            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                procStartInfo.UseShellExecute = true;
                procStartInfo.WorkingDirectory = Environment.CurrentDirectory;
                procStartInfo.FileName = PastaExecutavel + "\\" + nomeExecutavel;
                procStartInfo.Arguments = argumentos;

                if (RunAsAdm)
                    procStartInfo.Verb = "runas";

                Process proc = new Process();
                proc.EnableRaisingEvents = true;
                proc = Process.Start(procStartInfo);
                // Blocks the caller until the program ends, with no timeout, and only then reads
                // its exit code.
                proc.WaitForExit();
                Resultado = proc.ExitCode;
                proc.Dispose();

            }
            catch (Win32Exception)
            {
                return false;

            }


            return true;
        }

        internal static bool AsyncExecute(string nomeExecutavel, string PastaExecutavel = "", string argumentos = "", bool RunAsAdm = false)
        {
            if (PastaExecutavel == "")
                PastaExecutavel = Environment.CurrentDirectory;

            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                procStartInfo.UseShellExecute = true;
                procStartInfo.WorkingDirectory = Environment.CurrentDirectory;
                procStartInfo.FileName = PastaExecutavel + "\\" + nomeExecutavel;
                procStartInfo.Arguments = argumentos;

                if (RunAsAdm)
                    procStartInfo.Verb = "runas";

                // The Process handle is released at once, and the launched program keeps running.
                Process.Start(procStartInfo)?.Dispose();

            }
            catch (Win32Exception)
            {
                return false;
            }


            return true;
        }
    }
}
