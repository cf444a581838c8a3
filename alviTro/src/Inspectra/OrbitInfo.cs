/*
 * Describes an orbit calculation module: the ids of its X, Y and key-phasor inputs plus its
 * calculation properties, on top of the base module number and name. It adds value comparison,
 * cloning and per-function id strings.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
  [Serializable]
  public class OrbitInfo : CalculationInformation
  {
    public OrbitCalculationProperties CalculationProperties;

    public string XId;
    public string YId;
    public string KeyPhasorid;

    public OrbitInfo(int moduleNr, string moduleName) : base(moduleNr, moduleName)
    {
      XId = string.Empty;
      YId = string.Empty;
      KeyPhasorid = string.Empty;
    }

    public override ProfileBaseType ProfileType => ProfileBaseType.Orbit;

    public override InspectraEventMode EventMode => InspectraEventMode.AlertAlarm;

    public string GetId(OrbitFunction orbitFunction)
    {
      // Builds the id from the module id and the enum's numeric value; for example, module 3 with
      // a function whose value is 2 gives [3:2].
      return "[" + moduleId + ":" + (int) orbitFunction + "]";
    }

    public bool EqualsNotOverride(OrbitInfo other)
    {
      if (other == null) return false;

      if (!CalculationProperties.EqualsNotOverride(other.CalculationProperties)) return false;
      if (XId != other.XId) return false;
      if (YId != other.YId) return false;
      if (KeyPhasorid != other.KeyPhasorid) return false;
      
      return true;
    }

    public OrbitInfo Clone()
    {
      // The id strings are shared as they are; the properties are cloned when present and stay
      // null otherwise.
      return new OrbitInfo(moduleId, moduleName)
      {
        XId = XId,
        YId = YId,
        KeyPhasorid = KeyPhasorid,
        CalculationProperties = CalculationProperties?.Clone()
      };
    }
  }
}
