/*
 * Keeps two channel-handling modes, both Auto by default, and moves them to and from one named
 * profile section through the shared Util.profiler. Each enum is stored under its own key as its
 * integer value.
 */
using qualelia.Utilities.Interfaces;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
  [System.Serializable]
  public class PrefAdvanced
  {
    public AddChannelMode AddChannelMode;
    public DropChannelsMode DropChannelsMode;
    protected string section;

    public PrefAdvanced(string section)
    {
      this.section = section;
      AddChannelMode = AddChannelMode.Auto;
      DropChannelsMode = DropChannelsMode.Auto;
    }

    public void LoadFromRegistry()
    {
      IProfiler profiler = Util.profiler;
      // The current field value is passed as the fallback argument, so a fresh object supplies
      // Auto when it reads a section that has no stored value.
      AddChannelMode = (AddChannelMode) profiler.ReadProfileInt(section, "AddChannelMode", (int) AddChannelMode);
      DropChannelsMode = (DropChannelsMode)profiler.ReadProfileInt(section, "DropChannelsMode", (int)DropChannelsMode);
    }

    public void SaveToRegistry()
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileInt(section, "AddChannelMode", (int)AddChannelMode);
      profiler.WriteProfileInt(section, "DropChannelsMode", (int)DropChannelsMode);
    }
  }
}
