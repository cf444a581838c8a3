/*
 * Contract for converters: Add buffers slices, then the calc thread calls PrepareInput and repeats
 * CreateNextOutput to fill the shared store.
 */
namespace qualelia.FFT.Managed
{
    abstract class InputConverter
    {
        protected ConversionStore store;

        public abstract void Add(SignalSlice data, SignalSlice advanceData = null);
        public abstract void PrepareInput();
        public abstract void CreateNextOutput();
        public abstract void Clear();
        public abstract void ChangeDoNotSkipSamples(bool bDoNotSkipSamples);
    }
}
