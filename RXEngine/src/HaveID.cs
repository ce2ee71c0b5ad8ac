/*
 * Gives derived classes a public id field, which the ID property exposes read-only for IHaveID.
 */
namespace RXEngine
{
    public class HaveID : IHaveID
    {
		public string id;

        public string ID { get { return id; } }
    }
}
