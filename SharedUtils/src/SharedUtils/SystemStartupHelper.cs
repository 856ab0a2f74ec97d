using Microsoft.Win32;
using System;
using System.Linq;

namespace SharedUtils
{
    /// <summary>
    /// Classe para controlar o Startup do Windows nas chaves do Registry
    /// </summary>
    static class SystemStartupHelper
    {
        /// <summary>
        /// Values under this Run key are launched at logon. Under LocalMachine they apply to every
        /// user, which needs write access to HKLM.
        /// </summary>
        private const string PathRegisterSubKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public enum TipoInicializacao {CurrentUser, LocalMachine }

        /// <summary>
        /// Adiciona um caminho a inicilização do Windows
        /// </summary>
        /// <param name="AppName">Nome da aplicação nova para o registry</param>
        /// <param name="Path">Path da aplicação incluindo o arquivo e extensão</param>
        public static void AddStartup(string AppName, string Path,TipoInicializacao tipoInicializacao=TipoInicializacao.CurrentUser)
        {
            RegistryKey regKey = null;

            switch(tipoInicializacao)
            {
                case TipoInicializacao.CurrentUser:
                    // OpenSubKey returns null when the key does not exist. In that case nothing is
                    // written.
                    regKey = Registry.CurrentUser.OpenSubKey(PathRegisterSubKey, true);
                        break;
                case TipoInicializacao.LocalMachine:
                    regKey = Registry.LocalMachine.OpenSubKey(PathRegisterSubKey, true);
                    break;
            }

            
            if (regKey != null)
            {
                // An existing value with this name is left untouched, so a changed Path is not
                // applied.
                int Indice = regKey.GetValueNames().Where(k => k == AppName).Count();

                if (Indice == 0)
                {
                    // The path is quoted so that spaces in it do not split the command at launch.
                    regKey.SetValue(AppName, $"\"{Path}\"");
                }
                regKey.Close();
            }

        }

        /// <summary>
        /// Remove o caminho informado a inicilização do Windows
        /// </summary>
        /// <param name="AppName">Nome da aplicação que será removida do registry</param>
        public static void RemoveStartup(string AppName, TipoInicializacao tipoInicializacao = TipoInicializacao.CurrentUser)
        {
            RegistryKey regKey = null;

            switch (tipoInicializacao)
            {
                case TipoInicializacao.CurrentUser:
                    regKey = Registry.CurrentUser.OpenSubKey(PathRegisterSubKey, true);
                    break;
                case TipoInicializacao.LocalMachine:
                    regKey = Registry.LocalMachine.OpenSubKey(PathRegisterSubKey, true);
                    break;
            }

            if (regKey != null)
            {
                int Indice = regKey.GetValueNames().Where(k => k == AppName).Count();

                if (Indice > 0)
                {
                    // Deletion happens only when the value exists, since DeleteValue throws for a
                    // missing name.
                    regKey.DeleteValue(AppName);
                }
                regKey.Close();
            }

        }
    }
}
