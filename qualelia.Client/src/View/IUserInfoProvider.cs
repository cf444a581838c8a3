/*
 * Reports users, Pda and Hd connection state and servers, and checks rights given as bit flags.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Client.View
{
  [Flags]
  public enum UserRights
  {
    // keep in sync with the plugin PlayerControl
    ChangeLayout = 4,
    UseMenuAndToolbar = 64,
    InteractWithViews = 256,
    HdAnnotation = 0x100000,
    HdAnnotationConfig = 0x200000,
    /// <summary>
    /// EventOverview and BasicHdEvents reuse the 0x100000 and 0x200000 bits, so they test the same
    /// rights as the annotation flags.
    /// </summary>
    EventOverview = HdAnnotation,
    BasicHdEvents = HdAnnotationConfig,
  }

  public interface IUserInfoProvider
  {
    event EventHandler OnUserChanged;

    List<UserInfo> GetUsers();
    
    UserInfo CurrentUserPda { get; }

    UserInfo CurrentUserHd { get; }

    bool IsPdaConnected { get; }

    bool IsHdConnected { get; }

    string CurrentServerPda { get; }

    string CurrentServerHd { get; }

    bool HasRight(UserRights flag);
  }
}
