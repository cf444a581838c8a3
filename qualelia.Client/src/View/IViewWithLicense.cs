using System;
using System.Collections.Generic;

namespace qualelia.Client.View
{
  /// <summary>
  /// Views with the option to be licensed or not without error dialog
  /// </summary>
  public interface ILicensedOptionsView
  {
    /// <summary>
    /// GetOptionLicenses and SetOptionLicenseValues use two arrays that correspond entry by entry.
    /// </summary>
    int[] GetOptionLicenses();

    void SetOptionLicenseValues(int[] values);

    event EventHandler OptionLicensesChanged;
  }

  /// <summary>
  /// Use this if your view should receive asynchronous licenses
  /// </summary>
  public interface ILicensedView2 : ILicensedView
  {
    /// <summary>
    /// Lets the host collect the channels that need licences before the licences arrive
    /// asynchronously.
    /// </summary>
    void GetChannelsForLicensing(List<string> channels);
  }
}
