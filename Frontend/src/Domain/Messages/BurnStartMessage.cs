/*
 * Announces the start of a Burn run with its launch action, which is set at construction and stays
 * writable.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Domain.Messages {
    public class BurnStartMessage {
        public BurnStartMessage( LaunchAction launchAction ) {
            Action = launchAction;
        }
        
        public LaunchAction Action { get; set; }
    }
}
