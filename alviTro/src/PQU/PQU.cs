using System;

namespace cytaRio.Shared.PQU
{
    #region Phasor

    /// <summary>
    /// Class that holds the PQU phasor function info. It contains methods to manage the signal numbers of the individual values.
    /// </summary>
    [Serializable]
    public class PQUFunctionPhasorInfo : PQUFunctionInfo
    {
        /// <summary>
        /// Kept next to the signal numbers so the interval travels with this info when it is
        /// serialized; nothing in this class reads it.
        /// </summary>
        public PQUAggregationIntervalType AggregationIntervalType;

        /// <summary>
        /// One slot each for L1, L2, L3 and N, in the order GetInputNr returns them; voltages and
        /// currents get separate arrays of this length.
        /// </summary>
        private const int NrValues = 4;
        private readonly PhasorSignalNrs[] VoltageNrs = new PhasorSignalNrs[NrValues];
        private readonly PhasorSignalNrs[] CurrentNrs = new PhasorSignalNrs[NrValues];

        /// <summary>
        /// ctor, base needs calcInfo so mustn't be omitted
        /// </summary>
        /// <param name="calcInfo"></param>
        public PQUFunctionPhasorInfo(PQUCalcInfo calcInfo)
            : base(calcInfo)
        {
            // Every slot is filled here, so the lookups below never meet a null entry and an unset
            // value reads as "not available" instead of throwing.
            for (int i = 0; i < NrValues; ++i)
            {
                VoltageNrs[i] = new PhasorSignalNrs();
                CurrentNrs[i] = new PhasorSignalNrs();
            }
        }

        /// <summary>
        /// Returns true if a signal nr for the phasor value, voltage/current and value nr (0..3) exists
        /// </summary>
        /// <param name="phasorValue"></param>
        /// <param name="bVoltage"></param>
        /// <param name="nr"></param>
        /// <returns></returns>
        public bool IsAvailable(PhasorValue phasorValue, bool bVoltage, int nr)
        {
            return GetSignalNr(phasorValue, bVoltage, nr) >= 0;
        }

        /// <summary>
        /// Gets the signal nr for a phasor value, voltage/current and value nr (0..3).
        /// Indices are L1, L2, L3 and N.
        /// </summary>
        /// <param name="phasorValue"></param>
        /// <param name="bVoltage"></param>
        /// <param name="nr"></param>
        /// <returns>-1 if not exists, zero-based signal nr of available</returns>
        public int GetSignalNr(PhasorValue phasorValue, bool bVoltage, int nr)
        {
            // An out-of-range nr gives -1, the same answer as an unset signal, so callers only
            // need the single ">= 0" check that IsAvailable does.
            if (nr < 0 || nr >= NrValues)
            {
                return -1;
            }

            int index;
            if (bVoltage)
            {
                index = VoltageNrs[nr].GetSignalNr(phasorValue);
            }
            else
            {
                index = CurrentNrs[nr].GetSignalNr(phasorValue);
            }

            return index;
        }

        /// <summary>
        /// Gets the node reference ID to the ampltude or phase of a phasor.
        /// </summary>
        /// <param name="phasorValue"></param>
        /// <param name="bVoltage"></param>
        /// <param name="nr"></param>
        /// <returns></returns>
        public string GetId(PhasorValue phasorValue, bool bVoltage, int nr)
        {
            // An unset or out-of-range phasor gives an empty string rather than a reference with
            // -1 in it, so callers can test the result for emptiness.
            int index = GetSignalNr(phasorValue, bVoltage, nr);
            if (index < 0)
            {
                return string.Empty;
            }

            int moduleNr = CalcInfo.ModuleNr;
            // Reference format is "[module:signal]"; module 3 with signal 17 gives "[3:17]".
            return "[" + moduleNr + ":" + index + "]";
        }

        public string GetId(PhasorValue phasorValue, PQUInput pquInput)
        {
            // Any input that is not a current counts as a voltage here, so an input that
            // GetInputNr does not know ends in the -1 branch and yields an empty id.
            return GetId(phasorValue, IsVoltage(pquInput), GetInputNr(pquInput));
        }

