/*
 * Enforces a one-way life cycle for subclasses: an object is initialized once, then terminated
 * once, and never initialized again after termination. Every violation throws
 * InvalidOperationException.
 */
using System;

namespace SharedWindowsServicesUtilities
{
	class InitializableLifeCycleObject
	{
		bool terminated;
		bool initialized;

		protected void Initialize()
		{
			if (Initialized)
			{
				throw new InvalidOperationException("Não é possível inicializar o objeto já foi inicializado anteriormente.");
			}
			else if (Terminated)
			{
				throw new InvalidOperationException("Não é possível inicializar o objeto pois o objeto já foi terminado anteriormente.");
			}

			Initialized = true;
		}

		protected virtual void Terminate()
		{
			// Allowed only after Initialize and before any earlier Terminate, so a second call or
			// an early call throws.
			ValidateInicializedOperation();
			Terminated = true;
		}

		private void ValidateInicializedOperation()
		{
			if (!CanCallInitializedOperation)
			{
				throw new InvalidOperationException("Não é possível executar esta operação, objeto não inicializado ou já terminado.");
			}
		}

		private bool CanCallInitializedOperation { get { return Initialized && !Terminated; } }
		/// <summary>
		/// The internal setters let code in the same assembly change the flags without the checks
		/// above.
		/// </summary>
		public bool Terminated { get { return terminated; } internal set { terminated = value; } }
		public bool Initialized { get { return initialized; } internal set { initialized = value; } }
	}
}
