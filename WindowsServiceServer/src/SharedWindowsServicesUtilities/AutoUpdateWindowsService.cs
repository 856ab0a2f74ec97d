using System;
using System.Threading.Tasks;
using System.Timers;
using LogServiceLibrary;
using wyDay.Controls;

namespace SharedWindowsServicesUtilities
{
	/// <summary>
	/// Singleton para Atualizações Automáticas via Internet
	/// </summary>
	internal sealed class AutoUpdateWindowsService 
	{
		private static readonly AutoUpdateWindowsService instance = new AutoUpdateWindowsService();

		private Action stopForUpdate;

		private Timer _timerAutoUpdate;
		private static AutomaticUpdaterBackend AutoUpdate;

		public static AutoUpdateWindowsService Instance
		{
			get
			{
				return instance;
			}
		}

		private bool Terminated { get; set; }
		private bool Initialized { get; set; }

		private bool CanCallInitializedOperation { get { return Initialized && !Terminated; } }

		private int minutosDescansoEntreCheckUpdates = 60;

		private string _ql = Environment.NewLine;
		private SharedUtils.AssemblyInfoHelper _assemblyHelper = new SharedUtils.AssemblyInfoHelper(System.Reflection.Assembly.GetEntryAssembly());

		/// <summary>
		/// Construtor do objeto singleton
		/// </summary>
		private AutoUpdateWindowsService()
		{
			AutoUpdate = new AutomaticUpdaterBackend { UpdateType = UpdateType.Automatic };

			AutoUpdate.ReadyToBeInstalled += AutoUpdate_ReadyToBeInstalled;
			AutoUpdate.UpdateSuccessful += new SuccessHandler(AutoUpdate_UpdateSuccessful);
			AutoUpdate.CheckingFailed += new FailHandler(AutoUpdate_CheckingFailed);
			AutoUpdate.DownloadingFailed += new FailHandler(AutoUpdate_DownloadingFailed);
			AutoUpdate.ExtractingFailed += new FailHandler(AutoUpdate_ExtractingFailed);
			AutoUpdate.UpdateAvailable += new EventHandler(AutoUpdate_UpdateAvailable);
			AutoUpdate.UpToDate += new SuccessHandler(AutoUpdate_UpToDate);
			AutoUpdate.UpdateFailed += new FailHandler(AutoUpdate_UpdateFailed);
			AutoUpdate.CloseAppNow += new EventHandler(AutoUpdate_CloseAppNow);
			AutoUpdate.ClosingAborted += new EventHandler(AutoUpdate_ClosingAborted);
			AutoUpdate.Cancelled += new EventHandler(AutoUpdate_Cancelled);

			_timerAutoUpdate = new Timer(1000) { AutoReset = false };
			_timerAutoUpdate.Elapsed += _timerAutoUpdate_Elapsed;
		}

		/// <summary>
		/// Inicializa objeto que rodar operações automáticas de atualização em background
		/// </summary>
		/// <param name="ServiceName">Nome do Serviço</param>
		/// <param name="minutosDescansoEntreCheckUpdates">Minutos de espera entre verificações automáticas do Sistema de Atualizações</param>
		/// <param name="GUID">GUID do Plugin de Criptografia</param>
		/// <param name="stopForUpdate">Action a ser executada antes do fechamento para Atualização</param>
		private void Initialize(string ServiceName, int minutosDescansoEntreCheckUpdates, string GUID, Action stopForUpdate)
		{
			if (Initialized)
			{
				throw new InvalidOperationException("Não é possível inicializar o objeto já foi inicializado anteriormente.");
			}
			else if (Terminated)
			{
				throw new InvalidOperationException("Não é possível inicializar o objeto pois o objeto já foi terminado anteriormente.");
			}

			//Guarda Nome da Aplicação Servidora
			AutoUpdate.ServiceName = ServiceName;

			//Guarda GUID do Plugin de Criptografia
			AutoUpdate.GUID = GUID;

			this.stopForUpdate = stopForUpdate;

			this.minutosDescansoEntreCheckUpdates = minutosDescansoEntreCheckUpdates;

			//Inicializa objeto de Sistema Automático de Atualizações
			AutoUpdate.Initialize();

			//Inicia contador para check de updates após algum tempo em background.
			_timerAutoUpdate.Start();

			Initialized = true;
		}

		/// <summary>
		/// termina objeto que rodar operações automáticas de atualização em background
		/// </summary>
		protected internal void Terminate()
		{
			ValidateInicializedOperation();

			if (Terminated)
			{
				throw new InvalidOperationException("Não é possível executar o método Terminate pois o objeto já foi terminado anteriormente.");
			}

			Terminated = true;

			_timerAutoUpdate.Stop();
		}

