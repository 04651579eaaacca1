/*
 * A contract for modules that add their bindings to a Ninject kernel.
 */
using Ninject;

namespace Frontend
{
    public interface IRegistrar
    {
        void Register( IKernel kernel );
    }
}