        /// <summary>
        /// Sets the signal nr for the given phasor value.
        /// </summary>
        /// <param name="pquInput"></param>
        /// <param name="phasorValue"></param>
        /// <param name="signalNr"></param>
        public void SetInput(PQUInput pquInput, PhasorValue phasorValue, int signalNr)
        {
            // Line voltages share slots with phase voltages (for example LineVoltage12 and
            // PhaseVoltage1 both map to 0), so setting one overwrites the other.
            int nr = GetInputNr(pquInput);
            if (nr < 0 || nr >= NrValues)
            {
                return;
            }

            // The test is on current rather than voltage, so every non-current input with a valid
            // nr lands in the voltage array.
            if (IsCurrent(pquInput))
            {
                CurrentNrs[nr].SetSignalNr(phasorValue, signalNr);
            }
            else
            {
                VoltageNrs[nr].SetSignalNr(phasorValue, signalNr);
            }
        }

        /// <summary>
        /// Returns true if the input is a current.
        /// </summary>
        /// <param name="pquInput"></param>
        /// <returns></returns>
        public static bool IsCurrent(PQUInput pquInput)
        {
            // Exactly these four inputs are currents; every other input value, including power and
            // group inputs, is treated as a voltage by IsVoltage.
            return pquInput == PQUInput.PhaseCurrent1 ||
                   pquInput == PQUInput.PhaseCurrent2 ||
                   pquInput == PQUInput.PhaseCurrent3 ||
                   pquInput == PQUInput.PhaseCurrentN;
        }

        /// <summary>
        /// Returns true if the input is a voltage.
        /// </summary>
        /// <param name="pquInput"></param>
        /// <returns></returns>
        public static bool IsVoltage(PQUInput pquInput)
        {
            return !IsCurrent(pquInput);
        }

