// Stand-in for the ECU device: the console program that runs it.
//   mono stubs/EcuStandIn/bin/Debug/net48/EcuStandIn.exe --port 5555 [--definitions src/Data/ECUDefinitions.xml] [--bootloader] [--pdm-bootloader]
// The program reaches it through the FTDI driver replacement with ECU_STANDIN_PORT set to the
// same port (README, "ECU stand-in"). Each line typed on its console is the pedal position in
// percent (as EcuStandInServer.SetPedal). Runs until the process is ended (Ctrl+C).
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace EcuStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5555;
            string definitions = null;
            bool bootloader = Array.IndexOf(args, "--bootloader") >= 0;
            bool pdmBootloader = Array.IndexOf(args, "--pdm-bootloader") >= 0;
            args = Array.FindAll(args, arg => arg != "--bootloader" && arg != "--pdm-bootloader");
            for (int index = 0; index + 1 < args.Length; index += 2)
            {
                if (args[index] == "--port")
                    port = int.Parse(args[index + 1], CultureInfo.InvariantCulture);
                else if (args[index] == "--definitions")
                    definitions = args[index + 1];
                else
                    return Usage();
            }
            if (args.Length % 2 != 0)
                return Usage();
            if (definitions == null)
            {
                definitions = Path.Combine("src", "Data", "ECUDefinitions.xml");
                if (!File.Exists(definitions))
                    definitions = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ECUDefinitions.xml");
            }
            EcuStandInServer server = new EcuStandInServer(definitions, port, bootloader);
            if (pdmBootloader)
                server.EnterPdmBootloader();
            server.Start();
            Console.WriteLine("ECU stand-in listening on 127.0.0.1:" + server.Port + " (definitions " + definitions + ")");
            string line;
            double percent;
            while ((line = Console.ReadLine()) != null)
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out percent))
                    server.SetPedal(percent);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: EcuStandIn.exe [--port N] [--definitions path/to/ECUDefinitions.xml] [--bootloader] [--pdm-bootloader]");
            return 2;
        }
    }
}
