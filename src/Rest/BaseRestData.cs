/*
 * Holds a fixed request body string given at construction.
 */
namespace Sync.ATM3
{
    public class BaseRestData : IRestData
    {
        public BaseRestData(string body)
        {
            Body = body;
        }

        public string Body { get; }
    }
}
