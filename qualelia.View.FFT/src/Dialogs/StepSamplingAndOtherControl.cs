/*
 * Enums for band drawing modes, feature or band labelling, and when labels appear: always, never
 * or on hover.
 */
namespace qualelia.View.FFT.Dialogs
{
    public enum BandTypeSetting
    {
        WideBandsWithShading,
        WideBandsWithoutShading,
        LineBands,
        WideBandsHidden
    }

    public enum FeatureLabelSetting
    {
        FeatureLabel,
        BandLabel
    }

    public enum LabelSetting
    {
        Always,
        Never,
        OnHover
    }
}
