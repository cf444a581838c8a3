/*
 * Adds paired BeginRemoveReferences and EndRemoveReferences calls to the IDataProvider and
 * IDataProvider2 contracts, in two parallel interfaces.
 */
using qualelia;
using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View
{
    public interface IDelayedDataProvider : IDataProvider
    {
        void BeginRemoveReferences();
        void EndRemoveReferences();
    }

    public interface IDelayedDataProvider2 : IDataProvider2, IDataProvider
    {
        void BeginRemoveReferences();
        void EndRemoveReferences();
    }
}//end of namespace