        /// <summary>
        /// Returns 0...3 for L1, L2, L3, N, else -1.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static int GetInputNr(PQUInput input)
        {
            // Currents, phase voltages and line voltages of the same conductor map to the same
            // index; the line voltages have no N entry, so N is reached only through PhaseCurrentN
            // or PhaseVoltageN.
            switch (input)
            {
                case PQUInput.PhaseCurrent1:
                case PQUInput.PhaseVoltage1:
                case PQUInput.LineVoltage12:
                    return 0; // L1
                case PQUInput.PhaseCurrent2:
                case PQUInput.PhaseVoltage2:
                case PQUInput.LineVoltage23:
                    return 1; // L2
                case PQUInput.PhaseCurrent3:
                case PQUInput.PhaseVoltage3:
                case PQUInput.LineVoltage31:
                    return 2; // L3
                case PQUInput.PhaseCurrentN:
                case PQUInput.PhaseVoltageN:
                    return 3; // N
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns true if the phasor for currents can be calculated for the source signal defintion.
        /// </summary>
        /// <returns></returns>
        public bool PhasorCurrentsSupported()
        {
            return IsSupportedHelp(false);
        }

        /// <summary>
        /// Returns true if the phasor for voltages can be calculated for the source signal defintion.
        /// </summary>
        /// <returns></returns>
        public bool PhasorVoltagesSupported()
        {
            return IsSupportedHelp(true);
        }

        /// <summary>
        /// A single-phase grid needs amplitude and phase on slots 0 and 1; any other grid type
        /// needs them on slots 0..2. N (slot 3) is never needed, and a missing grid info always
        /// means "not supported".
        /// </summary>
        private bool IsSupportedHelp(bool bVoltage)
        {
            PQUGridInfo gridInfo = CalcInfo.GridInfo;

            if (gridInfo == null)
            {
                return false;
            }

            if (gridInfo.GridType == PQUGridType.SinglePhase)
            {
                return IsAvailable(PhasorValue.Amplitude, bVoltage, 0) &&
                       IsAvailable(PhasorValue.Amplitude, bVoltage, 1) &&
                       IsAvailable(PhasorValue.Phase, bVoltage, 0) &&
                       IsAvailable(PhasorValue.Phase, bVoltage, 1);
            }

            return IsAvailable(PhasorValue.Amplitude, bVoltage, 0) &&
                   IsAvailable(PhasorValue.Amplitude, bVoltage, 1) &&
                   IsAvailable(PhasorValue.Amplitude, bVoltage, 2) &&
                   IsAvailable(PhasorValue.Phase, bVoltage, 0) &&
                   IsAvailable(PhasorValue.Phase, bVoltage, 1) &&
                   IsAvailable(PhasorValue.Phase, bVoltage, 2);
        }
    }

    #endregion

    #region Power

    /// <summary>
    /// Holds the signal numbers for the power values (in pda).
    /// </summary>
    [Serializable]
    public class PowerSignalNrs
    {
        /// <summary>
        /// Crreates an instance.
        /// </summary>
        public PowerSignalNrs()
        {
            // -1 marks a value as not configured; GetSignalNr and IsAvailable depend on this
            // sentinel, so 0 must not be used as the default.
            ActivePowerSignalNr = -1;
            ReactivePowerSignedSignalNr = -1;
            ReactivePowerUnsignedSignalNr = -1;
            ApparentPowerSignalNr = -1;
            PowerFactorSignalNr = -1;
        }

        /// <summary>
        /// Default is -1=not used.
        /// </summary>
        private int ActivePowerSignalNr;
        private int ReactivePowerSignedSignalNr;
        private int ReactivePowerUnsignedSignalNr;
        private int ApparentPowerSignalNr;
        private int PowerFactorSignalNr;

        /// <summary>
        /// Gets the current output signal nr based on the power value.
        /// </summary>
        /// <param name="powerValue"></param>
        /// <returns></returns>
        public int GetSignalNr(PowerValue powerValue)
        {
            // An unknown power value reads as -1, the same as not configured.
            switch (powerValue)
            {
                case PowerValue.ActivePower:
                    return ActivePowerSignalNr;
                case PowerValue.ReactivePowerSigned:
                    return ReactivePowerSignedSignalNr;
                case PowerValue.ReactivePowerUnsigned:
                    return ReactivePowerUnsignedSignalNr;
                case PowerValue.ApparentPower:
                    return ApparentPowerSignalNr;
                case PowerValue.PowerFactor:
                    return PowerFactorSignalNr;
            }

            return -1;
        }

        /// <summary>
        /// Sets the current output signal nr based on the power value.
        /// </summary>
        /// <param name="powerValue"></param>
        /// <param name="signalNr"></param>
        public void SetSignalNr(PowerValue powerValue, int signalNr)
        {
            // An unknown power value is ignored without an error.
            switch (powerValue)
            {
                case PowerValue.ActivePower:
                    ActivePowerSignalNr = signalNr;
                    break;
                case PowerValue.ReactivePowerSigned:
                    ReactivePowerSignedSignalNr = signalNr;
                    break;
                case PowerValue.ReactivePowerUnsigned:
                    ReactivePowerUnsignedSignalNr = signalNr;
                    break;
                case PowerValue.ApparentPower:
                    ApparentPowerSignalNr = signalNr;
                    break;
                case PowerValue.PowerFactor:
                    PowerFactorSignalNr = signalNr;
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the PQU function info for the PQU function power.
    /// </summary>
    [Serializable]
    public class PQUFunctionPowerInfo : PQUFunctionInfo
    {
        public PQUAggregationIntervalType AggregationIntervalType;

        private const int NrValues = 4;
        /// <summary>
        /// Index 0 holds the totals from the grid (AllPowersFromGrid) and indices 1..3 hold the
        /// per-phase powers; see GetIndex.
        /// </summary>
        private readonly PowerSignalNrs[] SignalNrs = new PowerSignalNrs[NrValues];

        public PQUFunctionPowerInfo(PQUCalcInfo calcInfo)
            : base(calcInfo)
        {
            for (int i = 0; i < NrValues; ++i)
            {
                SignalNrs[i] = new PowerSignalNrs();
            }
        }

        /// <summary>
        /// Translates the PQUinput in an index 0,1,2,3 for easy iteration.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static int GetIndex(PQUInput input)
        {
            // Only these four inputs have storage; any other input gives -1, which makes the
            // getters report "not available" and the setter do nothing.
            switch (input)
            {
                case PQUInput.AllPowersFromGrid:
                    return 0;
                case PQUInput.PhasePower1:
                    return 1;
                case PQUInput.PhasePower2:
                    return 2;
                case PQUInput.PhasePower3:
                    return 3;
            }

            return -1;
        }

        /// <summary>
        /// Returns true if a signal nr for the power value
        /// </summary>
        /// <param name="powerValue"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsAvailable(PowerValue powerValue, PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return false;
            }

            return SignalNrs[index].GetSignalNr(powerValue) >= 0;
        }

        public int GetSignalNr(PowerValue powerValue, PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return -1;
            }

            return SignalNrs[index].GetSignalNr(powerValue);
        }

        public string GetId(PowerValue powerValue, PQUInput input)
        {
            // The signal nr, not the slot index, goes into the reference; unset values give an
            // empty string.
            int index = GetSignalNr(powerValue, input);
            if (index < 0)
            {
                return string.Empty;
            }

            int moduleNr = CalcInfo.ModuleNr;
            return "[" + moduleNr + ":" + index + "]";
        }

        /// <summary>
        /// Sets the signal nr for the given power value.
        /// </summary>
        /// <param name="pquInput"></param>
        /// <param name="powerValue"></param>
        /// <param name="signalNr"></param>
        public void SetInput(PQUInput pquInput, PowerValue powerValue, int signalNr)
        {
            int nr = GetIndex(pquInput);
            // GetIndex only returns -1..3, so the upper-bound check is just a guard for a smaller
            // NrValues.
            if (nr < 0 || nr >= NrValues)
            {
                return;
            }

            SignalNrs[nr].SetSignalNr(powerValue, signalNr);
        }
    }

    #endregion

    #region Symmetry

    /// <summary>
    /// Holds the signal numbers for the symmetry values (in pda).
    /// </summary>
    [Serializable]
    public class SymmetrySignalNrs
    {
        public SymmetrySignalNrs()
        {
            // All fourteen fields start at -1 (not configured), including the two ratio fields.
            Phase1AmpSignalNr = -1;
            Phase2AmpSignalNr = -1;
            Phase3AmpSignalNr = -1;
            PositiveAmpSignalNr = -1;
            NegativeAmpSignalNr = -1;
            ZeroAmpSignalNr = -1;
            Phase1AngleSignalNr = -1;
            Phase2AngleSignalNr = -1;
            Phase3AngleSignalNr = -1;
            PositiveAngleSignalNr = -1;
            NegativeAngleSignalNr = -1;
            ZeroAngleSignalNr = -1;
            PhaseNegativeRatio = -1;
            PhaseZeroRatio = -1;
        }

        /// <summary>
        /// Default is -1=not used.
        /// </summary>
        private int Phase1AmpSignalNr; private int Phase2AmpSignalNr; private int Phase3AmpSignalNr;
        private int PositiveAmpSignalNr; private int NegativeAmpSignalNr; private int ZeroAmpSignalNr;
        private int Phase1AngleSignalNr; private int Phase2AngleSignalNr; private int Phase3AngleSignalNr;
        private int PositiveAngleSignalNr; private int NegativeAngleSignalNr; private int ZeroAngleSignalNr;
        private int PhaseNegativeRatio; private int PhaseZeroRatio;

        /// <summary>
        /// Gets the current output signal nr based on the symmetry value.
        /// </summary>
        /// <param name="symmetryValue"></param>
        /// <param name="bAmplitude"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public int GetSignalNr(SymmetryValue symmetryValue, bool bAmplitude, PQUInput input)
        {
            // For Phases, any input that is not phase 1 or phase 2 falls through to the phase-3
            // field, so an unexpected input returns the L3 value rather than -1.
            if (symmetryValue == SymmetryValue.Phases)
            {
                if (bAmplitude)
                {
                    if (input == PQUInput.PhaseVoltage1 || input == PQUInput.PhaseCurrent1)
                        return Phase1AmpSignalNr;
                    if (input == PQUInput.PhaseCurrent2 || input == PQUInput.PhaseVoltage2)
                        return Phase2AmpSignalNr;
                    return Phase3AmpSignalNr;
                }

                if (input == PQUInput.PhaseVoltage1 || input == PQUInput.PhaseCurrent1)
                    return Phase1AngleSignalNr;
                if (input == PQUInput.PhaseCurrent2 || input == PQUInput.PhaseVoltage2)
                    return Phase2AngleSignalNr;
                return Phase3AngleSignalNr;
            }
            if (symmetryValue == SymmetryValue.Positive)
            {
                if (bAmplitude)
                    return PositiveAmpSignalNr;
                return PositiveAngleSignalNr;
            }
            if (symmetryValue == SymmetryValue.Negative)
            {
                if (bAmplitude)
                    return NegativeAmpSignalNr;
                return NegativeAngleSignalNr;
            }
            if (symmetryValue == SymmetryValue.Zero)
            {
                if (bAmplitude)
                    return ZeroAmpSignalNr;
                return ZeroAngleSignalNr;
            }

            // An unknown symmetry value reads as -1, the same as not configured.
            return -1;
        }

        public void SetSignalNr(SymmetryValue symmetryValue, bool bAmplitude, int signalNr, PQUInput input)
        {
            if (symmetryValue == SymmetryValue.Phases)
            {
                if (bAmplitude)
                {
                    // Same fallback as in GetSignalNr: any input other than phase 1 or phase 2
                    // writes the phase-3 field.
                    if (input == PQUInput.PhaseVoltage1 || input == PQUInput.PhaseCurrent1)
                        Phase1AmpSignalNr = signalNr;
                    else if (input == PQUInput.PhaseCurrent2 || input == PQUInput.PhaseVoltage2)
                        Phase2AmpSignalNr = signalNr;
                    else
                        Phase3AmpSignalNr = signalNr;
                }
                else // angle
                {
                    if (input == PQUInput.PhaseVoltage1 || input == PQUInput.PhaseCurrent1)
                        Phase1AngleSignalNr = signalNr;
                    else if (input == PQUInput.PhaseCurrent2 || input == PQUInput.PhaseVoltage2)
                        Phase2AngleSignalNr = signalNr;
                    else
                        Phase3AngleSignalNr = signalNr;
                }
            }
            else if (symmetryValue == SymmetryValue.Positive)
            {
                if (bAmplitude)
                    PositiveAmpSignalNr = signalNr;
                else
                    PositiveAngleSignalNr = signalNr;
            }
            else if (symmetryValue == SymmetryValue.Negative)
            {
                if (bAmplitude)
                    NegativeAmpSignalNr = signalNr;
                else
                    NegativeAngleSignalNr = signalNr;
            }
            else if (symmetryValue == SymmetryValue.Zero)
            {
                if (bAmplitude)
                    ZeroAmpSignalNr = signalNr;
                else
                    ZeroAngleSignalNr = signalNr;
            }
        }

        /// <summary>
        /// Gets the ratio signal nr.
        /// </summary>
        /// <param name="bNegative"></param>
        /// <returns></returns>
        public int GetRatioSignalNr(bool bNegative)
        {
            if (bNegative)
                return PhaseNegativeRatio;
            return PhaseZeroRatio;
        }


        /// <summary>
        /// This overload sets the negative-sequence ratio or the zero-sequence ratio; it is a
        /// different overload from the one that takes a symmetry value.
        /// </summary>
        public void SetSignalNr(bool bNegative, int signalNr)
        {
            if (bNegative)
                PhaseNegativeRatio = signalNr;
            else
                PhaseZeroRatio = signalNr;
        }
    }

    /// <summary>
    /// Holds the PQU function info for the PQU function symmetry.
    /// </summary>
    [Serializable]
    public class PQUFunctionSymmetryInfo : PQUFunctionInfo
    {
        public PQUAggregationIntervalType AggregationIntervalType;

        /// <summary>
        /// Slot 0 holds the voltage values and slot 1 the current values.
        /// </summary>
        private const int NrValues = 2;
        private readonly SymmetrySignalNrs[] SignalNrs;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public PQUFunctionSymmetryInfo(PQUCalcInfo calcInfo)
            : base(calcInfo)
        {
            SignalNrs = new SymmetrySignalNrs[NrValues];
            for (int i = 0; i < NrValues; ++i)
            {
                SignalNrs[i] = new SymmetrySignalNrs();
            }
        }

        /// <summary>
        /// Translates the PQUinput in an index 0 (voltages), 1 (currents) and -1 for invalid.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static int GetIndex(PQUInput input)
        {
            // Neutral inputs and line voltages are not in either list, so they get -1 and are
            // reported as unavailable.
            if (input == PQUInput.Voltages || input == PQUInput.PhaseVoltage1 || input == PQUInput.PhaseVoltage2 || input == PQUInput.PhaseVoltage3)
                return 0;

            if (input == PQUInput.Currents || input == PQUInput.PhaseCurrent1 || input == PQUInput.PhaseCurrent2 || input == PQUInput.PhaseCurrent3)
                return 1;
            return -1;
        }

        public bool IsAvailable(SymmetryValue symmetryValue, bool bAmplitude, PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return false;
            }

            return SignalNrs[index].GetSignalNr(symmetryValue, bAmplitude, input) >= 0;
        }

        public bool IsRatioAvailable(bool bNegativeRatio)
        {
            // Ratios live only in the voltage slot; the current slot's ratio fields are never read
            // or written through this class.
            int index = GetIndex(PQUInput.Voltages);
            if (index < 0)
            {
                return false;
            }

            return SignalNrs[index].GetRatioSignalNr(bNegativeRatio) >= 0;
        }

        public int GetSignalNr(SymmetryValue symmetryValue, bool bAmplitude, PQUInput input)
        {
            int index = GetIndex(input);
            if (index < 0)
            {
                return -1;
            }

            return SignalNrs[index].GetSignalNr(symmetryValue, bAmplitude, input);
        }

        public int GetRatioSignalNr(bool bNegative)
        {
            int index = GetIndex(PQUInput.Voltages);
            if (index < 0)
            {
                return -1;
            }

            return SignalNrs[index].GetRatioSignalNr(bNegative);
        }

        public string GetId(SymmetryValue symmetryValue, bool bAmplitude, PQUInput input)
        {
            // An unset value gives an empty string; a set one gives the "[module:signal]" form.
            int index = GetSignalNr(symmetryValue, bAmplitude, input);
            if (index < 0)
            {
                return string.Empty;
            }

            int moduleNr = CalcInfo.ModuleNr;
            return "[" + moduleNr + ":" + index + "]";
        }

        public string GetRatioId(bool bNegative)
        {
            int index = GetRatioSignalNr(bNegative);
            if (index < 0)
            {
                return string.Empty;
            }

            int moduleNr = CalcInfo.ModuleNr;
            return "[" + moduleNr + ":" + index + "]";
        }

        /// <summary>
        /// Sets the signal nr for the given symmetry value.
        /// </summary>
        /// <param name="pquInput"></param>
        /// <param name="symmetryValue"></param>
        /// <param name="bAmplitude"></param>
        /// <param name="signalNr"></param>
        public void SetInput(PQUInput pquInput, SymmetryValue symmetryValue, bool bAmplitude, int signalNr)
        {
            int nr = GetIndex(pquInput);
            if (nr < 0 || nr >= NrValues)
            {
                return;
            }

            SignalNrs[nr].SetSignalNr(symmetryValue, bAmplitude, signalNr, pquInput);
        }

        public void SetInput(bool bNegative, int signalNr)
        {
            // Ratios are always stored in the voltage slot, whatever the caller's input.
            int nr = GetIndex(PQUInput.Voltages);
            if (nr < 0 || nr >= NrValues)
            {
                return;
            }

            SignalNrs[nr].SetSignalNr(bNegative, signalNr);
        }
    }

