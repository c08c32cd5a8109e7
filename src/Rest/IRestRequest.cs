/*
 * Describes one HTTP request; RedirectedURL receives the response's final address.
 */
namespace Sync.ATM3
{
    public interface IRestRequest
    {
        string Method { get; }

        int Timeout { get; }

        string Accept { get; }

        string ContentType { get; }

        string EndPoint { get; }

        string RedirectedURL { get; set; }
    }
}
