/*
 * Supplies the request body text; null or empty sends none.
 */
namespace Sync.ATM3
{
    public interface IRestData
    {
        string Body { get; }
    }
}
