// Stand-in for the POS host: console entry point, one command a line from standard input.
using System;
using System.IO;

namespace FrontHost
{
    public static class Program
    {
        public static int Main()
        {
            var dataDirectory = Environment.GetEnvironmentVariable("FRONT_DATA_DIR");
            if (string.IsNullOrEmpty(dataDirectory))
                dataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            using (var host = new Host(Console.Out, Console.Error, dataDirectory))
            {
                host.LoadPlugin();
                Console.WriteLine("Type help for the commands.");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (Console.IsInputRedirected && line.Trim().Length > 0)
                        Console.WriteLine("> " + line.Trim());
                    host.Execute(line);
                }
            }
            return 0;
        }
    }
}
