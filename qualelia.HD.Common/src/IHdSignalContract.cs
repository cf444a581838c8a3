/*
 * Declares how session clients read signal and store metadata from the server: whole signal lists,
 * per-store signals read at once or in windows, store names and types filtered by online,
 * diagnostic and mounted flags, note and event configs, dynamic event folders, time profiles,
 * global info fields and lost segments. Every contract operation is non-initiating, so Connect
 * from the session contract must be called first. The server reports changes through one-way
 * callbacks that it does not wait on.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
	public interface IHdSignalCallback : IHdSessionCallback
	{
		[OperationContract(IsOneWay = true)]
		void UpdateSignals();

		/// <summary>
		/// Exposed on the wire as UpdateStoreSignals, so clients and services must match that name
		/// rather than the method name.
		/// </summary>
		[OperationContract(IsOneWay = true, Name = "UpdateStoreSignals")]
		void UpdateSignalsData(string storeName, List<string> signalIds);

		/// <summary>
		/// Carries HdReaderSignal objects for one store, whereas UpdateSignalsData carries only
		/// string ids.
		/// </summary>
		[OperationContract(IsOneWay = true, Name = "SignalsAdded")]
		void SignalsAdded(string storeName, IEnumerable<HdReaderSignal> signalIds);
	}

	/// <summary>
	/// The IHdSignalContract interface defines the operation contract for the signaling to the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSignalCallback))]
	public interface IHdSignalContract : IHdSessionContract
	{
		/// <summary>
		/// Gets all signals for readers.
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdReaderStore> GetSignals();

		/// <summary>
		/// Gets the signals of a store.
		/// </summary>
		/// <param name="storeName">Name of the store.</param>
		/// <param name="maxSignals">Maximum count of signals (<c>0</c> = all)</param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdReaderStore GetStoreSignals(string storeName, int maxSignals);

		/// <summary>
		/// Takes a start index and a maximum count in place of GetStoreSignals' single maximum,
		/// letting a caller request a store's signals in successive windows.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		IEnumerable<HdReaderSignal> GetStoreSignalsChunks(string storeName, int startIndex, int maxSignals);

		/// <summary>
		/// Gets the names of all stores.
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<string> GetStoreNames(bool online, bool diagnostic, bool mounted);

		/// <summary>
		/// Returns name and HdStoreType pairs, using the same three filter flags as GetStoreNames.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<(string name, HdStoreType type)> GetStoreTypes(bool online, bool diagnostic, bool mounted);

		/// <summary>
		/// Gets all signals at a specific path.
		/// </summary>
		/// <param name="uncPath">The UncPath of the store.</param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdReaderStore GetSignalsAt(UncPath uncPath);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<EventNoteConfig> GetNoteSignals();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		string GetNewNoteSignalId(string storeName);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<EventConfig> GetEventSignals();

		/// <summary>
		/// Takes a store name and returns a byte array, whereas GetEventSignals takes no store name
		/// and returns EventConfig objects.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		byte[] GetEventSignalsSerialized(string storeName);

		/// <summary>
		/// Also takes a start index and maximum count, like GetStoreSignalsChunks, here for the
		/// folder at the given path.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		DynEventFolder GetDynEventFolder(string storeName, string path, int startIndex, int maxSignals);

		/// <summary>
		/// Takes an event id instead of a path, in contrast to GetDynEventFolder.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		DynEventFolder GetDynEventParentFolder(string storeName, string EventId);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdWriterProfile GetTimeProfile(string storeName, int profileId);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<String> GetGlobalInfoFieldKeys(string storeName);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<GlobalInfoField> GetGlobalInfoFields(string storeName, IEnumerable<string> keys);

		/// <summary>
		/// GetLostSegments, SearchForLostSegment and ReactivateLostSegments all use
		/// SegmentReactivationInfo, so entries listed by this call can be passed to the other two.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<SegmentReactivationInfo> GetLostSegments(string storeName);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		string SearchForLostSegment(string storeName, SegmentReactivationInfo segment);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void ReactivateLostSegments(string storeName, List<SegmentReactivationInfo> segments);
	}
}
