/*
 * Lists the digital signal functions, numbered 0 (None) to 11 (EventRVC) by order. The five Event
 * members reuse the Description texts of PQUAnalogSignalFunction's events but hold 7 to 11 instead
 * of 45 to 49.
 */
using System;
using System.ComponentModel;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUDigitalSignalFunction
{
    [Description("PQUNone")]
    None,
    [Description("PQUDataloss")]
    Dataloss,
    [Description("PQUDataCorrect")]
    DataCorrect,
    [Description("PQUPLLUnlocked")]
    PLLUnlocked,
    [Description("PQUADCDataError")]
    ADCDataError,
    [Description("PQUCalculationError")]
    CalculationError,
    [Description("PQUCalculationPeriodNotComplete")]
    CalculationPeriodNotComplete,
    [Description("PQUEventDip")]
    EventDip,
    [Description("PQUEventSwell")]
    EventSwell,
    [Description("PQUEventDrop")]
    EventDrop,
    [Description("PQUEventMS")]
    EventMS,
    [Description("PQUEventRVC")]
    EventRVC
}