		private void ValidateInicializedOperation()
		{
			if (!CanCallInitializedOperation)
			{
				throw new InvalidOperationException("Não é possível executar esta operação, objeto não inicializado");
			}
		}

		private void _timerAutoUpdate_Elapsed(object sender, ElapsedEventArgs e)
		{
			_timerAutoUpdate.Stop();
			CheckUpdates();
		}

		/// <summary>
		/// Procura por novas Versões do Sistema Servidor no Servidor de Atualizações Online.
		/// </summary>
		public void CheckUpdates()
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Buscando Atualizações Online.", LogHelper.LogType.Info);
			AutoUpdate.ForceCheckForUpdate();

			_timerAutoUpdate.Interval = 60000 * minutosDescansoEntreCheckUpdates;
			_timerAutoUpdate.Start();
		}

		#region AutoUpdate's EventHandlers

		private void AutoUpdate_CheckingFailed(object sender, FailArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Falha ao verificar a existência de novas Versões:" + _ql + e.ErrorTitle + _ql + e.ErrorMessage, LogHelper.LogType.Error);
		}

		private void AutoUpdate_UpToDate(object sender, SuccessArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Não ha novas Atualizações para o Aplicativo." + _ql + "A versão corrente é a última disponível." + _ql + "Versão:" + _assemblyHelper.Version, LogHelper.LogType.Info);
		}

		private void AutoUpdate_UpdateAvailable(object sender, EventArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Novas Atualizações Encontradas para o Aplicativo.", LogHelper.LogType.Info);
		}

		private void AutoUpdate_ReadyToBeInstalled(object sender, EventArgs e)
		{
			if (AutoUpdate.UpdateStepOn == UpdateStepOn.UpdateReadyToInstall)
			{
				AutoUpdate.InstallNow();
			}
		}

		private void AutoUpdate_DownloadingFailed(object sender, FailArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Falha ao baixar Atualizações:" + _ql + e.ErrorTitle + _ql + e.ErrorMessage, LogHelper.LogType.Error);
		}

		private void AutoUpdate_ExtractingFailed(object sender, FailArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Falha ao extrair Atualizações:" + _ql + e.ErrorTitle + _ql + e.ErrorMessage, LogHelper.LogType.Error);
		}

		private void AutoUpdate_CloseAppNow(object sender, EventArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Encerrando Serviço do Aplicativo para Atualização.", LogHelper.LogType.Info);

			stopForUpdate();
		}

		private void AutoUpdate_ClosingAborted(object sender, EventArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Fechamento da Aplicação para Atualização Abortado.", LogHelper.LogType.Warning);
		}

		private void AutoUpdate_UpdateFailed(object sender, FailArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Falha ao Atualizar Aplicativo:" + _ql + e.ErrorTitle + _ql + e.ErrorMessage, LogHelper.LogType.Error);
		}

		private void AutoUpdate_Cancelled(object sender, EventArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Atualização do Aplicativo Cancelada.", LogHelper.LogType.Warning);
		}

		private void AutoUpdate_UpdateSuccessful(object sender, SuccessArgs e)
		{
			LogHelper.Log(LogHelper.LogTarget.Memory, "Atualização do Aplicativo efetuada com sucesso(Nova Versão:" + e.Version + ")", LogHelper.LogType.Warning);
		}

		#endregion

		/// <summary>
		/// Informa que o processo de Inicialização da Aplcativo Terminou e informa implicitamente que a atualização pode ser efetuada com segurança
		/// </summary>
		public void ServicoTotalmenteCarregado()
		{
			ValidateInicializedOperation();
			AutoUpdate.AppLoaded();
		}

		/// <summary>
		/// Chama método Initialize de forma assíncrona
		/// </summary>
		/// <param name="ServiceName">Nome do Serviço</param>
		/// <param name="minutosDescansoEntreCheckUpdates">Minutos de espera entre verificações automáticas do Sistema de Atualizações</param>
		/// <param name="GUID">GUID do Plugin de Criptografia</param>
		/// <param name="stopForUpdate">Action a ser executada antes do fechamento para Atualização</param>
		/// <returns>Task do método assíncrono</returns>
		public Task InitializeAsync(string ServiceName, int minutosDescansoEntreCheckUpdates, string GUID, Action stopForUpdate)
		{
			return Task.Factory.StartNew(() => Initialize(ServiceName, minutosDescansoEntreCheckUpdates, GUID, stopForUpdate));
		}

		/// <summary>
		/// Chama método Terminate de forma assíncrona
		/// </summary>
		public Task TerminateAsync()
		{
			return Task.Factory.StartNew(() => Terminate());
		}

		public bool FechandoParaInstalar
		{
			get { return AutoUpdate.ClosingForInstall; }
		}
	}
}
