using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Every operation here is non-initiating, so a client must call Connect on the same session
	/// before StartErase, IsErasing or CancelErase. Progress and messages arrive through
	/// IHdEraseCallback.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdEraseCallback))]
    /// <summary>
	 /// The IHdEraseContract interface defines the operation contract for the signaling to the HD-Server.
	 /// </summary>
	public interface IHdEraseContract : IHdSessionContract
    {
        /// <summary>
        /// Starts erasing data
        /// </summary>
        /// <param name="storeName"></param>
        /// <param name="range"></param>
        /// <returns>returns success and possible error message</returns>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        KeyValuePair<bool, string> StartErase(string storeName, TimeRangeUtc range);

        /// <summary>
        /// checks if erasing in progress
        /// </summary>
        /// <returns></returns>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool IsErasing();

        /// <summary>
        /// cancels erasing
        /// </summary>
        /// <returns>false if already finished</returns>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool CancelErase();

    }
}
