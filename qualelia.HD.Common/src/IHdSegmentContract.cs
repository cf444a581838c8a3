using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The IHdSegmentContract interface defines the operation contract for the signaling to the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
	public interface IHdSegmentContract : IHdSessionContract
	{
		/// <summary>
		/// Gets the first HD segment according to the HdSegmentRequest
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdSegmentInfo GetSegmentFirst(HdSegmentRequest request);

		/// <summary>
		/// Gets the last HD segment according to the HdSegmentRequest
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false, Name = "GetLastSegment")]
		HdSegmentInfo GetSegmentLast(HdSegmentRequest request);

		/// <summary>
		/// Gets the HD segments according to the HdSegmentRequest
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdSegmentInfo> GetSegmentRange(HdSegmentRequest request);

		/// <summary>
		/// Gets the File information according to the HdSegmentInfo
		/// </summary>
		/// <param name="storePath"></param>
		/// <param name="segmentId"></param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdSegmentFileInfo GetFileInfo(UncPath storePath, long segmentId);

		/// <summary>
		/// Get segment ranges in db
		/// </summary>
		/// <param name="storePath"></param>
		/// <param name="includeAttachments">True to look for time ranges of attached segments</param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<TimeRangeUtc> GetStoreDataRanges(UncPath storePath, bool includeAttachments);
	}
}
