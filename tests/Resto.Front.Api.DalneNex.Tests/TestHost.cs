using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FiscalService;
using FrontHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.DalneNex.Tests;

/// <summary>
/// The host stand-in with its output captured; the plug-in keeps its database in one folder per run.
/// </summary>
internal sealed class TestHost : IDisposable
{
    private static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "dalnenex-tests", Guid.NewGuid().ToString("N"));

    public readonly StringWriter Output = new();
    public readonly Host Host;

    public TestHost(bool loadPlugin = true)
    {
        Host = new Host(Output, TextWriter.Null, DataDirectory);
        if (loadPlugin)
            Host.LoadPlugin();
    }

    /// <summary>Runs one command and returns what it printed.</summary>
    public string Run(string line)
    {
        var start = Output.GetStringBuilder().Length;
        Host.Execute(line);
        return Output.ToString().Substring(start);
    }

    /// <summary>Sets the device settings that the next 'device' command takes from the environment.</summary>
    public static void DeviceEnvironment(int port, string clientId, string secret = "secret")
    {
        Environment.SetEnvironmentVariable("FRONT_ENDPOINT", $"http://127.0.0.1:{port}/");
        Environment.SetEnvironmentVariable("FRONT_CLIENT_ID", clientId);
        Environment.SetEnvironmentVariable("FRONT_CLIENT_SECRET", secret);
        Environment.SetEnvironmentVariable("FRONT_REGISTRATION_ID", "REG-1");
        Environment.SetEnvironmentVariable("FRONT_CASH_REGISTER_ID", "1");
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static FiscalServer StartService(int port, int tokenSeconds = 3600)
    {
        var server = new FiscalServer(port, "client", "secret", "REG-1", "1", tokenSeconds);
        server.Start();
        return server;
    }

    public void Dispose() => Host.Dispose();
}
