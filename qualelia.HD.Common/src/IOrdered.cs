/*
 * Lets an implementing type expose a settable integer position.
 */
namespace qualelia.HD.Common
{
    public interface IOrdered
    {
        int Order { get; set; }
    }
}
