/*
 * A contract for wizard pages; BeforeActivation takes the same key-value array type that
 * page-change messages carry.
 */
using System.Collections.Generic;

namespace Frontend.VisualFlow
{
    public interface IVisualFlowPage
    {
        // Checks whether the current state of the application environment allows this page to be activated (i.e.
        // whether the user has already entered all the information needed for this page to be usable).
        bool BeforeActivation(KeyValuePair<string, object>[] args);
    }
}
