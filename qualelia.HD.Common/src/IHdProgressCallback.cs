using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The IHdProgressCallback interface defines the operation contract for the callback from the HD-Server.
	/// </summary>
	public interface IHdProgressCallback : IHdSessionCallback
	{
		/// <summary>
		/// Method to send/receive progress information to the client/server.
		/// </summary>
		/// <param name="percent"></param>
		/// <param name="msg"></param>
		[OperationContract(IsOneWay = true)]
		void ReportProgress(int percent, string msg);

		/// <summary>
		/// One-way end signal of a long-running operation. It is sent after the last
		/// ReportProgress, and success tells whether result is output or an error.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Completed(string result, bool success); 
	}
}
