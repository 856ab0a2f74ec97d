// Stand-in for Topshelf (not served here): a console host with only the members Program.cs calls.
// No argument (or "run") runs the service until Ctrl+C (SIGINT), SIGTERM or HostControl.Stop(); "install" runs the
// BeforeInstall and AfterInstall actions. There is no Windows service manager on this machine, so
// the service settings (account, names, recovery, dependencies) are accepted and not acted on.
using System;
using System.Linq;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using Topshelf.ServiceConfigurators;

namespace Topshelf
{
    public interface HostControl
    {
        void Stop();
    }

    public interface ServiceControl
    {
        bool Start(HostControl hostControl);
        bool Stop(HostControl hostControl);
    }

    public interface HostSettings
    {
        string ServiceName { get; }
    }

    public class ServiceRecoveryConfigurator
    {
        public void OnCrashOnly() { }
        public void RestartService(int delayInMinutes) { }
        public void SetResetPeriod(int days) { }
    }

    public class HostConfigurator : HostSettings, HostControl
    {
        internal Func<HostControl, bool> Iniciar = h => true;
        internal Func<HostControl, bool> Parar = h => true;
        internal Action AntesInstalar = () => { };
        internal Action DepoisInstalar = () => { };
        internal Action<Exception> AoErro = ex => Console.Error.WriteLine(ex);
        internal readonly ManualResetEventSlim Parada = new ManualResetEventSlim();

        public string ServiceName { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var servico = new ServiceConfigurator<T>();
            configure(servico);
            T instancia = null;
            Iniciar = h => servico.Iniciar(instancia = servico.Construir(this), h);
            Parar = h => instancia == null || servico.Parar(instancia, h);
        }

        public void RunAsLocalSystem() { }
        public void SetDisplayName(string name) { }
        public void SetDescription(string description) { }
        public void SetServiceName(string name) { ServiceName = name; }
        public void DependsOnEventLog() { }
        public void OnException(Action<Exception> callback) { AoErro = callback; }
        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) { configure(new ServiceRecoveryConfigurator()); }
        public void BeforeInstall(Action action) { AntesInstalar = action; }
        public void AfterInstall(Action action) { DepoisInstalar = action; }

        public void Stop() { Parada.Set(); }
    }

    public static class HostFactory
    {
        public static void Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            // Any first argument other than install, including uninstall, start or stop, runs the
            // service in this stub, and Run returns nothing, whereas Topshelf treats those as
            // separate commands and returns a TopshelfExitCode.
            string comando = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault() ?? "run";

            try
            {
                if (comando.Equals("install", StringComparison.OrdinalIgnoreCase))
                {
                    host.AntesInstalar();
                    Console.WriteLine("No Windows service manager on this machine: service '{0}' is not registered.", host.ServiceName);
                    host.DepoisInstalar();
                    return;
                }

                AppDomain.CurrentDomain.UnhandledException += (s, e) => host.AoErro(e.ExceptionObject as Exception);
                new Thread(() =>
                {
                    UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                    host.Stop();
                }) { IsBackground = true }.Start();
                if (!host.Iniciar(host))
                {
                    Console.Error.WriteLine("Service '{0}' failed to start.", host.ServiceName);
                    return;
                }
                host.Parada.Wait();
                host.Parar(host);
            }
            catch (Exception ex)
            {
                host.AoErro(ex);
            }
        }
    }
}

namespace Topshelf.ServiceConfigurators
{
    public class ServiceConfigurator<T> where T : class
    {
        internal Func<HostSettings, T> Construir;
        internal Func<T, HostControl, bool> Iniciar;
        internal Func<T, HostControl, bool> Parar;

        public void ConstructUsing(Func<HostSettings, T> factory) { Construir = factory; }
        public void WhenStarted(Func<T, HostControl, bool> start) { Iniciar = start; }
        public void WhenStopped(Func<T, HostControl, bool> stop) { Parar = stop; }
    }
}
