/*
 * Passes a time-sampled signal through unchanged. PrepareInput runs Analyze on the CopyChunk, then
 * each CreateNextOutput copies the next part into the conversion input until the chunk is Handled.
 * The advance signal is ignored.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    internal class TTTConverter : InputConverter
    {
        private CopyChunk dataChunk;
        private bool bInputPrepared = false;

        public TTTConverter(ConversionStore store, Int32 tbData, bool bDoNotSkipSamples)
        {
            this.store = store;
            dataChunk = new CopyChunk(tbData, bDoNotSkipSamples);
        }

        public override void Add(SignalSlice data, SignalSlice advanceData = null)
        {
            dataChunk.Add(data);
        }

        public override void PrepareInput()
        {
            dataChunk.Analyze(store.Input);
            bInputPrepared = true;
        }

        public override void CreateNextOutput()
        {
            if (bInputPrepared)
            {
                dataChunk.CopyTo(store);
                // Once Handled, further calls copy nothing until the next PrepareInput.
                if (dataChunk.Handled)
                    bInputPrepared = false;
            }
        }

        public override void Clear()
        {
            dataChunk.Clear();
        }

        public override void ChangeDoNotSkipSamples(bool bDoNotSkipSamples)
        {
            if (dataChunk != null)
                dataChunk.ChangeDoNotSkipSamples(bDoNotSkipSamples);
        }
    }
}
