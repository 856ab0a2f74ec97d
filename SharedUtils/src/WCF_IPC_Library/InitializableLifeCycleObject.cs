/*
 * Provides the one-shot lifecycle for the IPC client and host base classes, which call Initialize
 * after their own setup. Their fault and close handlers check Terminated to stop reconnecting.
 * Initialize throws if the object was already initialized or terminated. Terminate throws unless
 * the object is initialized and not yet terminated.
 */
using System;

namespace WCF_IPC_Library
{
    public class InitializableLifeCycleObject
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
        /// This method is not virtual, so the derived classes' public Terminate hides it and must
        /// call it through base.Terminate().
        /// </summary>
        protected void Terminate()
        {
            ValidateInicializedOperation();

            Terminated = true;
        }

        private void ValidateInicializedOperation()
        {
            if (CanCallInitializedOperation == false)
                throw new InvalidOperationException("Não é possível executar esta operação, objeto não inicializado ou já terminado.");
        }

        private bool CanCallInitializedOperation => (Initialized && (Terminated == false));

        public bool Terminated
        {
            get
            {
                return terminated;
            }
            internal set { terminated = value; }
        }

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
