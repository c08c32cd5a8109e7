/*
 * Describes a fixed GET request for a PDF report, with the endpoint formed by appending the
 * caller's query string.
 */
using Sync.ATM3;

namespace FTM.Services.SyncErrorLogReporter
{
    internal class SyncErrorLogReportRequest : IRestRequest
    {
        private readonly string _requestData;
        public SyncErrorLogReportRequest(string requestData)
        {
            _requestData = requestData;
        }
        public string Method => "GET";

        /// <summary>
        /// In milliseconds: 180 * 1000 = 180000 ms, i.e. three minutes.
        /// </summary>
        public int Timeout => 180 * 1000;

        public string Accept => "application/pdf";

        public string ContentType => "application/pdf; charset=utf-8";

        public virtual string EndPoint => "https://logs-parser.example/getaa.php" + _requestData;

        public string RedirectedURL { get; set; }
    }
}
