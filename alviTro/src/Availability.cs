using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using qualelia.Data;
using qualelia.Processing;
using qualelia.Utility;
using qualelia.Plugins;
using qualelia;
using qualelia.Signals;
using qualelia.Logging;
using cytaRio.Shared.Preprocessing;
using qualelia.Config.Prepro;
using System.Globalization;
using System.Resources;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Properties;
using System.Drawing.Imaging;

namespace cytaRio.Shared
{
  /// <summary>
  /// Editor to change colored values and have this color shown in the dropdown and in the grid
  /// </summary>
  public class IntColorEditor : UITypeEditor
  {
    /// <summary>
    /// The color that will be painted to indicate integers that have a special meaning
    /// Defaults to red
    /// </summary>
    public static Color Color = Color.Red;

    /// <summary>
    /// Flag indicating that we are in editing mode
    /// </summary>
    protected bool bEditing;
    /// <summary>
    /// Integers that should be colored when shown
    /// </summary>
    protected List<int> coloredIntegers;
    /// <summary>
    /// All integers that are present in the dropdown
    /// </summary>
    protected List<int> allIntegers;

    /// <summary>
    /// The listbox that the dropdown will contain
    /// </summary>
    protected ListBox listBox;

    private IWindowsFormsEditorService svc;
    private int currentValue;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="allIntegers">all integers to show in the dropdown list</param>
    public IntColorEditor(List<int> allIntegers)
    {
      coloredIntegers = new List<int>();
      this.allIntegers = allIntegers;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;

    }
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // Non-integer values are handed back untouched without opening a drop-down.
      if (!(value is int))
        return value;

      int currVal = (int) value;

      svc = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      listBox = new ListBox();
      listBox.DrawMode = DrawMode.OwnerDrawFixed;
      // setup our event handlers
      listBox.DrawItem += new DrawItemEventHandler(listBox_DrawItem);
      //we are going to handle selection in here
      foreach (int val in allIntegers)
        listBox.Items.Add(val);

      currentValue = currVal;
      // The current value is preselected only when it is one of the offered integers. Otherwise
      // nothing is selected and the value is kept unless the user picks an entry.
      if (listBox.Items.Contains(currentValue))
        listBox.SelectedItem = value;

      // The change handler is attached only after preselection, so setting the initial selection
      // neither closes the drop-down nor overwrites currentValue.
      listBox.SelectedIndexChanged += new EventHandler(ListBox_SelectedIndexChanged);
      // This call blocks until the drop-down closes. Without an editor service it is skipped and
      // the original value is returned.
      svc?.DropDownControl(listBox);

      // cleanup
      listBox.SelectedIndexChanged -= new EventHandler(ListBox_SelectedIndexChanged);

      listBox.Items.Clear();
      listBox.Dispose();
      listBox = null;
      svc = null;

      // Holds the value picked in the handler, or the incoming value if nothing was picked.
      return currentValue;
    }//end EditValue

    // Handles the DrawItem event
    private void listBox_DrawItem(object sender, DrawItemEventArgs e)
    {
      if (e.Index < 0)
        return;

      ListBox cb = (ListBox)sender;
      int valueToDraw = (int)cb.Items[e.Index];

      bool rightVal = coloredIntegers.Contains(valueToDraw);
      // In the list the cross always uses red, while the text keeps the normal fore color. The
      // grid painting uses the static Color instead.
      Color col = rightVal ? Color.Red : e.ForeColor;

      // Draw the background of the item.
      e.DrawBackground();
      // Colored entries reserve a 20-pixel square-ish strip on the left for the cross, and the
      // text is shifted right by the same amount.
      int crossWidth = rightVal ? 20 : 0;

      if (rightVal)
      {
        Rectangle r = e.Bounds;
        r.Width = crossWidth;
        CrossPainter.PaintCross(e.Graphics, r, col, true);
      }

      string text = cb.Items[e.Index].ToString();

      // Draw the current item text
      SolidBrush drawBrush = new SolidBrush(e.ForeColor);
      e.Graphics.DrawString(text, e.Font, drawBrush, new PointF(e.Bounds.X + crossWidth, e.Bounds.Y));

      // Draw the focus rectangle if the mouse hovers over an item.
      e.DrawFocusRectangle();
    }//end cb_DrawItem

    //selectedindexchanged event of the listbox that is shown in the dropdown
    private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Choosing an item both stores the value and closes the drop-down, so one click commits.
      currentValue = (int)listBox.SelectedItem;

