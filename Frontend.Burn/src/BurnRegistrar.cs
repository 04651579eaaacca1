/*
 * Supplies the Burn-specific container bindings: the running bootstrapper application under both
 * its concrete and base types, plus singleton implementations of the context, engine wrapper and
 * logger.
 */
using Frontend.Burn.Diagnostics;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Ninject;

namespace Frontend.Burn
{
    internal sealed class BurnRegistrar : IRegistrar
    {
        private readonly BurnBootstrapperApplication _bootstrapper;

        public BurnRegistrar(BurnBootstrapperApplication bootstrapper)
        {
            _bootstrapper = bootstrapper;
        }

        public void Register(IKernel kernel)
        {
            kernel.Bind<BurnBootstrapperApplication>().ToConstant(_bootstrapper);
            // The base-type binding lets BurnEngine and BurnLogger, which ask for
            // BootstrapperApplication, receive this same instance.
            kernel.Bind<BootstrapperApplication>().ToConstant(_bootstrapper);
            kernel.Bind<IBurnContext>().To<BurnContext>().InSingletonScope();
            kernel.Bind<IBurnEngine>().To<BurnEngine>().InSingletonScope();
            kernel.Bind<Frontend.Diagnostics.ILogger>().To<BurnLogger>().InSingletonScope();
        }
    }
}
