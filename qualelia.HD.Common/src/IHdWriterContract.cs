using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Asynchronous feedback for writer sessions.
	/// </summary>
	public interface IHdWriterCallback : IHdSessionCallback
	{
		/// <summary>
		/// One-way validation results for a writer configuration.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Validate(HdValidationMessage[] messages);

		/// <summary>
		/// Report for SetConfigAsync, delivered after the call has returned.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void SetAsyncReport(HdWriterReport report);
	}

	/// <summary>
	/// The IHdWriterContract interface defines the operation contract for the communication of an qualelia writer with the HD-Server.
	/// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdWriterCallback))]
    public interface IHdWriterContract : IHdSessionContract, IHdUserContract
    {
		/// <summary>
		/// Sets the writer configuration
		/// </summary>
		/// <param name="writerConfig">The new writer configuration.</param>
		/// <param name="report">Report of processing, contains the store name.</param>
		/// <returns>The report of processing.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdWriterReport SetConfig(HdWriterConfig writerConfig, HdWriterReport report);

		/// <summary>
		/// Returns immediately; the outcome arrives through SetAsyncReport.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool SetConfigAsync(HdWriterConfig writerConfig, HdWriterReport report);

		/// <summary>
		/// report carries the store name of the configuration to switch on or off.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void ActivateConfig(HdWriterReport report, bool activate);

		/// <summary>
		/// Adds dynamic event signals and returns a map from string keys to int values.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		Dictionary<string, int> UpdateConfig(HdWriterReport report, List<DynEventWriterSignal> newSignals);

		/// <summary>
		/// A declared ArgumentException fault lets clients catch a typed FaultException.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		[FaultContract(typeof(System.ArgumentException))]
		int Write(HdWriterData data);

		/// <summary>
		/// Same signature and fault as Write, exposed as its own operation.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		[FaultContract(typeof(System.ArgumentException))]
		int WriteV2(HdWriterData data);

		/// <summary>
		/// Exposed on the wire as "GetBufferInputPct". Renaming the method keeps that wire name.
		/// </summary>
		[OperationContract(Name = "GetBufferInputPct", IsInitiating = false, IsTerminating = false)]
		int GetBufferPct();

		/// <summary>
		/// The writer hands a message to the server log.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void Log(HdValidationMessage msg);
	}
}
