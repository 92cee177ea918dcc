// Stand-in for the metadata REST service and CSW catalogue (see MetadataServer.cs).
// Usage: mono MetadataService.exe [port (0 = any free port)] [records folder]
using System;
using System.Threading;

namespace MetadataService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5817;
            string folder = args.Length > 1 ? args[1] : "stubs/MetadataService/records";
            var server = new MetadataServer(folder, port);
            Console.WriteLine("Metadata service stand-in listening on {0} (records: {1})", server.BaseUrl, folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
