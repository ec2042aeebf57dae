/*
 * Opens a WS-Trust service host built from RPSTSConfiguration, with no base addresses, and serves
 * until Enter is pressed.
 */
using System;
using Microsoft.IdentityModel.Protocols.WSTrust;
using RPSTS;
namespace Host
{
    class Program
    {
        static void Main(string[] args)
        {
            using (WSTrustServiceHost host = new WSTrustServiceHost(new RPSTSConfiguration(), new Uri[0]))
        {
          host.Open();

          Console.WriteLine("RPSTS host now running...");
          // Returning from ReadLine ends the using block, which disposes the host.
          Console.ReadLine();
        }
        }
    }
}
