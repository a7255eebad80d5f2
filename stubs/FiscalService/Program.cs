// Stand-in for the remote fiscal service: console entry point, settings from environment variables.
using System;
using System.Globalization;
using System.Threading;

namespace FiscalService
{
    public static class Program
    {
        public static int Main()
        {
            var port = Number("FISCAL_PORT", 8085);
            var server = new FiscalServer(port,
                Setting("FISCAL_CLIENT_ID", "demo-client"),
                Setting("FISCAL_CLIENT_SECRET", "demo-secret"),
                Setting("FISCAL_REGISTRATION_ID", "REG-1"),
                Setting("FISCAL_CASH_REGISTER_ID", "1"),
                Number("FISCAL_TOKEN_SECONDS", 3600));
            server.Start();
            Console.WriteLine($"Fiscal service listening on http://127.0.0.1:{port.ToString(CultureInfo.InvariantCulture)}/");
            Console.Out.Flush();
            // Runs until the process is killed; stdin may be /dev/null, so just sleep.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }

        private static int Number(string name, int fallback)
        {
            var text = Setting(name, null);
            if (text == null) return fallback;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)) return value;
            throw new ArgumentException($"{name} must be an integer, got '{text}'");
        }
    }
}
