using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fendaLia.Tests
{
    /// <summary>
    /// A temporary folder for one test, with the device stand-in's root (PORTABLE_DEVICE_ROOT) below it.
    /// </summary>
    public class TestFolders : IDisposable
    {
        public TestFolders()
        {
            this.Root = Path.Combine(Path.GetTempPath(), "cam-tests-" + Guid.NewGuid().ToString("N"));
            this.DeviceRoot = Path.Combine(this.Root, "devices");
            Directory.CreateDirectory(this.DeviceRoot);
            Environment.SetEnvironmentVariable("PORTABLE_DEVICE_ROOT", this.DeviceRoot);
        }

        public string Root { get; }

        public string DeviceRoot { get; }

        /// <summary>
        /// Starts an HTTP listener on a free port of this machine; returns it with its base URL "http://127.0.0.1:port".
        /// </summary>
        public static HttpListener StartLocalListener(out string baseUrl)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            return listener;
        }

        /// <summary>
        /// Writes a file below the root, making its folders; returns its full path.
        /// </summary>
        public string WriteFile(string relativePath, string content = "data")
        {
            var path = Path.Combine(this.Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PORTABLE_DEVICE_ROOT", null);
            try
            {
                Directory.Delete(this.Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
