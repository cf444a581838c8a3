/*
 * Base settings that load from the profile in the constructor; the virtual save, load and Clone
 * methods do nothing beyond that unless overridden.
 */
namespace qualelia.View.FFT
{
    public class TableSettings : MainRegistrySettings
    {
        public TableSettings(FFTView.ViewMode mode) : base(mode)
        {
            LoadFromRegistry();
        }

        public virtual TableSettings Clone()
        {
            return new TableSettings(Mode);
        }

        public virtual void SaveToRegistry()
        { }

        public virtual void LoadFromRegistry()
        { }
    }
}
