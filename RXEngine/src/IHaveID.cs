/*
 * Interface for objects that expose a string identifier through ID.
 */
namespace RXEngine
{
    public interface IHaveID
    {
        string ID { get; }
    }
}
