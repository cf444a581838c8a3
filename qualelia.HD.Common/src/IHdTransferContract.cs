using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Chunks of one transfer share transferId. order gives their sequence, because callbacks may
	/// be processed out of order.
	/// </summary>
	public interface IHdTransferCallback : IHdSessionCallback
	{
		/// <summary>
		/// One-way chunk delivery. The receiver must reassemble the chunks by order.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void TransferData(int transferId, int order, byte[] data);

		/// <summary>
		/// One-way status message for a running transfer.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void TransferMessage(int transferId, HdValidationMessage msg);

		/// <summary>
		/// Ends the transfer with an error; no more chunks follow for this id.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void TransferFailed(int transferId);

		/// <summary>
		/// order is the final sequence number, so the receiver can check that no chunk is missing.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void TransferFinished(int transferId, int order);
	}
	
	/// <summary>
	/// The IHdTransferContract interface defines the operation contract for transferring big chunks of data between the HD-Server and the HD-Client (e.g. HD-Reader)
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdTransferCallback))]
	public interface IHdTransferContract : IHdSessionContract
	{
		/// <summary>
		/// Adds a transfer from the HD-Server to the HD-Client.
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		int AddTransfer(TransferRequest request);

		/// <summary>
		/// Starts a transfer from the HD-Server to the HD-Client with the passed id
		/// </summary>
		/// <param name="transferId"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool StartTransfer(int transferId);

		/// <summary>
		/// Cancels a transfer from the HD-Server to the HD-Client with the passed id
		/// </summary>
		/// <param name="transferId"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void CancelTransfer(int transferId);

		/// <summary>
		/// Uploads data from the HD-Client to the HD-Server with the passed id
		/// </summary>
		/// <param name="transferId"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void UploadData(int transferId, int order, byte[] data);

		/// <summary>
		/// Client-side end marker, mirroring TransferFinished. order lets the server check that all
		/// chunks arrived.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void UploadFinished(int transferId, int order);
	}
}
