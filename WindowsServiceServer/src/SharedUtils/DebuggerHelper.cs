/*
 * Debug-only helpers: the Conditional attribute drops calls to them entirely unless the calling
 * code is compiled with DEBUG defined.
 */
using System;
using System.Diagnostics;
using System.Threading;

//Biblioteca de métodos para auxiliar a depuração
namespace SharedUtils
{
	class DebuggerHelper
    {
        /// <summary>
        /// Executa pausa apenas em modo de Depurar
        /// </summary>
        [Conditional("DEBUG")]
        public static void SleepOnlyInDebugger(decimal seconds)
        {
            // Seconds are scaled to milliseconds and rounded, so 1.5 sleeps 1500 ms.
            Thread.Sleep(Convert.ToInt32(seconds * 1000));
        }

        /// <summary>
        /// Executa Braekpoint apenas em modo de Depurar
        /// </summary>
        [Conditional("DEBUG")]
        public static void AlwaysBreakPointInDebug()
        {
            Debugger.Break();
        }
    }
}
