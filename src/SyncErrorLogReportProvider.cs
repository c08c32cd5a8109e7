/*
 * REST provider that downloads one sync error log report as a PDF. PrepareRequest builds a GET
 * request whose query string carries the log id, ApplyHeader adds the app key header, and
 * PrepareSyncErrorLogReport copies the response body into the given file. The base class sends the
 * request and hands back the response stream.
 */
using System;
using System.IO;
using System.Net;
using FTM.Shared;
using Sync.ATM3;
using WebServiceProxies.API3.ServiceProvider;

namespace FTM.Services.SyncErrorLogReporter
{
    internal class SyncErrorLogReportProvider : RestServiceProvider
    {
        private readonly string _syncErrorLogId;

        public SyncErrorLogReportProvider(string syncErrorLogId)
            : base("Ancestry")
        {
            _syncErrorLogId = syncErrorLogId;
        }

        protected override void PrepareRequest(out IRestRequest restRequest, out IRestData restData)
        {
            restData = new BaseRestData(string.Empty);
            // The request class appends this query string to its endpoint, so id "abc" gives
            // "?KEY=logs/abc".
            restRequest = new SyncErrorLogReportRequest("?KEY=logs/" + _syncErrorLogId);
        }

        protected override void ApplyHeader(HttpWebRequest webRequest)
        {
            webRequest.Headers.Add("APPKEY", "YOUR_APP_KEY");
        }

        public bool PrepareSyncErrorLogReport(string filePath)
        {
            var success = false;
            ProcessResponseStream((response, responseStream) =>
            {
                // The temp directory is created on demand because the caller builds filePath
                // inside it.
                if (!Directory.Exists(FileUtils.TempDirectory))
                {
                    Directory.CreateDirectory(FileUtils.TempDirectory);
                }

                using (var outputStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    // Copied in 4096-byte chunks until Read returns 0; FileMode.Create overwrites
                    // any earlier file at the same path.
                    var buffer = new byte[4096];
                    int readCount;
                    while ((readCount = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outputStream.Write(buffer, 0, readCount);
                    }
                }
                // Set only after the whole body is written, so false is returned when the callback
                // never runs or stops early.
                success = true;
            }, Guid.Empty);

            return success;
        }
    }
}
