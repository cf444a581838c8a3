/*
 * Holds the event table's saved settings: the visible grid column layout, plus rules that match
 * event rows and either color them or drive view commands. A Rule is a list of RuleExpression
 * tests joined by AND or OR; AppliesTo runs each expression against an EventReaderData row and
 * combines the results. ColorRule adds a ColorStyle and allowed modes, and CommandRule adds view
 * ids and trigger settings. Each type writes itself to XML with XmlHelper, and its static or
 * instance loader reads the same element names back, using defaults for anything missing. IsSame
 * methods compare field by field so callers can tell whether settings changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using qualelia.HD.Common;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

namespace qualelia.View.EventTable
{
  #region GridVisibleColumns

  /// <summary>
  /// An ordered list of (field name, width) pairs. Order is the column order, and duplicate names
  /// are not rejected.
  /// </summary>
  public class GridVisibleColumns : List<KeyValuePair<string, int>>
  {
    public GridVisibleColumns() : base() { }

    public GridVisibleColumns(IEnumerable<DevExpress.XtraGrid.Columns.GridColumn> columns)
    {
      foreach (DevExpress.XtraGrid.Columns.GridColumn col in columns)
        Add(col.FieldName, col.Width);
    }

    public GridVisibleColumns(GridVisibleColumns other)
    {
      foreach (KeyValuePair<string, int> kvp in other)
        Add(kvp.Key, kvp.Value);
    }

    public void Add(string columnFieldName, int width)
    {
      base.Add(new KeyValuePair<string, int>(columnFieldName, width));
    }

    /// <summary>
    /// Finds the first entry with this exact (case-sensitive) name. When the name is absent it
    /// returns false and reports the default width of 60.
    /// </summary>
    public bool TryGetWidth(string columnFieldName, out int width)
    {
      int index = FindIndex(kvp => kvp.Key == columnFieldName);
      if (index == -1)
      {
        width = 60;
        return false;
      }
      width = this[index].Value;
      return true;
    }

    /// <summary>
    /// If the named child element is missing, the list is left as it was; Clear runs only once that
    /// element is found. Each child with a non-empty Name attribute becomes one entry, and its
    /// inner text is the width.
    /// </summary>
    public void LoadFromXml(XmlNode xmlIn, string elementName)
    {
      XmlNode node = xmlIn[elementName];
      if (node == null)
        return;
      Clear();
      foreach (XmlNode columnNode in node.ChildNodes)
      {
        if (columnNode.Attributes != null)
        {
          string fieldName = XmlHelper.LoadAttributeString(columnNode, "Name", null);
          if (!String.IsNullOrEmpty(fieldName))
          {
            // Maps the stored names Ack, NoteComment and NoteFile to the grid field names
            // AckState, Comment and FileName, so older entries still find their columns.
            if (fieldName == "Ack") 
              fieldName = "AckState";
            if (fieldName == "NoteComment")
              fieldName = "Comment";
            if (fieldName == "NoteFile")
              fieldName = "FileName";

            int width;
            // Text that is not an integer, empty text included, falls back to the same 60 used by
            // TryGetWidth.
            if (!int.TryParse(columnNode.InnerText, out width)) 
              width = 60;
            Add(fieldName, width);
          }
        }
      }
    }

    public void SaveToXml(XmlWriter xmlOut, string elementName)
    {
      xmlOut.WriteStartElement(elementName);
      foreach (KeyValuePair<string, int> kvp in this)
      {
        xmlOut.WriteStartElement("Column");
        XmlHelper.WriteAttribute(xmlOut, "Name", kvp.Key);
        xmlOut.WriteString(kvp.Value.ToString());
        xmlOut.WriteEndElement();
      }
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Reads the compact string written by SaveToRegistry. Nothing stored, or the marker "Empty",
    /// leaves the current list untouched.
    /// </summary>
    public void LoadFromRegistry(qualelia.Utilities.Interfaces.IProfiler profiler, string section, string elementName)
    {
      string str = profiler.ReadProfileString(section, elementName, string.Empty);
      if (string.IsNullOrEmpty(str) || str == "Empty")
        return;

      // Each part is a name followed by exactly four width digits. Any part that fails to parse,
      // such as one shorter than four characters, throws into the empty catch, which keeps the
      // entries added before it.
      string[] arr = str.Split('-');
      try
      {
        this.Clear();
        foreach (string part in arr)
        {
          if (!String.IsNullOrEmpty(part))
          {
            // For "Store0060", the name is "Store" (all but the last four characters) and the
            // width is 60 (parsed from "0060").
            string key = part.Substring(0, (part.Length - 4));
            int width = int.Parse(part.Substring(part.Length - 4, 4));
            Add(key, width);
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Writes each pair as name plus a four-digit, zero-padded width, joined by '-'. For
    /// [("Name",120),("Store",60)] the result is "Name0120-Store0060". An empty list is saved as
    /// "Empty" so that it differs from nothing being stored.
    /// </summary>
    public void SaveToRegistry(qualelia.Utilities.Interfaces.IProfiler profiler, string section, string elementName)
    {
      string str = String.Empty;
      if (this.Count > 0)
      {
        foreach (KeyValuePair<string, int> kvp in this)
          str = str + kvp.Key + kvp.Value.ToString("0000") + "-";
        str = str.Remove(str.Length - 1);
      }
      else
        str = "Empty";
      profiler.WriteProfileString(section, elementName, str);
    }

    public GridVisibleColumns Clone()
    {
      return new GridVisibleColumns(this);
    }

    /// <summary>
    /// Order-sensitive: the same columns in a different order, or with any width changed, count as
    /// different.
    /// </summary>
    public bool IsSame(GridVisibleColumns other)
    {
      if (other == null) 
        return false;
      if (Count != other.Count)
        return false;
      for (int i = 0; i < Count; ++i)
      {
        if (this[i].Key != other[i].Key) 
          return false;
        if (this[i].Value != other[i].Value)
          return false;
      }
      return true;
    }
  }

  #endregion

  #region RuleExpression structure

  /// <summary>
  /// Determines when a Rule applies.
  /// </summary>
  /// <remarks>
  /// The fields of a RuleExpression which are not relevant for the expression's RuleField should not be considered.
  /// They potentially contain default values.
  /// </remarks>
  public struct RuleExpression
  {
    /// <summary>
    /// Value of HD event field.
    /// </summary>
    public string Value;
    /// <summary>
    /// HD event field ref.
    /// </summary>
    public RuleField Field;

    // only relevant for RuleField.Custom:

    /// <summary>
    /// Custom HD event field signal Id. Can be used to find HD signal of this event field.
    /// </summary>
    public string SignalId; // (for RuleField.Custom: Custom event field signal Id)

    /// <summary>
    /// Custom HD event field name, used for referencing custom event fields because the signal Id is not always available.
    /// </summary>
    public string FieldName; 

    /// <summary>
    /// A null value is stored as an empty string. The custom-field members start empty, so only a
    /// RuleField.Custom expression needs them set afterwards.
    /// </summary>
    public RuleExpression(RuleField field, string value)
    {
      Field = field;
      Value = value ?? string.Empty;

      // Custom:
      SignalId = string.Empty;
      FieldName = string.Empty;
    }

    /// <summary>
    /// Looks up the custom field by FieldName, not by SignalId.
    /// </summary>
    private bool TestCustomField(EventReaderData data)
    {
      bool result = false;
      string strValue;
      float floatValue;
      byte[] rawBytes;
      data.GetFieldValue(FieldName, out strValue, out floatValue, out rawBytes);
      // A string result is compared exactly to Value. Only when no string comes back is the
      // numeric path tried.
      if (strValue != null)
        result = (strValue == Value);
      else
      {
        float f;
        // A number matches only when it is not NaN and Value parses as a float in the current
        // culture; for example, Value "2.5" matches a field value of 2.5f.
        if (!Single.IsNaN(floatValue) && float.TryParse(Value, out f))
          result = (floatValue == f);
      }
      return result;
    }

    /// <summary>
    /// Tests this one expression against a row. A Field value with no case here gives false.
    /// </summary>
    public bool AppliesTo(EventReaderData data)
    {
      bool result = false;
      switch (Field)
      {
        case RuleField.Event:
          result = (data.Text.Name == Value);
          break;

        case RuleField.Store:
          result = (data.Store == Value);
          break;

        case RuleField.Folder:
          result = (data.Folder == Value);
          break;

        case RuleField.Comment1:
          result = data.Text.Comment1 == Value;
          break;

        case RuleField.Comment2:
          result = (data.Text.Comment2 == Value);
          break;

        case RuleField.Priority:
          result = (data.Priority == Value);
          break;

        case RuleField.Trigger:
          // A stored "0" means "trigger in": a row matches when TriggerIn equals (Value == "0").
          // Ack uses the same encoding, so "0" matches acknowledged rows.
          result = (data.TriggerIn == (Value == "0"));
          break;

        case RuleField.Ack:
          result = (data.Ack == (Value == "0"));
          break;

        case RuleField.Custom:
          result = TestCustomField(data);
          break;
      }
      return result;
    }

    /// <summary>
    /// Builds the "[label] = value" text used by Rule.Statement. Labels come from localized
    /// resources, except for custom fields, which show FieldName.
    /// </summary>
    public override string ToString()
    {
      string result = string.Empty;
      switch (Field)
      {
        case RuleField.Event:
          result = "[" + Properties.Resources.Event + "] = " + Value;
          break;

        case RuleField.Store:
          result = "[" + Properties.Resources.Store + "] = " + Value;
          break;

        case RuleField.Folder:
          result = "[" + Properties.Resources.Folder + "] = " + Value;
          break;

        case RuleField.Comment1:
          result = "[" + Properties.Resources.Comment1 + "] = " + Value;
          break;

        case RuleField.Comment2:
          result = "[" + Properties.Resources.Comment2 + "] = " + Value;
          break;

        case RuleField.Priority:
          result = "[" + Properties.Resources.Priority + "] = " + Value;
          break;

        case RuleField.Custom:
          result = "[" + FieldName + "] = " + Value;
          break;

        case RuleField.Trigger:
          // Trigger and Ack show a localized word instead of the raw "0" and other values,
          // matching the meaning used in AppliesTo.
          result = "[" + Properties.Resources.Trigger + "] = " + (Value == "0" ? Properties.Resources.TriggerIn : Properties.Resources.TriggerOut);
          break;

        case RuleField.Ack:
          result = "[" + Properties.Resources.Acknowledged + "] = " + (Value == "0" ? Properties.Resources.True : Properties.Resources.False); ;
          break;
      }

      return result;
    }

    /// <summary>
    /// Compares all four fields with ordinal string equality, including custom members that the
    /// Field may not use.
    /// </summary>
    public bool IsSame(RuleExpression other)
    {
      if (Value != other.Value)
        return false;
      if (SignalId != other.SignalId)
        return false;
      if (FieldName != other.FieldName)
        return false;
      if (!Field.Equals(other.Field))
        return false;
      return true;
    }

    /// <summary>
    /// With outerTag false, the caller has to supply the enclosing element. Custom and CustomId are
    /// written only when set, and LoadFromXml treats them as optional.
    /// </summary>
    public void SaveToXml(XmlWriter xmlOut, bool outerTag)
    {
      if (outerTag)
        xmlOut.WriteStartElement("Expression");
      XmlHelper.AddElement(xmlOut, "Value", this.Value);
      XmlHelper.AddElement(xmlOut, "Field", (int)this.Field);

      if (!string.IsNullOrEmpty(this.FieldName))
        XmlHelper.AddElement(xmlOut, "Custom", this.FieldName);

      if (!string.IsNullOrEmpty(this.SignalId))
        XmlHelper.AddElement(xmlOut, "CustomId", this.SignalId);

      if (outerTag)
        xmlOut.WriteEndElement();
    }

    /// <summary>
    /// With outerTag true, xmlIn is replaced by its Expression child, and a missing child gives the
    /// default expression.
    /// </summary>
    public static RuleExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
    {
      if (outerTag)
        xmlIn = xmlIn["Expression"];
      // The default is a Custom expression with empty value, field name and signal id. Missing
      // Value or Field elements keep these defaults.
      RuleExpression rule = new RuleExpression(RuleField.Custom, string.Empty);
      if (xmlIn == null)
        return rule;

      rule.Value = XmlHelper.LoadElementString(xmlIn, "Value", rule.Value);
      rule.Field = (RuleField)XmlHelper.LoadElementInt(xmlIn, "Field", (int)rule.Field);
      XmlNode node = xmlIn["Custom"];
      if (node != null)
        rule.FieldName = node.InnerText;
      node = xmlIn["CustomId"];
      if (node != null)
        rule.SignalId = node.InnerText;
      return rule;
    }
  }

  #endregion

  #region Rule

  /// <summary>
  /// A named set of expressions joined all by AND or all by OR, as chosen by Or.
  /// </summary>
  public class Rule
  {
    public bool Or;
    public string Name;
    public List<RuleExpression> Expressions;

    public Rule(string name, IEnumerable<RuleExpression> expressions, bool or)
    {
      Or = or;
      Name = name;
      Expressions = new List<RuleExpression>(expressions);
    }

    /// <summary>
    /// The starting value is the identity for the chosen operator (true for AND, false for OR). So
    /// an empty AND rule matches every row and an empty OR rule matches none. The || and &amp;&amp;
    /// skip calling later expressions once the result is settled, but the loop still visits them.
    /// </summary>
    public bool AppliesTo(EventReaderData data)
    {
      bool result = !Or;
      foreach (RuleExpression expr in Expressions)
        result = Or ? result || expr.AppliesTo(data) : result && expr.AppliesTo(data);
      return result;
    }

    public string DisplayName
    {
      get
      {
        if (!string.IsNullOrEmpty(Name))
          return Name;
        else
          return Statement;
      }
    }

    /// <summary>
    /// Builds a readable form of the rule. For example, an AND rule of Event=A and Store=S gives
    /// "[Event] = A &amp; [Store] = S", using the resource labels.
    /// </summary>
    public string Statement
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        // An OR rule made only of Event tests is shown as a plain list, such as "A, B". TrueForAll
        // is true on an empty list, and either branch then gives an empty string.
        if (Or && Expressions.TrueForAll(expr => expr.Field == RuleField.Event))
        {
          if (Expressions.Count > 0)
            sb.Append(Expressions[0].Value);
          for (int i = 1; i < Expressions.Count; i++)
          {
            sb.Append(", ");
            sb.Append(Expressions[i].Value);
          }
        }
        else
        {
          string op = Or ? " | " : " & ";
          if (Expressions.Count > 0)
            sb.Append(Expressions[0].ToString());
          for (int i = 1; i < Expressions.Count; i++)
          {
            sb.Append(op);
            sb.Append(Expressions[i].ToString());
          }
        }
        return sb.ToString();
      }
    }

    /// <summary>
    /// Order-sensitive over Expressions, and it also compares Name and Or.
    /// </summary>
    public virtual bool IsSame(Rule other)
    {
      if (other == null)
        return false;
      if (this.Or != other.Or)
        return false;
      if (this.Name != other.Name)
        return false;
      if (this.Expressions.Count != other.Expressions.Count)
        return false;
      for (int i = 0; i < this.Expressions.Count; ++i)
      {
        if (!Expressions[i].IsSame(other.Expressions[i]))
          return false;
      }
      return true;
    }
  }

  #endregion

  #region ColorStyle

  /// <summary>
  /// Text color, background color and font style applied to rows that match a ColorRule.
  /// </summary>
  public struct ColorStyle
  {
    public Color Fore;
    public Color Back;
    public FontStyle FontStyle;

    public ColorStyle(Color fore, Color back, FontStyle fontStyle)
    {
      Fore = fore;
      Back = back;
      FontStyle = fontStyle;
    }

    public void SaveToXml(XmlWriter xmlOut, bool outerTag)
    {
      if (outerTag)
        xmlOut.WriteStartElement("Style");
      XmlHelper.AddElement(xmlOut, "Fore", this.Fore);
      XmlHelper.AddElement(xmlOut, "Back", this.Back);
      XmlHelper.AddElement(xmlOut, "Font", (int)this.FontStyle);
      if (outerTag)
        xmlOut.WriteEndElement();
    }

    public static ColorStyle LoadFromXml(XmlNode xmlIn, bool outerTag)
    {
      if (outerTag)
        xmlIn = xmlIn["Style"];
      ColorStyle style = new ColorStyle(SystemColors.WindowText, SystemColors.Window, FontStyle.Regular);
      if (xmlIn == null)
        return style;

      style.Back = XmlHelper.LoadElementColor(xmlIn, "Back", style.Back);
      style.Fore = XmlHelper.LoadElementColor(xmlIn, "Fore", style.Fore);
      style.FontStyle = (FontStyle)XmlHelper.LoadElementInt(xmlIn, "Font", (int)style.FontStyle);
      return style;
    }

    /// <summary>
    /// Colors are compared by ARGB value, so a named color and an unnamed color with the same
    /// channels count as equal.
    /// </summary>
    public bool IsSame(ColorStyle other)
    {
      if (FontStyle != other.FontStyle)
        return false;
      if (Fore.ToArgb() != other.Fore.ToArgb())
        return false;
      if (Back.ToArgb() != other.Back.ToArgb())
        return false;
      return true;
    }
  }

  #endregion

  #region ColorRule

  /// <summary>
  /// A Rule whose match colors a row with Style, limited to the modes in AllowedModes.
  /// </summary>
  public class ColorRule : Rule
  {
    public ColorStyle Style;
    public StyleModes AllowedModes;

    public ColorRule(string name, IEnumerable<RuleExpression> expressions, bool or, ColorStyle style, StyleModes allowedModes)
      : base(name, expressions, or)
    {
      Style = style;
      AllowedModes = allowedModes;
    }

    public ColorRule Clone()
    {
      return new ColorRule(Name, new List<RuleExpression>(Expressions), Or, Style, AllowedModes);
    }

    public bool IsSame(ColorRule other)
    {
      if (!base.IsSame(other))
        return false;
      if (this.AllowedModes != other.AllowedModes)
        return false;
      if (!this.Style.IsSame(other.Style))
        return false;
    return true;
    }

    /// <summary>
    /// These setters change Style's fields in place. That works because Style is a field of this
    /// rule; the struct is a value type, so copies made elsewhere do not see the change.
    /// </summary>
    public Color ForeColor
    {
      get { return Style.Fore; }
      set { Style.Fore = value; }
    }

    public Color BackColor
    {
      get { return Style.Back; }
      set { Style.Back = value; }
    }

    public bool Bold
    {
      get { return (Style.FontStyle & FontStyle.Bold) != 0; }
      set
      {
        if (value) Style.FontStyle |= FontStyle.Bold;
        else Style.FontStyle &= FontStyle.Italic;
      }
    }

    public bool Italic
    {
      get { return (Style.FontStyle & FontStyle.Italic) != 0; }
      set
      {
        if (value) Style.FontStyle |= FontStyle.Italic;
        else Style.FontStyle &= FontStyle.Bold;
      }
    }

    /// <summary>
    /// Or is written only when true (as 1), and Modes only when it differs from StyleModes.All. The
    /// loader's defaults (false and All) give the same values back when the elements are absent.
    /// </summary>
    public void SaveToXml(XmlWriter xmlOut, bool outerTag)
    {
      if (outerTag)
        xmlOut.WriteStartElement("Rule");

      if (this.Name != null)
        XmlHelper.AddElement(xmlOut, "Name", this.Name);

      if (this.Or)
        XmlHelper.AddElement(xmlOut, "Or", 1);

      // Saves the mode set as its integer value, the form LoadFromXml casts back.
      if (this.AllowedModes != StyleModes.All)
        XmlHelper.AddElement(xmlOut, "Modes", (int)this.AllowedModes);

      foreach (RuleExpression expr in this.Expressions)
        expr.SaveToXml(xmlOut, true);

      this.Style.SaveToXml(xmlOut, true);

      if (outerTag)
        xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Returns null when the Rule element is missing. Expressions come from direct Expression
    /// children in document order, each read without its outer tag.
    /// </summary>
    public static ColorRule LoadFromXml(XmlNode xmlIn, bool outerTag)
    {
      if (outerTag)
        xmlIn = xmlIn["Rule"];
      
      if (xmlIn == null)
        return null;

      string name = XmlHelper.LoadElementString(xmlIn, "Name", null);

      bool or = XmlHelper.LoadElementInt(xmlIn, "Or", 0) == 1;

      List<RuleExpression> expressions = new List<RuleExpression>();
      XmlNodeList exprNodes = xmlIn.SelectNodes("child::Expression");
      if (exprNodes != null)
      {
        foreach (XmlNode node in exprNodes)
          expressions.Add(RuleExpression.LoadFromXml(node, false));
      }

      // Reads the Style child and falls back to the system window colors and regular font when it
      // is absent.
      ColorStyle style = ColorStyle.LoadFromXml(xmlIn, true);

      StyleModes allowedModes = (StyleModes)XmlHelper.LoadElementInt(xmlIn, "Modes", (int)StyleModes.All);

      return new ColorRule(name, expressions, or, style, allowedModes);
    }

  }

  #endregion

  #region CommandRule

  /// <summary>
  /// A Rule whose match affects views: ViewIds lists the target views, FocusViewId selects the one
  /// to focus, and AutoTrigger is saved with the rule.
  /// </summary>
  public class CommandRule : Rule
  {
    public List<string> ViewIds;

    #region Constructor

    public CommandRule(string name, IEnumerable<RuleExpression> expressions, bool or, bool autoTrigger, IEnumerable<string> viewIds, string focusViewId)
      : base(name, expressions, or)
    {
      AutoTrigger = autoTrigger;
      FocusViewId = focusViewId;
      ViewIds = new List<string>(viewIds);
    }

    #endregion

    #region Properties

    public bool AutoTrigger { get; set; }

    public string FocusViewId { get; set; }

    #endregion

    public CommandRule Clone()
    {
      return new CommandRule(Name, new List<RuleExpression>(Expressions), Or, AutoTrigger, new List<string>(ViewIds), FocusViewId);
    }

    /// <summary>
    /// Returns false for any Rule that is not a CommandRule. ViewIds must match in count and order
    /// before the base comparison runs.
    /// </summary>
    public override bool IsSame(Rule rhs)
    {
      CommandRule other = rhs as CommandRule;

      if (other == null)
        return false;
      if (this.AutoTrigger != other.AutoTrigger)
        return false;
      if (!ViewIds.Count.Equals(other.ViewIds.Count))
        return false;
      if (!ViewIds.SequenceEqual(other.ViewIds))
        return false;
      if (this.FocusViewId != other.FocusViewId)
        return false;
      return base.IsSame(other);
    }

    /// <summary>
    /// Uses the same Name, Or and Expression layout as ColorRule. JumpToId holds FocusViewId, and
    /// each view id becomes its own ViewId element.
    /// </summary>
    public void SaveToXml(XmlWriter xmlOut, bool outerTag)
    {
      if (outerTag)
        xmlOut.WriteStartElement("Rule");

      if (Name != null)
        XmlHelper.AddElement(xmlOut, "Name", this.Name);

      if (Or)
        XmlHelper.AddElement(xmlOut, "Or", 1);

      foreach (RuleExpression expr in Expressions)
        expr.SaveToXml(xmlOut, true);

      XmlHelper.AddElement(xmlOut, "AutoTrigger", this.AutoTrigger);
      XmlHelper.AddElement(xmlOut, "JumpToId", this.FocusViewId);
      foreach (string id in ViewIds)
        XmlHelper.AddElement(xmlOut, "ViewId", id);

      if (outerTag)
        xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Returns null when the Rule element is missing. Missing AutoTrigger reads as false, and
    /// ViewId children are read in document order.
    /// </summary>
    public static CommandRule LoadFromXml(XmlNode xmlIn, bool outerTag)
    {
      if (outerTag)
        xmlIn = xmlIn["Rule"];

      if (xmlIn == null)
        return null;

      string name = XmlHelper.LoadElementString(xmlIn, "Name", null);

      bool or = XmlHelper.LoadElementInt(xmlIn, "Or", 0) == 1;

      List<string> ids = new List<string>();
      List<RuleExpression> expressions = new List<RuleExpression>();
      XmlNodeList exprNodes = xmlIn.SelectNodes("child::Expression");
      if (exprNodes != null)
      {
        foreach (XmlNode node in exprNodes)
          expressions.Add(RuleExpression.LoadFromXml(node, false));
      }

      bool autoTrigger = XmlHelper.LoadElementBool(xmlIn, "AutoTrigger", false);
      string focusViewId = XmlHelper.LoadElementString(xmlIn, "JumpToId", null);

      exprNodes = xmlIn.SelectNodes("child::ViewId");
      if (exprNodes != null)
      {
        foreach (XmlNode node in exprNodes)
        {
          try { ids.Add(node.InnerText); }
          catch { }
        }
      }

      // When no JumpToId element exists, focus goes to the last listed view id, or to an empty
      // string if there are none. For ids [A, B] the focus is B.
      if (focusViewId == null)
        focusViewId = ids.Count == 0 ? string.Empty : ids[ids.Count - 1];

      return new CommandRule(name, expressions, or, autoTrigger, ids, focusViewId);
    }
  }

  #endregion
}
