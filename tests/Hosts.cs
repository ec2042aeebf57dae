using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using Microsoft.IdentityModel.Protocols.WSTrust;

namespace Tests
{
    /// <summary>
    /// Starts the programs as the README does and stops them when the tests are done.
    /// </summary>
    public class Hosts : IDisposable
    {
        Process[] processes;

        public Hosts()
        {
            this.processes = new Process[] { Start("002_Host/bin/Debug/net48/Host.exe") };
        }

        static Process Start(string program)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            ProcessStartInfo info = new ProcessStartInfo("mono", program)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Process process = Process.Start(info);
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.EndsWith("now running..."))
                throw new InvalidOperationException(program + " did not start: " + line);
            return process;
        }

        public static string Issue(string userName, string password, string appliesTo)
        {
            ChannelFactory<IWSTrust> factory = new ChannelFactory<IWSTrust>(new BasicHttpBinding(), "http://localhost:8010/RPSTS");
            try
            {
                return factory.CreateChannel().Issue(userName, password, appliesTo);
            }
            finally
            {
                factory.Abort();
            }
        }

        public void Dispose()
        {
            foreach (Process process in this.processes)
            {
                process.StandardInput.WriteLine();
                process.WaitForExit(10000);
            }
        }
    }
}
