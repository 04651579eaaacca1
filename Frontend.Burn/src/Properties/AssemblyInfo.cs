using Frontend.Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// BootstrapperApplicationFactory creates this class once Burn has loaded the assembly that
// BootstrapperCore.config names.
[assembly: BootstrapperApplication(typeof(BurnBootstrapperApplication))]