    #endregion

    #region Limits

    /// <summary>
    /// Utility class with limit values for the PQU functions for voltage harmonics
    /// and current harmonics (first 51 harmonics).
    /// </summary>
    public static class PQULimits
    {
        /// <summary>
        /// EN50160 tables cover harmonics 0..25, and IEC 61000-2-4 tables cover harmonics 0..50;
        /// each count is the length of the matching array.
        /// </summary>
        public const int NrLimitsEN50160 = 26;
        public const int NrLimitsIEC61000_2_4 = 51;

        /// <summary>
        /// Gets the voltage level with lower or equal to 1 kV (low)
        /// bigger 1 kV and lower or equal to 36 kV (medium) or higher (high).
        /// </summary>
        /// <param name="nominalVoltageInVolt"></param>
        /// <returns></returns>
        public static PQUVoltageLevel GetVoltageLevel(double nominalVoltageInVolt)
        {
            // The bounds are inclusive: exactly 1000 V is Low and exactly 36000 V is Medium.
            if (nominalVoltageInVolt <= 1000.0)
            {
                return PQUVoltageLevel.Low;
            }
            if (nominalVoltageInVolt <= 36000.0)
            {
                return PQUVoltageLevel.Medium;
            }

            return PQUVoltageLevel.High;
        }

