namespace qualelia.HD.Client.Files
{
    /// <summary>
    /// How a channel's samples are stored in a .dat file. The numbers index DatFileWriter's tables of
    /// HD value types.
    /// </summary>
    public enum DatDataFormat
    {
        Undefined = -1,
        Bool = 0,
        Int16,
        Analog16,
        Int32,
        Int64,
        Float,
        Double,
        DigitalRuns,
        DigitalVector,
        RunInt16,
        Analog16Counted,
        RunInt32,
        RunInt64,
        RunFloat,
        RunDouble,
        Text,
        TextUtf8,
        RunBool,
        PackedInt16,
        PackedAnalog16,
        PackedInt32,
        PackedFloat,
        PackedDouble,
        FileDefault
    }

    /// <summary>
    /// The type of a .dat channel as its "$PDA_Typ" (or the file's "typ") info field names it.
    /// </summary>
    public enum DatChnType
    {
        BOOL, BOOL_INT16, INT16, INT16DUALSCALE, INT32, INT64, REAL, DOUBLE,
        NR_INT16, NR_INT16DUALSCALE, NR_INT32, NR_INT64, NR_REAL, NR_DOUBLE,
        NE_BOOL, R3_BOOL, R3_INT16, R3_INT16DUALSCALE, R3_INT32, R3_REAL, R3_DOUBLE,
        TEXT, TEXT_PAD, NONE, UNKNOWN
    }

    enum UncompressedSignalState { unfilled, filled_sorted, first, last, empty }

    class TimeComputer
    {
        public long LastSegStartTime;
    }
}
