/*
 * Cycle parameters that need no configuration: Configure returns a new Validation whatever it is
 * given, and CreateValues ignores x.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace cytaRio.Shared.Inspectra
{
  public class CycleParameters : RepetitiveParameters
  {

    public override Validation Configure(ProfileBase profile, Dictionary<string, StaticOrStringValue> namesToValues, ISignalSearcher rawDataList)
    {
      return new Validation();
    }

    public override RepetitiveParameterValues CreateValues(long x)
    {
      return new CCycleParameterValues();
    }
  }

  /// <summary>
  /// Adds no members of its own to RepetitiveParameterValues.
  /// </summary>
  public class CCycleParameterValues : RepetitiveParameterValues
  {
  }
}
