using System.Collections.Generic;
using System.ServiceModel;
using qualelia.HD.Common.General;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Aggregates every callback the reader's inherited service contracts can raise, since one
	/// duplex channel carries one callback contract.
	/// </summary>
	public interface IHdReaderCallback : IHdSignalCallback, IHdSessionCallback, IHdTransferCallback, IHdNotifyCallback, IHdStoreMigrationCallback
	{
		/// <summary>
		/// Asynchronous answer to Request. It may arrive after other callbacks, so it must be
		/// matched to its request by content.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Response(HdReaderResponse response);

		/// <summary>
		/// Parallel arrays: storeStamps[i] belongs to storeNames[i], so both lengths must match.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void AdvanceTime(string[] storeNames, long[] storeStamps);

		/// <summary>
		/// Advance time for new stores created by User or TimePeriod Writer
		/// </summary>
		/// <param name="storeNames"></param>
		/// <param name="advanceTicks"></param>
		/// <param name="cleanTicks"></param>
		/// <remarks>store stamps of stores not active in QUALELIA-HD Reader are ignored</remarks>
		[OperationContract(IsOneWay = true)]
		void AdvanceTimeV2(List<string> storeNames, List<long> advanceTicks, List<long> cleanTicks);

		/// <summary>
		/// One-way hint to re-read GetQueries or GetHdQueries.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateQueries();
	}

	/// <summary>
	/// The IHdReaderContract interface defines the operation contract for the reading of signals from HD via the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdReaderCallback))]
	public interface IHdReaderContract : IHdSignalContract, IHdSessionContract, IHdSegmentContract, IHdUserContract, IHdADUserContract,
		IHdTransferContract, IHdNotifyContract, IHdStoreMigrationContract
	{

		/// <summary>
		/// Opaque byte exchange. The format is defined by the implementation and not checked here.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		byte[] Authenticate(byte[] data);

		/// <summary>
		/// Requests a package of values from the HD-Store.
		/// </summary>
		/// <param name="request">Identifier of the request, defining what kind of data is needed.</param>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void Request(HdReaderRequest request);

		/// <summary>
		/// Gets the queries.
		/// </summary>
		/// <returns>The <c>List</c> of <c>HdQuery</c>s.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List< MultiEventQuery> GetQueries();

		/// <summary>
		/// Queries grouped by type. A type with no queries may simply be absent from the
		/// dictionary.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		Dictionary<HdQueryType, List<MultiHdQuery>> GetHdQueries();

		/// <summary>
		/// Reads if the license with the given number is available for this connection.
		/// </summary>
		/// <param name="license">The license number to read.</param>
		/// <returns>A KeyValuePair with Key = true if the license was already acquired, and the Value the license status.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		KeyValuePair<bool, byte> ReadLicense(int license);

		/// <summary>
		/// Acquires the license with the given number for this connection.
		/// </summary>
		/// <param name="license">The license number to acquire.</param>
		/// <returns>True if the license was acquired, false otherwise.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool AcquireLicense(int license);

		/// <summary>
		/// Releases a license that was acquired by this connection.
		/// </summary>
		/// <param name="license">The license number to release.</param>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void ReleaseLicense(int license);
	}
}
