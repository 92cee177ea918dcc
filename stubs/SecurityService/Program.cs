// Stand-in for the Security web service (sign-in/roles, see SecurityServer.cs).
// Usage: mono SecurityService.exe [port] [role map file]
using System;
using System.Threading;

namespace SecurityService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string roleMap = args.Length > 1 ? args[1] : "stubs/SecurityService/roles.xml";
            var server = new SecurityServer(roleMap, port);
            Console.WriteLine("Security service stand-in listening on {0}Security.asmx (role map: {1})", server.BaseUrl, roleMap);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
