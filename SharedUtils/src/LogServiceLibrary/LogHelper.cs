using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

namespace LogServiceLibrary
{
    /// <summary>
    /// Log da aplicação: arquivo, EventLog, Console ou memória, conforme o destino informado.
    /// </summary>
    public static class LogHelper
    {
        public enum LogTarget { File, EventLog, Memory, Ambos, LogBothEventLogAndFile, EventLogAndConsole }

        public enum LogType { Trace, Debug, Info, INFO, Information, Warning, Alerta, Error, Erro, DANGER }

        /// <summary>
        /// Origem (Source) do EventLog e nome do arquivo de log.
        /// </summary>
        public static string AppName = "Application";
        public static string LogName = "Application";

        /// <summary>
        /// Entradas gravadas com o destino Memory.
        /// </summary>
        public static readonly ConcurrentQueue<string> Memoria = new ConcurrentQueue<string>();

        private static readonly object travaArquivo = new object();

        public static void Log(LogTarget target, string message, LogType type = LogType.Info)
        {
            string linha = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + message;
            try
            {
                switch (target)
                {
                    case LogTarget.File: LogArquivo(linha); break;
                    case LogTarget.EventLog: LogEventLog(message, type); break;
                    case LogTarget.Memory: Memoria.Enqueue(linha); break;
                    case LogTarget.Ambos:
                    case LogTarget.LogBothEventLogAndFile: LogEventLog(message, type); LogArquivo(linha); break;
                    case LogTarget.EventLogAndConsole: LogEventLog(message, type); Console.WriteLine(linha); break;
                }
            }
            catch (Exception ex)
            {
                // O log nunca interrompe quem o chama.
                Console.Error.WriteLine(linha + Environment.NewLine + "Erro ao gravar log: " + ex.Message);
            }
        }

        private static void LogArquivo(string linha)
        {
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            Directory.CreateDirectory(pasta);
            lock (travaArquivo)
                File.AppendAllText(Path.Combine(pasta, AppName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), linha + Environment.NewLine);
        }

        private static void LogEventLog(string message, LogType type)
        {
            if (!EventLog.SourceExists(AppName))
                EventLog.CreateEventSource(AppName, LogName);
            EventLog.WriteEntry(AppName, message, TipoEntrada(type));
        }

        private static EventLogEntryType TipoEntrada(LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                case LogType.Erro:
                case LogType.DANGER: return EventLogEntryType.Error;
                case LogType.Warning:
                case LogType.Alerta: return EventLogEntryType.Warning;
                default: return EventLogEntryType.Information;
            }
        }
    }
}
