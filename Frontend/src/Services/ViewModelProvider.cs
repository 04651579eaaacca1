/*
 * Resolves an instance of the given type from Caliburn.Micro's IoC container, without a key.
 */
using System;
using System.Windows;
using Caliburn.Micro;

namespace Frontend.Services
{
    public class ViewModelProvider : IViewModelProvider
    {
        public object GetView(Type viewModelType)
        {
            return IoC.GetInstance(viewModelType, null);
        }
    }
}
