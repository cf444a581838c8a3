/*
 * Defines the calls a WCF service pushes back to the client during store migration. All four are
 * one-way, so the service sends each one without waiting for the client to handle it.
 */
using System.ServiceModel;

namespace qualelia.HD.Common.General
{
    public interface IHdStoreMigrationCallback : IHdSessionCallback
    {
        [OperationContract(IsOneWay = true)]
        void StoreMigrationRequestDone(int id, object result);

        [OperationContract(IsOneWay = true)]
        void ReportStoreMigrationStarted(string originServer, HdStoreConfig originConfig, string destinationServer, HdStoreConfig destinationConfig);

        [OperationContract(IsOneWay = true)]
        void ReportStoreMigrationProgress(StoreMigrationProgressMessage message);

        [OperationContract(IsOneWay = true)]
        void ReportStoreMigrationCompleted(bool success, string message, bool final);
    }
}
