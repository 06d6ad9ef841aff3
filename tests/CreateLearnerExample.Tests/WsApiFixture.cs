using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CreateLearnerExample.Tests
{
    /// <summary>
    /// Starts stubs/WsApi on a free loopback port with a customer token of its own, points
    /// WSAPI_HOST at it before any service is used, and stops it at the end.
    /// </summary>
    public class WsApiFixture : IDisposable
    {
        private readonly Process _stub;

        public Guid CustomerToken { get; } = Guid.NewGuid();

        public WsApiFixture()
        {
            var project = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/WsApi"));
            _stub = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{project}\" -- --urls http://127.0.0.1:0 --CustomerToken {CustomerToken}")
            {
                RedirectStandardOutput = true
            });

            // The stand-in logs the address it bound; that line also says it is ready.
            string line;
            while ((line = _stub.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on: "))
            {
            }
            if (line == null)
            {
                throw new InvalidOperationException("stubs/WsApi stopped before it listened");
            }
            Environment.SetEnvironmentVariable("WSAPI_HOST", line.Substring(line.IndexOf("http")));
            _stub.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Dispose()
        {
            _stub.Kill(true);
        }
    }

    [CollectionDefinition("WsApi")]
    public class WsApiCollection : ICollectionFixture<WsApiFixture>
    {
    }
}
