/*
 * Host example: starts the bootstrapper application the way Burn does, over the Burn engine
 * stand-in. Burn's own switches /quiet, /passive and /uninstall set the command's display and
 * action; Name=Value arguments also set Burn variables; every other argument is handed on in the
 * command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var engine = new StandInEngine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperApplicationData.xml"));
            var commandLine = new List<string>();
            foreach (var arg in args)
            {
                switch (arg.ToLowerInvariant())
                {
                    case "/quiet":
                        engine.Display = Display.None;
                        break;
                    case "/passive":
                        engine.Display = Display.Passive;
                        break;
                    case "/uninstall":
                        engine.Action = LaunchAction.Uninstall;
                        break;
                    default:
                        var pair = arg.Split(new[] { '=' }, 2);
                        if (pair.Length == 2)
                        {
                            engine.SetVariable(pair[0], pair[1]);
                        }
                        commandLine.Add(arg.Contains(" ") ? $"\"{arg}\"" : arg);
                        break;
                }
            }
            engine.CommandLine = string.Join(" ", commandLine);

            var command = engine.CreateCommand();
            engine.Application = new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Application.OnStartup();
            engine.WaitForQuit(Timeout.InfiniteTimeSpan);

            Console.WriteLine($"Burn stand-in: the bootstrapper application quit with exit code {engine.ExitCode}.");
            return engine.ExitCode.Value;
        }
    }
}