        /// <summary>
        /// Gets the voltage level based on the standard part.
        /// </summary>
        /// <param name="standardPart"></param>
        /// <returns></returns>
        public static PQUVoltageLevel GetVoltageLevel(int standardPart)
        {
            // Any part <= 0 maps to Low and any part >= 2 maps to High; nothing is out of range
            // here, unlike the overload that takes a default.
            if (standardPart <= 0)
            {
                return PQUVoltageLevel.Low;
            }
            if (standardPart <= 1)
            {
                return PQUVoltageLevel.Medium;
            }

            return PQUVoltageLevel.High;
        }

        /// <summary>
        /// Gets the voltage level based on the standard part.
        /// </summary>
        /// <param name="standardPart"></param>
        /// <param name="defaultVoltageLevel"></param>
        /// <returns></returns>
        public static PQUVoltageLevel GetVoltageLevel(int standardPart, PQUVoltageLevel defaultVoltageLevel)
        {
            // Only parts 0, 1 and 2 are recognised; any other value returns the caller's default.
            if (standardPart == 0)
            {
                return PQUVoltageLevel.Low;
            }
            if (standardPart == 1)
            {
                return PQUVoltageLevel.Medium;
            }
            if (standardPart == 2)
            {
                return PQUVoltageLevel.High;
            }

            return defaultVoltageLevel;
        }

