/*
 * Converts timestamps between the local clock and the server clock, as long values.
 */
namespace qualelia.HD.Client.Interfaces
{
    public interface IHdTimeSynchronizer
    {
        long LocalToServer(long localTime);

        long ServerToLocal(long timestamp);
    }
}
