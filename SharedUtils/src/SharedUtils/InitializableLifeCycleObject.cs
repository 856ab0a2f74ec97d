/*
 * Gives derived classes a one-way lifecycle that runs from new, to initialized, to terminated.
 * Initialize may succeed only once and never after termination. Terminate requires an object that
 * is initialized and not yet terminated. Any misuse throws InvalidOperationException, so each
 * instance runs through the cycle at most once.
 */
using System;

namespace SharedUtils
{
    class InitializableLifeCycleObject
    {
        private bool terminated = false;
        private bool initialized = false;

        protected void Initialize()
        {
            // Não inicializa o Host se o mesmo já foi inicializado anteiormente
            if (Initialized == true)
                throw new InvalidOperationException("Não é possível inicializar o objeto já foi inicializado anteriormente.");
            if (Terminated == true)
                throw new InvalidOperationException("Não é possível inicializar o objeto pois o objeto já foi terminado anteriormente.");

            Initialized = true;
        }

        /// <summary>
        /// Derived classes can override this; a second call throws because Terminated is already
        /// true.
        /// </summary>
        protected virtual void Terminate()
        {
            ValidateInicializedOperation();

            Terminated = true;
        }

        private void ValidateInicializedOperation()
        {
            if (CanCallInitializedOperation == false)
                throw new InvalidOperationException("Não é possível executar esta operação, objeto não inicializado ou já terminado.");
        }

        /// <summary>
        /// True only between a successful Initialize and Terminate.
        /// </summary>
        private bool CanCallInitializedOperation => (Initialized && (Terminated == false));

        /// <summary>
        /// Verifica se a Terminate já foi chamada
        /// </summary>
        public bool Terminated
        {
            get
            {
                return terminated;
            }
            // Code in the same assembly can change these flags directly, outside the guarded
            // Initialize and Terminate.
            internal set { terminated = value; }
        }

        /// <summary>
        /// Verifica se a Initialize já foi chamada  
        /// </summary>
        public bool Initialized
        {
            get
            {
                return initialized;
            }
            internal set { initialized = value; }
        }
    }
}
