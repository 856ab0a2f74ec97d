using System;
using System.Diagnostics;
using System.Threading;

namespace SharedUtils
{
    class DebuggerHelper
    {
        /// <summary>
        /// Função que executa o "Thread.Sleep" somente se a compilação for decida em modo "Debug"
        /// </summary>
        [Conditional("DEBUG")]
        public static void SleepOnlyInDebugger(decimal seconds)
        {
            // Every call is removed from callers unless DEBUG is defined. Example: 1.5 seconds
            // sleeps 1500 ms.
            Thread.Sleep(Convert.ToInt32(seconds * 1000));
        }

        [Conditional("DEBUG")]
        public static void AlwaysBreakPointInDebug()
        {
            Debugger.Break();
        }
    }
}
