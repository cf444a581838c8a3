/*
 * Presents one axis's AxisBaseSettings to a dialog as plain properties, each reading and writing
 * the wrapped settings object directly, so edits land in that object with no separate commit step.
 * MainAxis is the only value held by this class itself. Only the AxisType setter adds behaviour,
 * deriving the unit for percentage and angular axis types.
 */
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    public class AxisForView
    {
        /// <summary>
        /// Every property below dereferences this object, so it must be assigned before any
        /// property is read or set.
        /// </summary>
        public AxisBaseSettings AxisBaseSettings;
        public bool MainAxis;

        /// <summary>
        /// Leaves AxisBaseSettings null; the public fields have to be filled in before any property
        /// is used.
        /// </summary>
        public AxisForView()
        {

        }

        public AxisForView(AxisBaseSettings axisBaseSettings, bool bMainAxis)
        {
            AxisBaseSettings = axisBaseSettings;
            MainAxis = bMainAxis;
        }

        public string Unit
        {
            get
            {
                return AxisBaseSettings.ValueUnit;
            }
            set
            {
                AxisBaseSettings.ValueUnit = value;
            }
        }

        public AxisBaseType AxisType
        {
            get
            {
                return AxisBaseSettings.AxisType;
            }
            set
            {
                AxisBaseSettings.AxisType = value;
                // The unit follows the type: Percentage forces "%", Angular360 and Angular720
                // force "°", and any other type keeps the current unit. Setting Unit after
                // AxisType therefore overrides it, while setting AxisType last can replace a unit
                // set earlier.
                if (value == AxisBaseType.Percentage)
                {
                    AxisBaseSettings.ValueUnit = "%";
                }
                else if (value == AxisBaseType.Angular360 ||
                    value == AxisBaseType.Angular720)
                {
                    AxisBaseSettings.ValueUnit = "°";
                }
            }
        }

        public Position Position
        {
            get
            {
                return AxisBaseSettings.Position;
            }
            set
            {
                AxisBaseSettings.Position = value;
            }
        }

        public Notation Notation
        {
            get
            {
                return AxisBaseSettings.Notation;
            }
            set
            {
                AxisBaseSettings.Notation = value;
            }
        }

        public bool TickGenerator
        {
            get
            {
                return AxisBaseSettings.TickGenerator;
            }
            set
            {
                AxisBaseSettings.TickGenerator = value;
            }
        }

        public DynValueSettings DynSettings
        {
            get
            {
                return AxisBaseSettings.DynSettings;
            }
            set
            {
                AxisBaseSettings.DynSettings = value;
            }
        }

        public DynValueSettings DynOffsetSettings
        {
            get
            {
                return AxisBaseSettings.DynOffsetSettings;
            }
            set
            {
                AxisBaseSettings.DynOffsetSettings = value;
            }
        }

        /// <summary>
        /// Maps to the settings' Visible flag under a different name.
        /// </summary>
        public bool Show
        {
            get
            {
                return AxisBaseSettings.Visible;
            }
            set
            {
                AxisBaseSettings.Visible = value;
            }
        }
    }
}
