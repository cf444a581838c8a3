/*
 * Receives a transfer's byte chunks by id and order, then its completion.
 */
namespace qualelia.HD.Client.Interfaces
{
    public interface IHdTransferUploader
    {
        void UploadData(int transferId, int order, byte[] data);

        void UploadFinished(int transferId, int order);
    }
}
