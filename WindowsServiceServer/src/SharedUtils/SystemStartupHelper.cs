/*
 * Adds or removes a named entry under the Windows Run registry key of either the current user or
 * the local machine, so a program starts when a user signs in. Both methods open that key for
 * writing, act only if it opened, and close it afterwards.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace SharedUtils
{
    internal static class SystemStartupHelper
    {
        private const string PathRegisterSubKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static void AddStartup(string AppName, string Path, TipoInicializacao tipoInicializacao= TipoInicializacao.CurrentUser)
        {
             
            RegistryKey Registro = null;
            switch (tipoInicializacao)
            {
                case TipoInicializacao.CurrentUser:
                    Registro = Registry.CurrentUser.OpenSubKey(PathRegisterSubKey, true);
                    break;
                case TipoInicializacao.LocalMachine:
                    Registro = Registry.LocalMachine.OpenSubKey(PathRegisterSubKey, true);
                    break;
            }


            // An existing value with the same name is kept as it is, even if it points to another
            // path, so AddStartup never changes a path that is already registered.
            if (Registro != null)
                if (Registro.GetValueNames().Where(k => k == AppName).Count() <= 0)
                {
                    // The path is quoted so that one containing spaces is read as a single
                    // command. For example, C:\My App\a.exe is stored as "C:\My App\a.exe".
                    Registro.SetValue(AppName, "\"" + Path + "\"");
                }
            Registro?.Close();

        }

        public static void RemoveStartup(string AppName, TipoInicializacao tipoInicializacao= TipoInicializacao.CurrentUser)
        {
            RegistryKey Registro = null;
            switch (tipoInicializacao)
            {
                case TipoInicializacao.CurrentUser:
                    Registro = Registry.CurrentUser.OpenSubKey(PathRegisterSubKey, true);
                    break;
                case TipoInicializacao.LocalMachine:
                    Registro = Registry.LocalMachine.OpenSubKey(PathRegisterSubKey, true);
                    break;
            }
            // Removing a name that is not present does nothing.
            if (Registro != null)
                if (Registro.GetValueNames().Where(k => k == AppName).Count() > 0)
                {
                    Registro.DeleteValue(AppName);
                }
            Registro?.Close();

        }

        /// <summary>
        /// These values pick the registry hive in both methods' switch. Any other value leaves the
        /// key null, and the call then does nothing.
        /// </summary>
        public enum TipoInicializacao
        {
            CurrentUser  = 0,
            LocalMachine = 1
        }
    }
}
