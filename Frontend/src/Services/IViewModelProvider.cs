/*
 * Returns the view for a given view-model type, typed as object.
 */
using System;

namespace Frontend.Services {
    public interface IViewModelProvider {
        object GetView( Type viewModelType );
    }

}
