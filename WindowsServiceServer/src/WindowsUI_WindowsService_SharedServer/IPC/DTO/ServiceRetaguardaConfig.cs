/*
 * Holds a set of connection settings: a server URL, a database instance and database name, a flag
 * choosing Windows authentication, a user name, a password and a Guid identifier. Each property
 * setter stores the new value and raises PropertyChanged only when the value actually differs from
 * the stored one. Listeners therefore see one notification per real change, carrying that
 * property's name.
 */
namespace WindowsUI_WindowsService_SharedServer.IPC.DTO
{
    public class ServiceRetaguardaConfig : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to Guid.Empty, so assigning Guid.Empty to a fresh instance raises no
        /// notification.
        /// </summary>
        private System.Guid _identificadorVersaoConfig;
        private System.String _urlServidorRetaguarda;
        private System.String _instanciaDataBaseNome;
        private System.String _instanciaDataBaseNomeBancoDados;
        /// <summary>
        /// Defaults to false; only a change to true on a fresh instance notifies.
        /// </summary>
        private System.Boolean _instanciaDataBaseAutenticacaoWindows;
        private System.String _instanciaDataBaseUsuario;
        private System.String _instanciaDatabaseSenha;

        /// <summary>
        /// Leaves every string field null, the flag false and the Guid empty until setters run.
        /// </summary>
        public ServiceRetaguardaConfig() { }

        public System.String UrlServidorRetaguarda
        {
            get
            {
                return _urlServidorRetaguarda;
            }
            set
            {
                // String inequality here compares contents, so assigning an equal string (or null
                // over null) neither stores nor notifies.
                if (value != _urlServidorRetaguarda)
                {
                    _urlServidorRetaguarda = value;
                    // The literal must match the property name exactly; listeners filtering by
                    // name would miss the change if the property were renamed without it.
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("UrlServidorRetaguarda"));
                }
            }
        }

        public System.String InstanciaDataBaseNome
        {
            get
            {
                return _instanciaDataBaseNome;
            }
            set
            {
                // Same guard as above: an identical value is ignored, so re-applying unchanged
                // settings is silent.
                if (value != _instanciaDataBaseNome)
                {
                    _instanciaDataBaseNome = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InstanciaDataBaseNome"));
                }
            }
        }

        public System.String InstanciaDataBaseNomeBancoDados
        {
            get
            {
                return _instanciaDataBaseNomeBancoDados;
            }
            set
            {
                if (value != _instanciaDataBaseNomeBancoDados)
                {
                    _instanciaDataBaseNomeBancoDados = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InstanciaDataBaseNomeBancoDados"));
                }
            }
        }

        public System.Boolean InstanciaDataBaseAutenticacaoWindows
        {
            get
            {
                return _instanciaDataBaseAutenticacaoWindows;
            }
            set
            {
                if (value != _instanciaDataBaseAutenticacaoWindows)
                {
                    _instanciaDataBaseAutenticacaoWindows = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InstanciaDataBaseAutenticacaoWindows"));
                }
            }
        }

        public System.String InstanciaDataBaseUsuario
        {
            get
            {
                return _instanciaDataBaseUsuario;
            }
            set
            {
                if (value != _instanciaDataBaseUsuario)
                {
                    _instanciaDataBaseUsuario = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InstanciaDataBaseUsuario"));
                }
            }
        }

        public System.String InstanciaDatabaseSenha
        {
            get
            {
                return _instanciaDatabaseSenha;
            }
            set
            {
                // Same change guard; the value is kept exactly as assigned.
                if (value != _instanciaDatabaseSenha)
                {
                    _instanciaDatabaseSenha = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InstanciaDatabaseSenha"));
                }
            }
        }

        public System.Guid IdentificadorVersaoConfig
        {
            get
            {
                return _identificadorVersaoConfig;
            }
            set
            {
                // Guid comparison is by value, so a newly generated Guid always differs and
                // notifies, while reassigning the same one does not.
                if (value != _identificadorVersaoConfig)
                {
                    _identificadorVersaoConfig = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("IdentificadorVersaoConfig"));
                }
            }
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside this class can also raise the event with any arguments.
        /// </summary>
        public void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // With no subscribers the event is null; the check avoids a NullReferenceException in
            // that case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion
    }
}