        /// <summary>
        /// Gets the standardpart from an voltage level of standard EN50160.
        /// </summary>
        /// <param name="voltageLevel"></param>
        /// <returns></returns>
        public static int GetStandardPart(PQUVoltageLevel voltageLevel)
        {
            // This is the inverse of GetVoltageLevel(int): High and any other level give 2.
            switch (voltageLevel)
            {
                case PQUVoltageLevel.Low:
                    return 0;
                case PQUVoltageLevel.Medium:
                    return 1;
            }

            return 2;
        }

        /// <summary>
        /// Gets the limit percentage for a given harmonic nr and voltage level and standard.
        /// If the harmonic nr is negative, exceeds 26 (EN50160) or 51 (IEC61000-2-4),
        /// or the PQU standard is unknown, then -1 is returned.
        /// </summary>
        /// <param name="pquStandard"></param>
        /// <param name="harmonic"></param>
        /// <param name="voltageLevel"></param>
        /// <returns></returns>
        public static double GetHarmonicLimit(PQUStandard pquStandard, int harmonic, PQUVoltageLevel voltageLevel)
        {
            // A result of -1 means "no limit" to the caller; it can come from a bad index, an
            // unknown standard, or a -1 entry in the tables.
            if (harmonic < 0)
            {
                return -1; // -1 is bad address
            }

            if (pquStandard == PQUStandard.EN50160EN2006)
            {
                if (harmonic >= NrLimitsEN50160)
                {
                    return -1;
                }

                // Any level other than Low or Medium, including an unknown one, uses the
                // high-voltage table.
                if (voltageLevel == PQUVoltageLevel.Low)
                {
                    return LimitsLowVoltage[harmonic];
                }
                if (voltageLevel == PQUVoltageLevel.Medium)
                {
                    return LimitsMediumVoltage[harmonic];
                }
                return LimitsHighVoltage[harmonic];
            }
            if (pquStandard == PQUStandard.IEC61000_2_4_Class1)
            {
                // IEC classes do not depend on the voltage level; the voltageLevel argument is
                // ignored for them.
                return harmonic < NrLimitsIEC61000_2_4 ? LimitsClass1[harmonic] : -1;
            }
            if (pquStandard == PQUStandard.IEC61000_2_4_Class2)
            {
                return harmonic < NrLimitsIEC61000_2_4 ? LimitsClass2[harmonic] : -1;
            }
            if (pquStandard == PQUStandard.IEC61000_2_4_Class3)
            {
                return harmonic < NrLimitsIEC61000_2_4 ? LimitsClass3[harmonic] : -1;
            }

            return -1;
        }

