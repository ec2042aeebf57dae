/*
 * Gives the service tests a fixture that starts the token issuer and the to-do list host under
 * mono from the solution root, returning once each has printed its start line. Issue and Call
 * build a new basic-HTTP channel factory per call and abort it afterwards, and Call sends the
 * token in the header that ServiceConfiguration reads. Disposing writes a line to each process and
 * waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ServiceConfiguration = Microsoft.IdentityModel.Configuration.ServiceConfiguration;
using TodoListHost;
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
            this.processes = new Process[] { Start("002_Host/bin/Debug/net48/Host.exe"), Start("004_TodoListHost/bin/Debug/net48/TodoListHost.exe") };
        }

        static Process Start(string program)
        {
            // If the tests run from tests/bin/Debug/net48, the four steps up reach the folder
            // above tests, where the program paths given to Start begin.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            ProcessStartInfo info = new ProcessStartInfo("mono", program)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Process process = Process.Start(info);
            // Blocks until the host prints its first line; a host that exits first gives null and
            // fails the fixture here.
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

        /// <summary>
        /// Calls the to-do list service with the token in its header, as the README tells a client to.
        /// </summary>
        public static T Call<T>(string token, Func<ITodoListService, T> call)
        {
            ChannelFactory<ITodoListService> factory = new ChannelFactory<ITodoListService>(new BasicHttpBinding(), "http://localhost:8000/TodoListService");
            try
            {
                ITodoListService service = factory.CreateChannel();
                // The scope makes this channel's context current, so the header added below goes
                // out with the call made inside it.
                using (new OperationContextScope((IContextChannel)service))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(
                        ServiceConfiguration.TokenHeaderName, ServiceConfiguration.TokenHeaderNamespace, token));
                    return call(service);
                }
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
                // Waits at most ten seconds for each; a process still running then is left as it
                // is.
                process.WaitForExit(10000);
            }
        }
    }
}
