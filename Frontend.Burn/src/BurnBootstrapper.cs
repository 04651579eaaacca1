/*
 * Hooks the Burn-specific registrations into the shared bootstrapper by handing its base
 * constructor a BurnRegistrar built around the running application.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Frontend.Burn
{
    public class BurnBootstrapper : Bootstrapper
    {
        public BurnBootstrapper(BurnBootstrapperApplication bootstrapper)
            : base(new BurnRegistrar(bootstrapper))
        {
        }

        /// <summary>
        /// Adds this assembly to the base selection so the types defined here are found as well.
        /// </summary>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return base.SelectAssemblies()
                .Concat(new[] { typeof(BurnBootstrapper).Assembly })
                .ToArray();
        }
    }
}