        /// <summary>
        /// Hardcodes the array with low voltage limits.
        /// </summary>
        public static double[] LimitsLowVoltage = new double[]
        {
            // harmonic 0,1 not defined in EN50160
            -1, -1,
            // harmonic 2..10
            2, 5, 1, 6, 0.5, 5, 0.5, 1.5, 0.5,
            // harmonic 11..20
            3.5, 0.5, 3, 0.5, 0.5, 0.5, 2.0, 0.5, 1.5, 0.5,
            // harmonic 21..25
            0.5, 0.5, 1.5, 0.5, 1.5
        };

        /// <summary>
        /// Hardcodes the array with medium voltage limits.
        /// </summary>
        public static double[] LimitsMediumVoltage = new double[]
        {
            // harmonic 0,1 not defined in EN50160
            -1, -1,
            // harmonic 2..10
            2, 5, 1, 6, 0.5, 5, 0.5, 1.5, 0.5,
            // harmonic 11..20
            3.5, 0.5, 3, 0.5, 0.5, 0.5, 2.0, 0.5, 1.5, 0.5,
            // harmonic 21..25
            0.5, 0.5, 1.5, 0.5, 1.5
        };

        /// <summary>
        /// Hardcodes the array with high voltage limits.
        /// </summary>
        public static double[] LimitsHighVoltage = new double[]
        {
            // harmonic 0,1 not defined in EN50160
            -1, -1,
            // harmonic 2..10
            1.9, 3, 1, 5, 0.5, 4, 0.5, 1.3, 0.5,
            // harmonic 11..20
            3, 0.5, 2.5, 0.5, 0.5, 0.5, -1, 0.5, -1, 0.5,
            // harmonic 21..25
            0.5, 0.5, -1, 0.5, -1
        };

