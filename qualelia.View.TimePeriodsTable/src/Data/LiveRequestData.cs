/*
 * Pairs a TimePeriodRequest with a group Guid and exposes the request's store, config name and id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using qualelia.HD.Common;

namespace qualelia.View.TimePeriodsTable.Data;

internal class LiveRequestData
{
  public LiveRequestData(TimePeriodRequest request, Guid requestGroupId)
  {
    this.Request = request;
    this.RequestGroupId = requestGroupId;
  }

  public TimePeriodRequest Request { get; }
  public string StoreName => this.Request.StoreName;
  public string TimePeriodConfigName => this.Request.TimePeriodConfigName;
  public int RequestId => this.Request.RequestId;

  public Guid RequestGroupId { get; }

  public void CancelRequest()
  {
    // Writes into the shared request object, so every holder of that request sees id -1.
    this.Request.RequestId = -1;
  }
}
