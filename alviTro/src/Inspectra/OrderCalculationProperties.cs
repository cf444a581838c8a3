/*
 * Holds the settings for resampling a signal against revolutions: resampling mode, order
 * resolution (revolutions per sample, the reciprocal of samples per revolution), pulses per
 * revolution, order mode, start length and input delay, plus anti-aliasing and interpolation
 * switches. The maximum speed and sample rate to use depend on whether anti-aliasing is on, and
 * interpolation applies only with it off. SaveToXml, LoadFromXml, EqualsNotOverride,
 * CopyEverythingTo and GetHashCode all handle the same nine values, so a new setting has to be
 * added to all five.
 */
using System;
using qualelia.Utility;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class OrderCalculationProperties
    {
        /// <summary>
        /// Defaults are resolution 0.01 (100 samples per revolution), one pulse per revolution and
        /// no resampling.
        /// </summary>
        public OrderCalculationProperties() : this(ResolutionDefault, 1, InspectraOrderResamplingMode.None) {}
        public OrderCalculationProperties(double orderRes, int orderPulsesPerRev) : this(orderRes, orderPulsesPerRev, InspectraOrderResamplingMode.None) {}
        /// <summary>
        /// Assigns orderResolution directly, so the constructor argument is not clamped to
        /// ResolutionMin..ResolutionMax the way the property setter clamps it.
        /// </summary>
        public OrderCalculationProperties(double orderRes, int orderPulsesPerRev, InspectraOrderResamplingMode orderResamplingMode)
        {
            OrderResamplingMode = orderResamplingMode;
            orderResolution = orderRes;
            orderPulsesPerRevolution = orderPulsesPerRev;
            orderMode = InspectraOrderMode.Speed;
            startLength = 0;
            InputDelayMs = 0;
            OrderMaximumSpeedAntiAliasing = MaximumSpeedAntiAliasingDefault;
            EnableOrderInterpolation = EnableOrderInterpolationDefault;
            EnableOrderAntiAliasing = EnableOrderAntiAliasingDefault;
        }
        #region extra
        public int InputDelayMs { get; set; }
        #endregion

        #region Order anti aliasing and resampling etc
        public const double OrderMaximumSpeedMarginFactor = 1.2; //Add 20% extra to order maximum speed for anti aliasing
        public const double MaximumSpeedAntiAliasingDefault = 1.0; 
        private const int MaxSamplesPerSecondForMaxSpeed = 50000;

        public const bool EnableOrderInterpolationDefault = false;
        /// <summary>
        /// The BackwardsCompatible defaults are used only by LoadFromXml when an element is absent;
        /// the constructor uses the plain defaults.
        /// </summary>
        public const bool EnableOrderInterpolationDefaultBackwardsCompatible = true;
        public const bool EnableOrderAntiAliasingDefault = true;
        public const bool EnableOrderAntiAliasingDefaultBackwardsCompatible = false;

        public double OrderMaximumSpeedAntiAliasing { get; set; } //quasy static data! 
        
        #region calculated items
        /// <summary>
        /// With anti-aliasing on, the stored maximum speed is used as is; otherwise the speed is
        /// derived from the resolution by GetOldHardCodedMaximumSpeed.
        /// </summary>
        public double GetOrderMaximumSpeedToUse(bool bSpeedRPM)
        {
            return EnableOrderAntiAliasing ? OrderMaximumSpeedAntiAliasing : GetOldHardCodedMaximumSpeed(OrderResolution, bSpeedRPM);
        }
        /// <summary>
        /// Speed reached at 50000 samples per second: samples per second times revolutions per
        /// sample gives revolutions per second, times 60 for RPM, rounded up. Resolution 0.01, for
        /// example, gives 500, or 30000 in RPM.
        /// </summary>
        public static double GetOldHardCodedMaximumSpeed(double resolution, bool bRPM)
        {
            double maxSpeedRPM = MaxSamplesPerSecondForMaxSpeed * resolution;
            if (bRPM)
                maxSpeedRPM *= 60.0;
            return Math.Ceiling(maxSpeedRPM);
        }

        /// <summary>
        /// Without anti-aliasing this is the fixed 50000. Otherwise it is maximum speed divided by
        /// resolution, rounded up; in RPM the rounded int is then divided by 60 with integer
        /// division. Speed 1.0 and resolution 0.01 give 100, or 100 / 60 = 1 in RPM.
        /// </summary>
        public int GetMaximumSamplesPerSecond(bool bRPM)
        {
            if (!EnableOrderAntiAliasing)
                return MaxSamplesPerSecondForMaxSpeed;

            if (bRPM)
                return (int)(Math.Ceiling(OrderMaximumSpeedAntiAliasing / orderResolution)) / 60;
            else
                return (int)(Math.Ceiling(OrderMaximumSpeedAntiAliasing / orderResolution));
        }
        //
        public bool EnableOrderInterpolation { get; set; } //quasy static data!
        /// <summary>
        /// Interpolation is used only when it is requested and anti-aliasing is off, so
        /// anti-aliasing takes precedence.
        /// </summary>
        public bool EnableOrderInterpolationToUse //calculated
        {
            get 
            {
                return EnableOrderInterpolation && !EnableOrderAntiAliasing;
            }
        }
        //
        public bool EnableOrderAntiAliasing { get; set; } //quasy static data!
        #endregion
        #endregion

        #region order resampling (speed or none)
        protected double orderResolution;
        public double OrderResolution
        {
            get { return orderResolution; }
            // Clamps to ResolutionMin..ResolutionMax, so 0 becomes 1e-9 and 2e9 becomes 1e9; code
            // that writes the field directly skips this.
            set
            {
                orderResolution = value;
                if (orderResolution < ResolutionMin)
                    orderResolution = ResolutionMin;
                else if (orderResolution > ResolutionMax) 
                    orderResolution = ResolutionMax;
            }
        }
        /// <summary>
        /// Any resampling mode other than None counts as enabled; setting true always selects
        /// Speed, replacing any other non-None mode.
        /// </summary>
        public bool OrderEnable
        {
            get { return OrderResamplingMode != InspectraOrderResamplingMode.None; }
            set { OrderResamplingMode = value ? InspectraOrderResamplingMode.Speed : InspectraOrderResamplingMode.None; }
        }
        public InspectraOrderResamplingMode OrderResamplingMode { get; set; }
        /// <summary>
        /// Reciprocal of the resolution, so 0.01 gives 100. The setter maps zero or negative input
        /// to the default resolution and otherwise goes through the clamping OrderResolution
        /// setter, so 200 gives 0.005; the getter's zero guard only matters when the field was
        /// written directly.
        /// </summary>
        public double OrderSamplesPerRevolution
        {
            get
            {
                if (orderResolution == 0)
                    return 1;
                return 1 / orderResolution;
            }
            set
            {
                if (value <= 0)
                    OrderResolution = ResolutionDefault;
                else
                    OrderResolution = 1 / value;
            }
        }

        protected int orderPulsesPerRevolution;
        public int OrderPulsesPerRevolution
        {
            get { return orderPulsesPerRevolution; }
            set { orderPulsesPerRevolution = value; }
        }

        protected InspectraOrderMode orderMode = InspectraOrderMode.Speed;
        public InspectraOrderMode OrderMode
        {
            get { return orderMode; }
            set { orderMode = value; }
        }

        protected double startLength;
        public double StartLength
        {
            get { return startLength; }
            set { startLength = value; }
        }
        #endregion

        #region setting (V121+) constants
        /// <summary>
        /// Static fields rather than constants, so the clamp range and the default used by the
        /// setter and the constructors can be changed at run time.
        /// </summary>
        public static double ResolutionMin = 1e-9;
        public static double ResolutionMax = 1e9;
        public static double ResolutionDefault = 0.01;
        #endregion

        #region methods
        public bool EqualsNotOverride(OrderCalculationProperties scp)
        {
            return scp.OrderResamplingMode == this.OrderResamplingMode
                   && scp.orderResolution == this.orderResolution
                   && scp.orderPulsesPerRevolution == this.orderPulsesPerRevolution
                   && scp.orderMode == this.orderMode
                   && scp.startLength == this.startLength
                   && scp.InputDelayMs == this.InputDelayMs
                   && scp.OrderMaximumSpeedAntiAliasing == this.OrderMaximumSpeedAntiAliasing
                   && scp.EnableOrderInterpolation == this.EnableOrderInterpolation
                   && scp.EnableOrderAntiAliasing == this.EnableOrderAntiAliasing;
        }

        /// <summary>
        /// Writes the fields directly, so the resolution is copied without clamping; every setting
        /// in scp is overwritten.
        /// </summary>
        public void CopyEverythingTo(OrderCalculationProperties scp)
        {
            scp.OrderResamplingMode = this.OrderResamplingMode;
            scp.orderResolution = this.orderResolution;
            scp.orderPulsesPerRevolution = this.orderPulsesPerRevolution;
            scp.orderMode = this.orderMode;
            scp.startLength = this.startLength;
            scp.InputDelayMs = this.InputDelayMs;
            scp.EnableOrderAntiAliasing = this.EnableOrderAntiAliasing;
            scp.OrderMaximumSpeedAntiAliasing = this.OrderMaximumSpeedAntiAliasing;
            scp.EnableOrderInterpolation = this.EnableOrderInterpolation;
        }
        #endregion

        #region serialization
        internal void SaveToXml(System.Xml.XmlElement e)
        {
            // The resampling mode is stored as an int under the element name OrderEnable, and the
            // maximum speed under OrderMaximumSpeed; LoadFromXml reads the same names.
            qualelia.Utility.XmlHelper.AddElement(e, "OrderEnable", (int)OrderResamplingMode);
            qualelia.Utility.XmlHelper.AddElement(e, "OrderResolution", OrderResolution);
            qualelia.Utility.XmlHelper.AddElement(e, "OrderPulsesPerRevolution", OrderPulsesPerRevolution);
            qualelia.Utility.XmlHelper.AddElement(e, "OrderMode", (int)OrderMode);
            qualelia.Utility.XmlHelper.AddElement(e, "StartLength", StartLength);
            qualelia.Utility.XmlHelper.AddElement(e, "InputDelayMs", InputDelayMs);
            qualelia.Utility.XmlHelper.AddElement(e, "EnableOrderAntiAliasing", EnableOrderAntiAliasing);
            qualelia.Utility.XmlHelper.AddElement(e, "OrderMaximumSpeed", OrderMaximumSpeedAntiAliasing);
            qualelia.Utility.XmlHelper.AddElement(e, "EnableOrderInterpolation", EnableOrderInterpolation);
        }

        internal void LoadFromXml(System.Xml.XmlNode n, bool bSpeedRPM)
        {
            OrderResamplingMode = qualelia.Utility.XmlHelper.LoadElementEnum(n, "OrderEnable", InspectraOrderResamplingMode.None);
            // Loaded before the maximum speed because that element's default is computed from this
            // resolution; the value passes through the clamping setter.
            OrderResolution = qualelia.Utility.XmlHelper.LoadElementDouble(n, "OrderResolution", ResolutionDefault);
            OrderPulsesPerRevolution = qualelia.Utility.XmlHelper.LoadElementInt(n, "OrderPulsesPerRevolution", 1);
            OrderMode = (InspectraOrderMode)qualelia.Utility.XmlHelper.LoadElementInt(n, "OrderMode", 0);
            StartLength = qualelia.Utility.XmlHelper.LoadElementDouble(n, "StartLength", 0.0);
            InputDelayMs = qualelia.Utility.XmlHelper.LoadElementInt(n, "InputDelayMs", 0);
            // Missing elements get the backwards-compatible defaults, anti-aliasing off and
            // interpolation on, so settings saved without them keep the hard-coded maximum speed
            // from GetOldHardCodedMaximumSpeed.
            EnableOrderAntiAliasing = qualelia.Utility.XmlHelper.LoadElementBool(n, "EnableOrderAntiAliasing", EnableOrderAntiAliasingDefaultBackwardsCompatible);
            OrderMaximumSpeedAntiAliasing = qualelia.Utility.XmlHelper.LoadElementDouble(n, "OrderMaximumSpeed", GetOldHardCodedMaximumSpeed(OrderResolution, bSpeedRPM));
            EnableOrderInterpolation = qualelia.Utility.XmlHelper.LoadElementBool(n, "EnableOrderInterpolation", EnableOrderInterpolationDefaultBackwardsCompatible);
        }
        #endregion

        #region hashcode
        // override object.GetHashCode
        public override int GetHashCode()
        {
            // Starts from the base object hash and folds in each setting FNV-style: it multiplies
            // by the prime and then XORs, since multiplication binds first. Unchecked lets the
            // products wrap on overflow.
            unchecked
            {
                int multiplier = 16777619; // 32-bit FNV prime
                int value = base.GetHashCode();
                value = value * multiplier ^ this.OrderResamplingMode.GetHashCode();
                value = value * multiplier ^ this.OrderResolution.GetHashCode();
                value = value * multiplier ^ this.OrderPulsesPerRevolution.GetHashCode();
                value = value * multiplier ^ this.OrderMode.GetHashCode();
                value = value * multiplier ^ this.StartLength.GetHashCode();
                value = value * multiplier ^ this.InputDelayMs.GetHashCode();
                value = value * multiplier ^ this.EnableOrderAntiAliasing.GetHashCode();
                value = value * multiplier ^ this.OrderMaximumSpeedAntiAliasing.GetHashCode();
                value = value * multiplier ^ this.EnableOrderInterpolation.GetHashCode();
                return value;
            }
        }
        #endregion
    }
}