        /// <summary>
        /// Hardcodes the array with limits for IEC61000_2_4_Class1.
        /// </summary>
        public static double[] LimitsClass1 = new double[]
        {
            // harmonic 0,1
            -1, -1,
            // harmonic 2..23
            2, 3, 1, 3, 0.5, 3, 0.5, 1.5, 0.5, 3, 0.46, 3.0, 0.43, 0.30, 0.41, 2, 0.39, 1.76, 0.38, 0.20, 0.36, 1.41,
            // harmonic 24..43
            0.35, 1.27, 0.35, 0.20, 0.34, 1.06, 0.33, 0.97, 0.33, 0.20, 0.32, 0.83, 0.32, 0.77, 0.32, 0.20, 0.31, 0.67, 0.31, 0.63,
            // harmonic 44..50
            0.31, 0.20, 0.3, 0.55, 0.3, 0.52, 0.3
        };

        /// <summary>
        /// Hardcodes the array with limits for IEC61000_2_4_Class2.
        /// </summary>
        public static double[] LimitsClass2 = new double[]
        {
            // harmonic 0,1
            -1, -1,
            // harmonic 2..23
            2, 5, 1, 6, 0.5, 5, 0.5, 1.5, 0.5, 3.5, 0.46, 3.0, 0.43, 0.40, 0.41, 2, 0.39, 1.76, 0.38, 0.30, 0.36, 1.41,
            // harmonic 24..43
            0.35, 1.27, 0.35, 0.20, 0.34, 1.06, 0.33, 0.97, 0.33, 0.20, 0.32, 0.83, 0.32, 0.77, 0.32, 0.20, 0.31, 0.67, 0.31, 0.63,
            // harmonic 44..50
            0.31, 0.20, 0.30, 0.55, 0.30, 0.52, 0.30
        };

        /// <summary>
        /// Hardcodes the array with limits for IEC61000_2_4_Class3.
        /// </summary>
        public static double[] LimitsClass3 = new double[]
        {
            // harmonic 0,1
            -1, -1,
            // harmonic 2..21
            3, 6, 1.5, 8, 1, 7, 1, 2.5, 1, 5, 1, 4.5, 1, 2, 1, 4, 1, 3.53, 1, 1.75,
            // harmonic 22..41
            1, 2.83, 1, 2.56, 1, 1, 1, 2.14, 1, 1.97, 1, 1, 1 ,1.69, 1, 1.57, 1, 1, 1, 1.37,
            // harmonic 42..50
            1, 1.28, 1, 1, 1, 1.13, 1, 1.06, 1
        };
    }

    #endregion
}