      svc.CloseDropDown();
    }//end method

    /// <summary>
    /// indicates that painting in grid is supported
    /// </summary>
    /// <param name="context">metadata context</param>
    /// <returns>true if the type should be painted</returns>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
      var gridItem = context as GridItem;
      if (gridItem == null)
        return false;
      
      var v = gridItem.Value;
      if (!(v is int))
        return false;

      var val = (int) v;

      // The grid paints a value box only for colored integers, so ordinary values keep the plain
      // text look.
      return coloredIntegers.Contains(val);

    }

    /// <summary>
    /// paint a value in the grid
    /// </summary>
    /// <param name="e">the ui type editor event args</param>
    public override void PaintValue(PaintValueEventArgs e)
    {
      var v = e.Value;
      if (v is int)
      {
        var val = (int) v;
        if (coloredIntegers.Contains(val))
          CrossPainter.PaintCross(e.Graphics, e.Bounds, Color, false);
      }

      base.PaintValue(e);
    }

    /// <summary>
    /// add a value to the list of special values that should be colored
    /// </summary>
    /// <param name="val">value to add</param>
    public void AddColoredInt(int val)
    {
      coloredIntegers.Add(val);
    }
  }

  /// <summary>
  /// painter of special cross signs
  /// </summary>
  public static class CrossPainter
  {
    /// <summary>
    /// paint a cross sign
    /// </summary>
    /// <param name="g">the graphics to draw into</param>
    /// <param name="r">the rectangle</param>
    /// <param name="c">the color to use</param>
    /// <param name="bPaintEnclosingRectangle">flag that dictates if an enclosing rectangle should be drawn as well</param>
    public static void PaintCross(Graphics g, Rectangle r, Color c, bool bPaintEnclosingRectangle)
    {
      var rectangle = r;

      var pen = new Pen(c, 2);
      // The rectangle is shrunk by one pixel per side so the 2-pixel pen stays inside the given
      // bounds.
      r = new Rectangle(r.Left + 1, r.Top + 1, r.Width - 2, r.Height - 2);

      Point topleft = new Point(r.Left, r.Top);
      Point topright = new Point(r.Right, r.Top);
      Point bottomleft = new Point(r.Left, r.Bottom);
      Point bottomright = new Point(r.Right, r.Bottom);

      var gp = new GraphicsPath();
      // The outline is closed by returning to the top-left point.
      gp.AddLines(new[] { topleft, topright, bottomright, bottomleft, topleft });
      g.DrawPath(pen, gp);

      var gp2 = new GraphicsPath();
      // Both diagonals go into one path. The bevel join keeps the wide pen from drawing pointed
      // corners where the lines meet.
      gp2.AddLines(new[] { bottomright, topleft });
      gp2.AddLines(new[] { topright, bottomleft });
      pen.LineJoin = LineJoin.Bevel;
      g.DrawPath(pen, gp2);

      if (bPaintEnclosingRectangle)
      {
        var penBlack = new Pen(Color.Black, 1);
        // DrawRectangle covers Width+1 by Height+1 pixels, so the size is reduced by one to stay
        // inside the original bounds.
        rectangle.Width -= 1;
        rectangle.Height -= 1;
        g.DrawRectangle(penBlack, rectangle);
      }
    }//end method
  }//end class

  /// <summary>
  /// class responsible for editing Orderspeed Mode of a Pda-io-manager
  /// </summary>
  public class OrderModeEditorIoManager : EnumColorEditor<InspectraOrderMode>
  {
    /// <summary>
    /// constructor
    /// </summary>
    public OrderModeEditorIoManager()
      : base()
    {
      AddColoredEnum(InspectraOrderMode.Length);
    }
  }

  /// <summary>
  /// class responsible for editing Orderspeed Mode of a Pda-io-client
  /// </summary>
  public class OrderModeEditorClient : EnumColorEditor<InspectraOrderMode>
  {
    /// <summary>
    /// constructor
    /// </summary>
    public OrderModeEditorClient()
      : base()
    {
    }
  }

  /// <summary>
  /// class responsible for editing speed type of ia pda-io-client
  /// </summary>
  public class SpeedTypeEditorClient : EnumColorEditor<InspectraSpeedType>
  {
    /// <summary>
    /// constructor
    /// </summary>
    public SpeedTypeEditorClient()
      : base()
    {
      coloredEnums.Add(InspectraSpeedType.SpeedPulseCounter);
      coloredEnums.Add(InspectraSpeedType.SpeedPulseTrain);
    }
  }

  /// <summary>
  /// class responsible for editing speed type of ia pda-io-manager
  /// </summary>
  public class SpeedTypeEditorIoManager : EnumColorEditor<InspectraSpeedType>
  {
    /// <summary>
    /// constructor
    /// </summary>
    public SpeedTypeEditorIoManager()
      : base()
    {
    }
  }

  /// <summary>
  /// Integer editor for sample rate and sample time changes
  /// </summary>
  public class NumberOfSamplesEditor_Limited : IntColorEditor
  {
    /// <summary>
    /// Shared by all instances. It is the same list object handed to the base class, so it must not
    /// be changed at run time.
    /// </summary>
    private static readonly List<int> allIntegersStatic;

    static NumberOfSamplesEditor_Limited()
    {
      //prepare a list with all the different integer values that may be selected
      allIntegersStatic = new List<int>();
      allIntegersStatic.Add(512);
      allIntegersStatic.Add(1024);
      allIntegersStatic.Add(2048);
      allIntegersStatic.Add(4096);
      allIntegersStatic.Add(8192);
      allIntegersStatic.Add(16384);
      allIntegersStatic.Add(32768);
      allIntegersStatic.Add(65536);
      allIntegersStatic.Add(131072);
      allIntegersStatic.Add(262144);
      allIntegersStatic.Add(524288);//max
    }
    /// <summary>
    /// Constructor
    /// </summary>
    public NumberOfSamplesEditor_Limited()
      : base(allIntegersStatic)
    {
      //add the values that should have a different color: critical sample rates where performance may be an issue
      coloredIntegers.Add(262144);
      coloredIntegers.Add(524288);
    }
  }

  /// <summary>
  /// Integer editor for sample rate and sample time changes
  /// </summary>
  public class NumberOfSamplesEditor_All : IntColorEditor
  {
    private static readonly List<int> allIntegersStatic;

    static NumberOfSamplesEditor_All()
    {
      //prepare a list with all the different integer values that may be selected
      allIntegersStatic = new List<int>();
      allIntegersStatic.Add(512);
      allIntegersStatic.Add(1024);
      allIntegersStatic.Add(2048);
      allIntegersStatic.Add(4096);
      allIntegersStatic.Add(8192);
      allIntegersStatic.Add(16384);
      allIntegersStatic.Add(32768);
      allIntegersStatic.Add(65536);
      allIntegersStatic.Add(131072);
      allIntegersStatic.Add(262144);
      allIntegersStatic.Add(524288);//max
    }
    /// <summary>
    /// Constructor
    /// </summary>
    public NumberOfSamplesEditor_All()
      : base(allIntegersStatic)
    {
    }
  }//end class

  /// <summary>
  /// Integer editor for order line editing
  /// </summary>
  public class NumberOfLinesEditor : IntColorEditor
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public NumberOfLinesEditor()
      : base(new List<int>())
    {
      Reset();
    }
    private void Reset()
    {
      allIntegers = new List<int>();
      coloredIntegers = new List<int>();
    }
    /// <summary>
    /// Editvalue
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // Without an INumberOfSamples instance the lists stay empty, so the drop-down shows no items
      // and the current value is returned unchanged.
      var ior = context?.Instance as INumberOfSamples;
      if (ior != null)
      {
        allIntegers.Clear();
        coloredIntegers.Clear();
        // The choices depend on the edited instance. One is half the sample count (e.g. 4096
        // samples gives 2048 lines), and it is colored. The other is the sample count divided by
        // 2.56, truncated (e.g. 4096 gives 1600).
        allIntegers.Add(ior.NumberOfSamples / 2);
        coloredIntegers.Add(ior.NumberOfSamples / 2);
        allIntegers.Add((int)(ior.NumberOfSamples / 2.56));
      }

      var result = base.EditValue(context, provider, value);
      // The lists are emptied after every edit so values from one instance never show up when
      // another instance is edited.
      Reset();
      return result;
    }
  }

  /// <summary>
  /// a typeconverter that converts an Integer to String and reverse
  /// </summary>
  public class TimebaseTypeConverter : TypeConverter
  {
    private readonly int minTicks;
    private readonly int maxTicks;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="minTicks">minimum ticks</param>
    /// <param name="maxTicks">maximum ticks</param>
    public TimebaseTypeConverter(int minTicks, int maxTicks)
    {
      // Zero or negative limits are rejected here, so the range message in ConvertFrom always
      // shows positive bounds.
      if (minTicks <= 0 || maxTicks <= 0)
        throw new Exception("Invalid timebase min or max");

      this.minTicks = minTicks;
      this.maxTicks = maxTicks;
    }
    
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      if (destType == typeof(string))
        return (Convert.ToDouble(value) / 10000).ToString() + " " + Resources.MillisecondAbbreviation;
      return base.ConvertTo(context, culture, value, destType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var sValue = value as string;
      if (sValue == null) return base.ConvertFrom(context, culture, value);

      var resStr = Resources.MillisecondAbbreviation;
      // The unit text is stripped so a value typed with or without the "ms" suffix parses the same
      // way, and what ConvertTo produced can be read back.
      if (sValue.Contains(resStr))
        sValue = sValue.Replace(resStr, "");

      int result;
      try
      {
        // Input is read as milliseconds and stored as ticks of 10000 per millisecond, e.g. "2.5
        // ms" becomes 25000. Rounding to three decimals first keeps the result a whole number of
        // 10-tick steps.
        result = (int)(Math.Round(Convert.ToDouble(sValue), 3) * 10000);
      }
      catch (FormatException e)
      {
        throw new FormatException(string.Format(Resources.InspectraValueBetween, minTicks / 10000.0, maxTicks / 10000.0), e);
      }
      // The range check runs after conversion, so the limits compare ticks with ticks. The message
      // shows them in milliseconds, e.g. 10000..10000000 ticks is shown as 1..1000.
      if (result > maxTicks || result < minTicks)
        throw new FormatException(string.Format(Resources.InspectraValueBetween, minTicks / 10000.0, maxTicks / 10000.0));
      return result;

    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
      return srcType == typeof(string) || base.CanConvertFrom(context, srcType);
    }

  }//end class

  /// <summary>
  /// a typeconverter that converts an Integer to String and reverse
  /// </summary>
  public class IntegerRangeUnitConverter : IntegerRangeConverter
  {
    /// <summary>
    /// the unit that should be used in the conversion
    /// </summary>
    public string Unit;

    /// <summary>
    /// Constructor
    /// </summary>
    public IntegerRangeUnitConverter(int minimum, int maximum, string unit)
      : base(minimum, maximum)
    {
      Unit = unit;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var sValue = value as string;
      if (sValue == null) return base.ConvertFrom(context, culture, value);

      sValue = sValue.Replace(Unit, string.Empty);
      sValue = sValue.Trim();

      return base.ConvertFrom(context, culture, sValue);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      if (destType == typeof(string))
        return Convert.ToInt32(value).ToString() + " " + Unit;
      return base.ConvertTo(context, culture, value, destType);
    }
  }//end class

  /// <summary>
  /// a timebasetypeconverter for inspectra
  /// the value 10000 will be convertet to "1 ms"
  /// The maximal Value is 10000000
  /// </summary>
  public class InspectraTimebaseTypeConverter : TimebaseTypeConverter
  {
    /// <summary>
    /// constructor
    /// </summary>
    public InspectraTimebaseTypeConverter()
      : base(10000, 10000000)
    {
      //10000 ticks == 1ms
      //max = 1000 seconds = 10 000 000 ticks
    }
  }//end class

  /// <summary>
  /// a converter for proper enum value names
  /// </summary>
  public class InspectraEnumConverter : EnumConverter
  {
    readonly Type _enumType;
    private Dictionary<object, string> overruledEnumNames;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="type"></param>
    public InspectraEnumConverter(Type type)
      : base(type)
    {
      _enumType = type;
    }

    /// <summary>
    /// Supports only "string" as a destination type.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      return destType == typeof(string);
    }

    /// <summary>
    /// Supports only "string" as a source type.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
      return (srcType == typeof(string));
    }

    /// <summary>
    /// Convert the value into destinationType
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      if (value == null)
        return base.ConvertTo(context, culture, null, destType);

      string retString;
      // Overruled names take priority over the names built from the Description attribute.
      if (overruledEnumNames?.TryGetValue(value, out retString) == true)
        return retString;

      // Lookup the value in the enum and get the DescriptionAttribute.
      DescriptionAttribute attr = (DescriptionAttribute)Attribute.GetCustomAttribute(
          _enumType.GetField(Enum.GetName(_enumType, value)), typeof(DescriptionAttribute));

      // Make sure something was found.
      if (attr != null)
      {
        // Try to find a language-specific string using the description as the resourceId
        retString = EnumUtilityShared.GetStringById(attr.Description);

        // If a string is found, use it.
        if (retString != null)
          return retString;
      }

      // if nothing is returned yet, return tostring
      return value.ToString();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // An overruled name maps back to its value only while that value is among the current
      // standard values.
      if (overruledEnumNames != null && Values != null)
      {
        foreach (var kvPair in overruledEnumNames)
        {
          if (kvPair.Value == (string)value)
          {
            foreach (var val in Values)
            {
              if (kvPair.Key.Equals(val))
                return kvPair.Key;
            }
          }
        }
      }

      //cycle through the members of the enum
      foreach (FieldInfo fi in _enumType.GetFields())
      {
        // Lookup the value in the enum and get the DescriptionAttribute.
        DescriptionAttribute attr =
          (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

        // Make sure something was found.
        if (attr != null)
        {
          // Try to find a language-specific string using the description as the resourceId
          var retString = EnumUtilityShared.GetStringById(attr.Description);

          // If a string is found, return the corresponding enumvalue. Otherwise, go on.
          // The dropdown displays the string so we are comparing to this string
          //CultureInfo.InvariantCulture caused trouble since language was changed to english for non-english langages which repeatedly caused the config-files to be saved into english
          if ((string)value == retString)
          {
            object retVal = Enum.Parse(_enumType, fi.Name);
            // A matching name whose value is not in the standard values is skipped. The search
            // then goes on and finally falls back to parsing the text as a member name.
            if (Values != null)
            {
              foreach (var val in Values)
              {
                if (val.Equals(retVal))
                  return retVal;
              }
            }
            else
              return retVal;
          }
        }
      }
      //we will only get here if the value string is either missing or invalid
      // in this case, make it a bit fool-proof and assume the value itself is a valid enum member
      return Enum.Parse(_enumType, (string)value);
    }

    /// <summary>
    /// Changes the values that are comprised as standard values.
    /// </summary>
    /// <param name="enumObjects">list of possible values</param>
    public void ChangeStandardValueCollection(List<object> enumObjects)
    {
      StandardValuesCollection cols = new StandardValuesCollection(enumObjects);
      // Replaces the drop-down entries. Because values are exclusive, only these can be picked
      // from the list.
      Values = cols;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <summary>
    /// breaks separation of click config logic and user interface!
    ///  can be used to display another string besides the default
    /// uselect this if the grid should not show the proper display name
    /// </summary>
    /// <param name="enumValue">enum value to overrule the display name of</param>
    /// <param name="enumName">new enum value string</param>
    public void OverruleEnumName(object enumValue, string enumName)
    {
      if (overruledEnumNames == null)
        overruledEnumNames = new Dictionary<object, string>();
      // A second call for the same value replaces the earlier name.
      overruledEnumNames[enumValue] = enumName;
    }
  }//end class

  /// <summary>
  /// typeconverter that takes either an input from dropdown or a freely entered string
  ///  the freely entered string will be called stringvalue and takes priority over an entered enum value
  /// </summary>
  public class EnumOrStringConverter<EnumType> : TypeConverter
  {
    private readonly Type _enumType;
    private List<EnumType> standardValues;
    private bool exclusiveStandardValues;

    /// <summary>
    /// constructor
    /// </summary>
    public EnumOrStringConverter()
    {
      _enumType = typeof(EnumType);
    }

    /// <summary>
    /// Supports only "string" as a destination type.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      return destType == typeof(string);
    }

    /// <summary>
    /// Supports only "string" as a source type.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
      return (srcType == typeof(string));
    }

    /// <summary>
    /// Convert the value into destinationType
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      var enumOrStr = value as EnumOrString<EnumType>;
      if (enumOrStr != null)
      {
        // A free string takes priority over the enum value when shown.
        if (enumOrStr.IsStringValue)
          return enumOrStr.StringValue;
        else
          return EnumUtilityShared.GetStringByEnum(enumOrStr.EnumValue);
      }

      return base.ConvertTo(context, culture, value, destType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var enumOrStrValue = new EnumOrString<EnumType>();

      // first try to find the string in the enum values
      foreach (var fi in _enumType.GetFields())
      {
        // Lookup the value in the enum and get the DescriptionAttribute.
        var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

        // Make sure something was found.
        if (attr != null)
        {
          // Try to find a language-specific string using the description as the resourceId
          var retString = EnumUtilityShared.GetStringById(attr.Description);

          // If a string is found, return the corresponding enumvalue. Otherwise, go on.
          // The dropdown displays the string so we are comparing to this string
          //CultureInfo.InvariantCulture caused trouble since language was changed to english for non-english langages which repeatedly caused the config-files to be saved into english
          if ((string)value == retString)
          {
            var retVal = (EnumType)fi.GetValue(_enumType);
            // A localized name whose value is not in the standard values is stored as free text
            // rather than as that enum value.
            if (standardValues == null || standardValues.Contains(retVal))
            {
              enumOrStrValue.StringValue = null;
              enumOrStrValue.EnumValue = retVal;
            }
            else
            {
              enumOrStrValue.StringValue = (string)value;
            }
            return enumOrStrValue;
          }
        }
      }
      // then just assign a free string
      var strValue = value as string;
      if (strValue != null)
      {
        enumOrStrValue.StringValue = strValue;
        return enumOrStrValue;
      }

      return base.ConvertFrom(context, culture, value);
    }

    // methods for dealing with standard items in the dropdown, there may be nonstandard values as well
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      var enumOrStrValues = new List<EnumOrString<EnumType>>();
      // With no restricted list, every enum member is offered. Entries carry no string, so they
      // show the localized enum name.
      if (standardValues == null)
      {
        var enumValues = Enum.GetValues(_enumType);
        foreach (EnumType entry in enumValues)
        {
          var eOs = new EnumOrString<EnumType> {EnumValue = entry, StringValue = null};
          enumOrStrValues.Add(eOs);
        }
      }
      else
      {
        foreach (EnumType entry in standardValues)
        {
          var eOs = new EnumOrString<EnumType> {EnumValue = entry, StringValue = null};
          enumOrStrValues.Add(eOs);
        }
      }
      return new StandardValuesCollection(enumOrStrValues);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return exclusiveStandardValues;
    }


    /// <summary>
    /// add or remove members from the list of standard values
    /// </summary>
    /// <param name="enumObjects">enum members to remain as standard values</param>
    public void ChangeStandardValueCollection(List<EnumType> enumObjects)
    {
      standardValues = enumObjects;
    }

    /// <summary>
    /// make standard values exclusive
    /// </summary>
    /// <param name="exclusiveStandardValues">sets if the standard values are to be exclusive</param>
    public void ChangeStandardValueCollectionExclusive(bool exclusiveStandardValues)
    {
      this.exclusiveStandardValues = exclusiveStandardValues;
    }
  }
  
  /// <summary>
  /// typeconverter that takes either an input from dropdown or a freely entered double
  ///  the freely entered string will be called stringvalue and takes priority over an entered enum value
  /// should always have a child of namespace EnumUtilityClient but resides in cytaRioShared due to its dependencies
  /// </summary>
  public class EnumOrDoubleConverter<EnumType> : TypeConverter
  {
    private readonly Type _enumType;
    private List<EnumType> standardValues;
    private bool exclusiveStandardValues;
    private const double DefaultMin = Double.MinValue;
    private const double DefaultMax = Double.MaxValue;

    /// <summary>
    /// constructor
    /// </summary>
    public EnumOrDoubleConverter()
    {
      _enumType = typeof(EnumType);
    }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="min">value below which a message will be thrown</param>
    /// <param name="max">value above which a message will be thrown</param>
    public EnumOrDoubleConverter(double min, double max)
    {
      // The limits are accepted but not kept, so this constructor behaves like the default one.
      _enumType = typeof(EnumType);
    }

    /// <summary>
    /// Supports only "string" as a destination type.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      return destType == typeof(string);
    }

    /// <summary>
    /// Supports only "string" as a source type.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
    {
      return (srcType == typeof(string));
    }

    /// <summary>
    /// Convert the value into destinationType
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      var enumOrDoubVal = value as EnumOrDouble<EnumType>;
      if (enumOrDoubVal != null)
      {
        if (enumOrDoubVal.IsDoubleValue)
          return enumOrDoubVal.DoubleValue.ToString();
        else
          return EnumUtilityShared.GetStringByEnum(enumOrDoubVal.EnumValue);
      }

      return base.ConvertTo(context, culture, value, destType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Only strings are converted here. Null and other types go to the base class.
      if (value?.GetType() != typeof(string))
        return base.ConvertFrom(context, culture, value);

      var inputString = (string)value;
      var enumOrDoubVal = new EnumOrDouble<EnumType>();

      // first try to find the string in the enumvalues
      foreach (var fi in _enumType.GetFields())
      {
        // Lookup the value in the enum and get the DescriptionAttribute.
        var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

        // Make sure something was found.
        if (attr != null)
        {
          // Try to find a language-specific string using the description as the resourceId
          var retString = EnumUtilityShared.GetStringById(attr.Description);

          // If a string is found, return the corresponding enumvalue. Otherwise, go on.
          // The dropdown displays the string so we are comparing to this string
          //CultureInfo.InvariantCulture caused trouble since language was changed to english for non-english langages which repeatedly caused the config-files to be saved into english
          if (inputString == retString)
          {
            var retVal = (EnumType)fi.GetValue(_enumType);
            // A localized name whose value is not in the standard values becomes the number 0
            // instead of that enum value.
            if (standardValues != null && !standardValues.Contains(retVal))
            {
              enumOrDoubVal.DoubleValue = 0;
            }
            else
            {
              // NaN as the double value marks this as an enum selection.
              enumOrDoubVal.DoubleValue = Double.NaN;
              enumOrDoubVal.EnumValue = retVal;
            }
            return enumOrDoubVal;
          }
        }
      }
      double doubleValue;
      // Unparsable text becomes 0 instead of raising an error, so the grid never rejects input
      // here.
      if (!Double.TryParse(inputString, out doubleValue))
        doubleValue = 0; // do not throw an exception
      enumOrDoubVal.DoubleValue = doubleValue;
      return enumOrDoubVal;
    }

    // methods for dealing with standard items in the dropdown, there may be nonstandard values as well
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      var enumOrDoubValues = new List<EnumOrDouble<EnumType>>();
      if (standardValues == null)
      {
        var enumValues = Enum.GetValues(_enumType);
        foreach (EnumType entry in enumValues)
        {
          // NaN marks these entries as enum selections, so they are shown by their localized name.
          var eOs = new EnumOrDouble<EnumType> { EnumValue = entry, DoubleValue = Double.NaN };
          enumOrDoubValues.Add(eOs);
        }
      }
      else
      {
        foreach (EnumType entry in standardValues)
        {
          var eOs = new EnumOrDouble<EnumType> { EnumValue = entry, DoubleValue = Double.NaN };
          enumOrDoubValues.Add(eOs);
        }
      }
      return new StandardValuesCollection(enumOrDoubValues);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return exclusiveStandardValues;
    }


    /// <summary>
    /// add or remove members from the list of standard values
    /// </summary>
    /// <param name="enumObjects">enumvalues to show up as standard values</param>
    public void ChangeStandardValueCollection(List<EnumType> enumObjects)
    {
      standardValues = enumObjects;
    }

    /// <summary>
    /// make standard values exclusive
    /// </summary>
    /// <param name="exclusiveStandardValues">sets if the standard values are to be exclusive</param>
    public void ChangeStandardValueCollectionExclusive(bool exclusiveStandardValues)
    {
      this.exclusiveStandardValues = exclusiveStandardValues;
    }
  }

  /// <summary>
  /// editor to show a dialog to change "PreprocessConfigurationType"
  /// </summary>
  public class PreprocessConfigurationTypeEditor : UITypeEditor
  {
    private IWindowsFormsEditorService svc;
    private ListBox listBox;
    private object result;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }
    /// <summary>
    /// switch between simple and advanced type mode
    /// </summary>
    /// <param name="context">the context</param>
    /// <param name="provider">service provider</param>
    /// <param name="value"></param>
    /// <returns></returns>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      result = value;
      svc = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      listBox = new ListBox();
      //we are going to handle selection in here

      listBox.Items.Add(PreprocessConfigurationType.Simple);
      listBox.Items.Add(PreprocessConfigurationType.Advanced);

      // Setting the selection before the handler is attached keeps the drop-down from closing
      // right away.
      listBox.SelectedItem = value;

      listBox.SelectedIndexChanged += listBox_SelectedIndexChanged;
      svc?.DropDownControl(listBox);

      // cleanup
      listBox.SelectedIndexChanged -= listBox_SelectedIndexChanged;
     
      listBox.Items.Clear();
      listBox.Dispose();
      listBox = null;

      // The incoming value is returned if the drop-down closes without a new pick.
      return result;
    }//end EditValue

    //selectedindexchanged event of the listbox that is shown in the dropdown
    private void listBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Guards against the event firing after cleanup or without an editor service.
      if (listBox == null || svc == null)
        return;

      var selected = (PreprocessConfigurationType)listBox.SelectedItem;
      result = selected;

      svc.CloseDropDown();
    }//end method
  }//end class

  /// <summary>
  /// teachwindow that shall be used when you click inside the teach-in limits 
  /// </summary>
  public class TeachLimitEditor : UITypeEditor
  {
    public static IEditorGui EditorGui;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (!(value is TeachLimitPercentagesDescriptor))
        return base.EditValue(context, provider, value);

      var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      // Without an editor service no modal dialog can be shown, so the base behaviour is used.
      if (service == null)
        return base.EditValue(context, provider, value);

      TeachLimitPercentages result = null;
      // A registered GUI gets the first try. When it is missing or returns something else, the
      // base editor's result is used, which may be null.
      if (EditorGui != null)
        result = EditorGui.EditValue(context, provider, value) as TeachLimitPercentages;

      if (result == null)
        result = base.EditValue(context, provider, value) as TeachLimitPercentages;
      return result;
    }

  }//end Class

  /// <summary>
  /// editor to show a checkedlistbox of inspectra functions
  /// </summary>
  public class InspectraFunctionCheckedListboxEditor : UITypeEditor
  {
    private class FunctionAndName
    {
      public readonly InspectraAnalogSignalFunction Function;
      public readonly string Name;
      public FunctionAndName(InspectraAnalogSignalFunction f)
      {
        Function = f;
        Name = EnumUtilityShared.GetStringByEnum(f);
      }

      public override string ToString()
      {
        return Name;
      }
    };

    private IWindowsFormsEditorService svc;
    private CheckedListBox listBox;
    private ProfileBase profile;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      svc = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

      var funcList = value as InspectraAnalogFunctionList;
      if (funcList == null)
        return value;

      // Editing needs a profile from the edited instance; without one the list is returned
      // unchanged.
      profile = (context?.Instance as IProfile)?.Profile;
      if (profile == null)
        return value;

      // This snapshot is compared after editing to decide whether a new object must be returned.
      var beforeFuncList = funcList.Clone();

      listBox = new CheckedListBox();
      listBox.CheckOnClick = true;

      var availableFunctions = funcList.GetAvailableFunctions();
      for (int i = 0; i < availableFunctions.Count; i++)
      {
        listBox.Items.Add(new FunctionAndName(availableFunctions[i]));
        if (funcList.ChosenFunctions.Contains(availableFunctions[i]))
        {
          listBox.SetItemChecked(listBox.Items.Count - 1, true);
          // The first checked function becomes the selected entry, so the list opens at a chosen
          // item.
          if (listBox.SelectedItem == null)
            listBox.SelectedItem = listBox.Items[listBox.Items.Count - 1];
        }
      }
      if (listBox.SelectedItem == null && listBox.Items.Count > 0)
          listBox.SelectedItem = listBox.Items[0];

      svc?.DropDownControl(listBox);

      // The chosen functions are rebuilt from the checked items in the order offered, replacing
      // the former list.
      funcList.ChosenFunctions.Clear();
      foreach (FunctionAndName o in listBox.CheckedItems)
        funcList.ChosenFunctions.Add(o.Function);

      listBox.Items.Clear();
      listBox.Dispose();
      listBox = null;

      // On a change a clone is returned, so the grid gets a new reference and notices the new
      // value. Without a change the same object comes back.
      if (!beforeFuncList.EqualsNotOverride(funcList))
        return funcList.Clone();
      else
        return funcList;
    }
  }

	/// <summary>
	/// A single variable for calculation nodes
	/// </summary>
	public class Variable
	{
		/// <summary>
		/// default constructor constructor for the right constructor depending on the type
		/// </summary>
		public Variable()
		{
			Type = VariableType.Unassigned;
			// A new variable starts with no type and no channel, and shows the localized text for
			// unassigned.
			constantValue = 0;
			ChannelId = SignalId.Unassigned;
		}

		/// <summary>
		/// constructor for a new static variable
		/// </summary>
		/// <param name="constVal">the constant value</param>
		public Variable(double constVal)
		{
			Type = VariableType.Static;
			constantValue = constVal;
			ChannelId = SignalId.Unassigned;
		}

		/// <summary>
		/// type of the variable, advised to be immutable
		/// </summary>
		public VariableType Type { get; set; }

		/// <summary>
		/// value of a constant
		/// </summary>
		protected double constantValue;

		/// <summary>
		/// accesor method for setting or getting the value of a constant variable
		/// </summary>
		public double ConstantValue 
		{
			get { return constantValue; }
			set { constantValue = value; }
		}

		/// <summary>
		/// accesor method for setting a getting the id of the signal that is not a calculation node signal
		/// </summary>
		public SignalId ChannelId { get; set; }

    public void SaveToXml(XmlElement variableElement)
		{
			// Type is written as its integer value, and LoadFromXml reads it back the same way.
			XmlHelper.AddElement(variableElement, "Type", (int) Type);
			XmlHelper.AddElement(variableElement, "ConstantValue", constantValue);
			XmlHelper.AddElement(variableElement, "ChannelId", ChannelId);
		}

		public void LoadFromXml(XmlNode variableElement)
		{
			// A missing node leaves every field as it was.
			if (variableElement == null)
				return;
			
			// Missing elements fall back to type 0, constant 0 and an unassigned channel.
			Type = (VariableType) XmlHelper.LoadElementInt(variableElement, "Type", 0);
			constantValue = XmlHelper.LoadElementDouble(variableElement, "ConstantValue", 0);
			ChannelId = XmlHelper.LoadElementSignalId(variableElement, "ChannelId", SignalId.Unassigned);
		}

		/// <summary>
		/// gives a simple and fast string repesentation of the variable
		/// </summary>
		/// <returns>string representation of variable</returns>
		public override string ToString()
		{
			switch (Type)
			{
				// Constants are shown with the current culture's number format.
				case VariableType.Static: return constantValue.ToString();
				case VariableType.Placeholder : return cytaRio.Shared.Properties.Resources.Placeholder;
				case VariableType.Signal: return ChannelId.ToString(); 
				default: return cytaRio.Shared.Properties.Resources.Unassigned;
			}
		}

		public Variable Clone()
		{
			// Both fields are copied by assignment, so the copy carries the same type, constant
			// and channel.
			var ret = new Variable();
			ret.Type = Type;
			ret.constantValue = constantValue;
			ret.ChannelId = ChannelId;
			return ret;
		}
	}
}
