/*
 * Tests SyncErrorLogReportProvider against the local log parser server, reached through the
 * process-wide default web proxy. Each test gets a fresh log folder and log id. The constructor
 * starts the server and routes every WebRequest through it, trusting only the server's own
 * certificate by hash. Dispose restores both global settings and removes the served folder and the
 * downloaded file. One test expects the served bytes to arrive unchanged; the other expects the
 * 404 to reach the caller as a WebException with no file written.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using FTM.Services.SyncErrorLogReporter;
using FTM.Shared;
using LogParser;
using Xunit;

namespace SyncErrorLogReporter.Tests
{
    // The provider as SyncErrorLogManager calls it, with the log parser stand-in reached through the default web proxy,
    // its own test certificate trusted.
    public sealed class SyncErrorLogReportProviderTests : IDisposable
    {
        private readonly IWebProxy _defaultProxy = WebRequest.DefaultWebProxy;
        private readonly RemoteCertificateValidationCallback _defaultValidation = ServicePointManager.ServerCertificateValidationCallback;
        private readonly string _logFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _syncErrorLogId = Guid.NewGuid().ToString("N");
        private readonly string _filePath;
        private readonly LogParserServer _server;

        public SyncErrorLogReportProviderTests()
        {
            Directory.CreateDirectory(_logFolder);
            _filePath = Path.Combine(FileUtils.TempDirectory, _syncErrorLogId + ".pdf");
            // Port 0 lets the OS choose a free port, which is then read back through Port for the
            // proxy.
            _server = new LogParserServer(0, _logFolder);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", _server.Port);
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                certificate.GetCertHashString() == _server.Certificate.GetCertHashString();
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _defaultProxy;
            ServicePointManager.ServerCertificateValidationCallback = _defaultValidation;
            _server.Dispose();
            Directory.Delete(_logFolder, true);
            File.Delete(_filePath);
        }

        [Fact]
        public void DownloadsTheReportServedForTheLogId()
        {
            // Arbitrary bytes, expected back byte for byte in the downloaded file.
            var report = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2d, 0x31, 0x0a, 0x00, 0xff };
            File.WriteAllBytes(Path.Combine(_logFolder, _syncErrorLogId + ".pdf"), report);

            var result = new SyncErrorLogReportProvider(_syncErrorLogId).PrepareSyncErrorLogReport(_filePath);

            Assert.True(result);
            Assert.Equal(report, File.ReadAllBytes(_filePath));
        }

        [Fact]
        public void LogTheServiceDoesNotHaveReachesTheCallerAndWritesNoFile()
        {
            var provider = new SyncErrorLogReportProvider(_syncErrorLogId);

            var exception = Assert.Throws<WebException>(() => provider.PrepareSyncErrorLogReport(_filePath));

            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)exception.Response).StatusCode);
            Assert.False(File.Exists(_filePath));
        }
    }
}
