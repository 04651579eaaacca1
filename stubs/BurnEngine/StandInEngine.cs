/*
 * Stand-in for the Burn engine, the native host of a bootstrapper application, which does not run
 * here. It keeps Burn's string variables with Burn's buffer protocol, formats [Name] references,
 * keeps the log and the exit code, and answers Detect, Plan and Apply by calling back the
 * bootstrapper application for the packages of a BootstrapperApplicationData.xml, on an engine
 * thread of its own as Burn does. What it finds installed, and whether an apply fails, is set by
 * its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    public sealed class StandInEngine : IBootstrapperEngine
    {
        public const int E_NOTFOUND = unchecked((int)0x80070490);
        public const int E_MOREDATA = unchecked((int)0x800700EA);

        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        private readonly List<string> _log = new List<string>();
        private readonly object _engineThread = new object();
        private readonly ManualResetEventSlim _quit = new ManualResetEventSlim();

        /// <summary>
        /// The package ids of the manifest, in its order.
        /// </summary>
        public IReadOnlyList<string> Packages { get; }

        // What detection reports.
        public ISet<string> PresentPackages { get; } = new HashSet<string>();
        public bool BundleInstalled { get; set; }
        public Version RelatedBundleVersion { get; set; }

        // The command Burn hands to the bootstrapper application.
        public LaunchAction Action { get; set; } = LaunchAction.Install;
        public Display Display { get; set; } = Display.Full;
        public string CommandLine { get; set; } = "";

        // How an apply ends: a negative status fails it after the last package, with an error
        // reported first when ApplyErrorMessage is set, and rolls the packages back.
        public int ApplyStatus { get; set; }
        public int ApplyErrorCode { get; set; }
        public string ApplyErrorMessage { get; set; }
        public ApplyRestart ApplyRestart { get; set; }

        public IBootstrapperApplication Application { get; set; }
        public LaunchAction? PlannedAction { get; private set; }
        public int? ExitCode { get; private set; }

        public IReadOnlyList<string> LogLines
        {
            get { lock (_log) { return _log.ToArray(); } }
        }

        public StandInEngine(string manifestPath)
        {
            XNamespace ns = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
            Packages = XDocument.Load(manifestPath).Descendants(ns + "WixPackageProperties")
                .Select(p => (string)p.Attribute("Package")).ToList();
        }

        /// <summary>
        /// The Command struct as Burn fills it; its fields are private to BootstrapperCore.
        /// </summary>
        public Command CreateCommand()
        {
            object command = new Command();
            SetField(command, "action", Action);
            SetField(command, "display", Display);
            SetField(command, "wzCommandLine", CommandLine);
            return (Command)command;
        }

        public bool WaitForQuit(TimeSpan timeout)
        {
            return _quit.Wait(timeout);
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            string value;
            lock (_variables)
            {
                if (!_variables.TryGetValue(wzVariable, out value))
                {
                    return E_NOTFOUND;
                }
            }
            if (pcchValue < value.Length + 1)
            {
                pcchValue = value.Length + 1;
                return E_MOREDATA;
            }
            Marshal.Copy(value.ToCharArray(), 0, wzValue, value.Length);
            Marshal.WriteInt16(wzValue, value.Length * 2, 0);
            pcchValue = value.Length;
            return 0;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            lock (_variables)
            {
                if (wzValue == IntPtr.Zero)
                {
                    _variables.Remove(wzVariable);
                }
                else
                {
                    _variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
                }
            }
        }

        public void SetVariable(string name, string value)
        {
            lock (_variables)
            {
                _variables[name] = value;
            }
        }

        public string GetVariable(string name)
        {
            lock (_variables)
            {
                return _variables.TryGetValue(name, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Replaces each [Name] with the variable's value, or with nothing when it is not set.
        /// </summary>
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            // Only [Name] made of word characters is replaced; Burn also turns an escape such as
            // [\[] into its character, which this regex leaves as it is.
            var formatted = Regex.Replace(wzIn, @"\[(\w+)\]", m => GetVariable(m.Groups[1].Value) ?? "");
            if (pcchOut < formatted.Length + 1)
            {
                pcchOut = formatted.Length + 1;
                return E_MOREDATA;
            }
            wzOut.Clear().Append(formatted);
            pcchOut = formatted.Length;
            return 0;
        }

        public void Log(LogLevel level, string wzMessage)
        {
            var line = $"{level}: {wzMessage}";
            lock (_log)
            {
                _log.Add(line);
            }
            Console.WriteLine(line);
        }

        public void Quit(int dwExitCode)
        {
            ExitCode = dwExitCode;
            _quit.Set();
        }

        public void Detect(IntPtr hwndParent)
        {
            OnEngineThread(() =>
            {
                Application.OnDetectBegin(BundleInstalled, Packages.Count);
                if (RelatedBundleVersion != null)
                {
                    // The related bundle's id, tag and per-machine flag are fixed here, while Burn
                    // reports those of the bundle it actually finds.
                    Application.OnDetectRelatedBundle("{00000000-0000-0000-0000-000000000001}", RelationType.Upgrade, "", true, Engine.VersionToLong(RelatedBundleVersion), RelatedOperation.MajorUpgrade);
                }
                foreach (var package in Packages)
                {
                    Application.OnDetectPackageBegin(package);
                    Application.OnDetectPackageComplete(package, 0, PresentPackages.Contains(package) ? PackageState.Present : PackageState.Absent);
                }
                Application.OnDetectComplete(0);
            });
        }

        public void Plan(LaunchAction action)
        {
            OnEngineThread(() =>
            {
                PlannedAction = action;
                // Burn also raises the per-package planning callbacks between these two, which
                // this stub skips.
                Application.OnPlanBegin(Packages.Count);
                Application.OnPlanComplete(0);
            });
        }

        public void Apply(IntPtr hwndParent)
        {
            OnEngineThread(() =>
            {
                Application.OnApplyBegin();
                // Every package is executed forward whatever PlannedAction is, while Burn executes
                // what the plan chose, such as removal on uninstall. With two packages, the
                // overall percentages are 50 and 100; on failure, rollback reports 50 and then 0.
                for (var i = 0; i < Packages.Count; i++)
                {
                    Execute(Packages[i], true, 100 * (i + 1) / Packages.Count);
                }
                if (ApplyStatus < 0)
                {
                    if (ApplyErrorMessage != null)
                    {
                        Application.OnError(ErrorType.WindowsInstaller, Packages.LastOrDefault(), ApplyErrorCode, ApplyErrorMessage, 0, 0, new string[0], 0);
                    }
                    for (var i = Packages.Count - 1; i >= 0; i--)
                    {
                        Execute(Packages[i], false, 100 * i / Packages.Count);
                    }
                }
                Application.OnApplyComplete(ApplyStatus, ApplyRestart);
            });
        }

        private void Execute(string package, bool execute, int overallPercentage)
        {
            // Callback return values are ignored, so a cancel does not stop this stub as it stops
            // Burn, and no OnExecutePackageComplete or cache callbacks follow.
            Application.OnExecutePackageBegin(package, execute);
            Application.OnExecuteProgress(package, 100, overallPercentage);
            Application.OnProgress(100, overallPercentage);
        }

        /// <summary>
        /// Burn answers on its own thread, one request at a time, after the call has returned.
        /// </summary>
        private void OnEngineThread(System.Action work)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (_engineThread)
                {
                    work();
                }
            });
        }

        private static void SetField(object command, string name, object value)
        {
            typeof(Command).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(command, value);
        }

        // Burn's other services; the bootstrapper application does not call them.
        public void CloseSplashScreen() => throw new NotSupportedException();
        /// <summary>
        /// Unlike Burn, which carries these out, each of these throws NotSupportedException here.
        /// </summary>
        public int Elevate(IntPtr hwndParent) => throw new NotSupportedException();
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotSupportedException();
        public void GetPackageCount(out int pcPackages) => throw new NotSupportedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotSupportedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotSupportedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotSupportedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotSupportedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotSupportedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotSupportedException();
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotSupportedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotSupportedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotSupportedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotSupportedException();
    }
}
