/*
 * Describes a Wago module: its number and name, and, through WagoFunctionInfo, which signal number
 * carries each power value on each of three phase inputs. WagoInfo creates its WagoFunctionInfo
 * with a back reference to itself, which GetId uses to read the module number when building an id.
 * Phase inputs map to slots 0 to 2; setters ignore every other input, and getters report it as
 * absent.
 */
namespace cytaRio.Shared.Wago
{
    [global::System.Serializable]
    public class WagoGridMetadata : global::cytaRio.Shared.PQU.GridMetadata
    {
        public WagoGridMetadata(int modNr, string name) : base(modNr, name)
        {
        }
    }

    [global::System.Serializable]
    public class WagoInfo
    {
        /// <summary>
        /// Set to -1 by the constructor; GetId inserts it unchanged.
        /// </summary>
        public int ModuleNr;
        public string Name;
        public WagoFunctionInfo WagoFunctionInfo;

        public WagoInfo()
        {
            ModuleNr = -1;
            Name = string.Empty;
            this.WagoFunctionInfo = new WagoFunctionInfo(this);
        }
    }

    [global::System.Serializable]
    public class WagoFunctionInfo
    {
        private const int NrValues = 3;

        /// <summary>
        /// One PowerSignalNrs per phase, each created in the constructor so that no slot is null.
        /// </summary>
        private readonly global::cytaRio.Shared.PQU.PowerSignalNrs[] SignalNrs = new global::cytaRio.Shared.PQU.PowerSignalNrs[NrValues];

        private readonly WagoInfo wagoInfo;

        public WagoFunctionInfo(WagoInfo wagoInfo)
        {
            this.wagoInfo = wagoInfo;
            for (int i = 0; i < NrValues; i++)
            {
                this.SignalNrs[i] = new global::cytaRio.Shared.PQU.PowerSignalNrs();
            }
        }


        private static int GetIndex(global::cytaRio.Shared.PQU.PQUInput input)
        {
             switch (input)
             {
                 case global::cytaRio.Shared.PQU.PQUInput.PhasePower1:
                     return 0;

                 case global::cytaRio.Shared.PQU.PQUInput.PhasePower2:
                     return 1;

                 case global::cytaRio.Shared.PQU.PQUInput.PhasePower3:
                     return 2;

                 default:
                     return -1;
             }
        }

        public bool IsAvailable(global::cytaRio.Shared.PQU.PowerValue powerValue, global::cytaRio.Shared.PQU.PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return false;
            }

            // A negative signal number counts as not assigned.
            bool avail = (this.SignalNrs[index].GetSignalNr(powerValue) >= 0);
            return avail;
        }

        public int GetSignalNr(global::cytaRio.Shared.PQU.PowerValue powerValue, global::cytaRio.Shared.PQU.PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return -1;
            }

            return this.SignalNrs[index].GetSignalNr(powerValue);
        }

        public string GetId(global::cytaRio.Shared.PQU.PowerValue powerValue, global::cytaRio.Shared.PQU.PQUInput input)
        {
            int signalNr = this.GetSignalNr(powerValue, input);
            if (signalNr < 0)
            {
                return string.Empty;
            }

            int modNr = this.wagoInfo.ModuleNr;
            // Example: module 4 with signal 7 gives "[4:7]"; unassigned values and non-phase
            // inputs give an empty string instead.
            return $"[{modNr}:{signalNr}]";
        }

        public void SetInput(global::cytaRio.Shared.PQU.PQUInput pquInput, global::cytaRio.Shared.PQU.PowerValue powerValue, int signalNr)
        {
            int index = GetIndex(pquInput);
            // Inputs that are not phases are dropped without any signal.
            if (index < 0 || index >= NrValues)
            {
                return;
            }

            this.SignalNrs[index].SetSignalNr(powerValue, signalNr);
        }
    }
}
