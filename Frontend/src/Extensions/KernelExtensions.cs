/*
 * Replaces every Ninject binding of a service type with a fresh one that the caller completes.
 */
using System.Linq;
using Ninject;
using Ninject.Syntax;

namespace Frontend.Extensions
{
    public static class KernelExtensions
    {
        public static IBindingToSyntax<T> ReplaceBinding<T>(this IKernel kernel)
        {
            // ToList copies the bindings before removal starts.
            kernel.GetBindings(typeof(T)).ToList().ForEach(kernel.RemoveBinding);

            return kernel.Bind<T>();
        }
    }
}
