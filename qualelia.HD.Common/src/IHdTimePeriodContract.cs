/*
 * Declares the session contract a time-period client uses to request data, set and activate
 * configuration, write, update and remove time periods, and read them back with their metadata and
 * signal subsets. It also inherits the login operations. The server answers through one-way
 * callbacks for validation, request responses, async reports and finished removals. Every
 * operation here is non-initiating, so Connect must open the session first.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	public interface IHdTimePeriodCallback : IHdSessionCallback
	{
		[OperationContract(IsOneWay = true)]
		void Validate(HdValidationMessage[] messages);

		/// <summary>
		/// Request returns void, so a client can receive data for it only through callbacks such as
		/// this one.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Response(TimePeriodRequestResponse response);

		[OperationContract(IsOneWay = true)]
		void SetAsyncReport(HdWriterReport report);

		/// <summary>
		/// Carries no data, so a client cannot tell from it which removal call has finished.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RemoveOperationFinished();
	}

	/// <summary>
	/// Derives from IHdLoginContract, so time-period clients have LoginUser, VerifyUser and
	/// GetCurrentUser on the same session.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdTimePeriodCallback))]
	public interface IHdTimePeriodContract : IHdSessionContract, IHdLoginContract
	{
		/// <summary>
		/// Requests a package of values from the HD-Store or a time period.
		/// </summary>
		/// <param name="request">Identifier of the request, defining what kind of data is needed.</param>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void Request(HdReaderRequest request);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<string> GetTimePeriodConfigNames(string storeName);

		/// <summary>
		/// SetSignalsSubset and GetSignalsSubset both use SignalIdCollection, but the setter names
		/// its second argument timePeriodName and the getter timePeriodConfigName.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool SetSignalsSubset(string storeName, string timePeriodName, SignalIdCollection signalIds);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool SetConfigAsync(TimePeriodWriterConfig timePeriodConfig);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool ActivateConfigAsync();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		TimePeriodResponse Write(TimePeriodWriterData timePeriod);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		TimePeriodResponse UpdateTimePeriod(string storeName, string timePeriodConfigName, TimePeriod timePeriod,
			string[] fieldsToUpdate = null);

		/// <summary>
		/// Removes by explicit ids and returns void, so this call itself gives the client no
		/// result.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void AsyncRemoveTimePeriods(string storeName, string timePeriodConfigName, List<long> ids);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void AsyncRemoveTimePeriodsRange(string storeName, string timePeriodConfigName, TimeRangeUtc range, bool removeOpen, bool startInRange, bool endInRange);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void AsyncRemoveTimePeriodInfoFields(string storeName, string timePeriodConfigName, ICollection<string> dbColumnNames);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		TimePeriodResponse GetMatchingTimePeriods(string storeName, string timePeriodConfigName, TimeRangeUtc range, List<TimePeriodInfoField> infoFields);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		TimePeriodResponse GetOpenTimePeriods(string storeName, string timePeriodConfigName);

		/// <summary>
		/// Takes timePeriodStoreName where the neighbouring calls take timePeriodConfigName, and
		/// addresses one period by its long id, the same id type AsyncRemoveTimePeriods takes.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		TimePeriod GetTimePeriod(string storeName, string timePeriodStoreName, long timePeriodId);

		/// <summary>
		/// GetMetaData selects entries by metaId; GetCurrentMetaData takes no such id.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<TimePeriodMetaData> GetMetaData(string storeName, string timePeriodConfigName, int metaId);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<TimePeriodMetaData> GetCurrentMetaData(string storeName, string timePeriodConfigName);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		SignalIdCollection GetSignalsSubset(string storeName, string timePeriodConfigName);
	}
}
