using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tobii.EyeTracking.Common;

namespace Frontend.VisualFlow
{
    /// <summary>
    /// One page in the visual flow, found by Id when a transition selects it as its target.
    /// </summary>
    public class FlowState
    {
        /// <summary>
        /// Unique identifier of a state. Used by transitions to find the next state that they lead to.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The Type of View used for this state. Should derive from Caliburn.Micro.Screen.
        /// </summary>
        public Type ViewType { get; set; }

        /// <summary>
        /// All transitions out of this state. Order is not important. Every transition used in a flow must have a FlowTransitionData defined.
        /// </summary>
        public FlowTransitionData[] Transitions { get; set; }
    }
}
