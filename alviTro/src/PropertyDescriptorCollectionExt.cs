/*
 * Wraps property descriptors so their display name, description and category come from a localizer
 * under keys built from a base name, with the wrapped descriptor's own text as fallback.
 * LocalizedPropertyDescriptorBase works out these texts once, in its constructors, and passes
 * value access and metadata through to the wrapped descriptor. The Special*, Placeholder*,
 * LearningInfo and SignalName subclasses instead read and write an entry of a dictionary or list
 * handed in by the caller, and ignore the component. The extension methods then edit a finished
 * collection by adjusting categories or moving one property to the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace cytaRio.Shared
{
	/// <summary>
	/// Supplies the localization base name when a descriptor is built without an explicit one; the
	/// first attribute of this type, or of a subclass, found on the property is used.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class LocalizedPropertyAttributeBase : Attribute
	{
		public LocalizedPropertyAttributeBase(string baseName)
		{
			BaseName = baseName;
		}

		/// <summary>
		/// Prefix to which ".DisplayName", ".Description" and ".Category" are appended to form the
		/// localizer keys.
		/// </summary>
		public string BaseName;
	}

	/// <summary>
	/// Found by the same base-type lookup as its parent, so it behaves exactly like
	/// LocalizedPropertyAttributeBase.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	class LocalizedPropertyAttribute : LocalizedPropertyAttributeBase
	{
		public LocalizedPropertyAttribute(string baseName)
			: base(baseName)
		{
		}
	}

	public static class PropertyDescriptorCollectionExt
	{
		/// <summary>
		/// Prepends increment tab characters to the category of every localized descriptor from
		/// startIndex on, and skips other descriptor types; with increment 2, "General" becomes
		/// "\t\tGeneral". Descriptors that share a category and get the same increment keep
		/// matching strings, but applying different increments splits one category into distinct
		/// strings.
		/// </summary>
		public static void MoveCategoryUp(this PropertyDescriptorCollection coll, int increment, int startIndex = 0)
		{
			for (int i = startIndex; i < coll.Count; i++)
			{
				(coll[i] as LocalizedPropertyDescriptorBase)?.MoveCategoryUp(increment);
			}
		}

		/// <summary>
		/// Copies the category of the item at startIndex onto every later localized descriptor;
		/// that first item may be of any descriptor type, and a startIndex at or past Count leaves
		/// the collection unchanged.
		/// </summary>
		public static void ForceSameCategory(this PropertyDescriptorCollection coll, int startIndex)
		{
			if (startIndex >= coll.Count)
			{
				return;
			}
			var cat = coll[startIndex].Category;
			for (int i = startIndex + 1; i < coll.Count; i++)
			{
				(coll[i] as LocalizedPropertyDescriptorBase)?.SetCategory(cat);
			}
		}

		/// <summary>
		/// Put a certain property to the back of the collection
		/// </summary>
		public static void AddPropertyToBack(this PropertyDescriptorCollection coll, string propName)
		{
			if (coll == null)
			{
				return;
			}
			// Only the first property whose Name matches is moved; RemoveAt and Add need a
			// collection that is not read-only.
			for (int i = 0; i < coll.Count; i++)
			{
				var prop = coll[i];
				if (prop == null)
				{
					continue;
				}
				if (string.Equals(propName, prop.Name))
				{
					// Returning straight after the move keeps the loop from going on with indexes
					// that the removal has shifted.
					coll.RemoveAt(i);
					coll.Add(prop);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Base for all localized descriptors. It holds the wrapped descriptor in
	/// basePropertyDescriptor, caches the three display texts in fields, and lets the Set* methods
	/// replace those texts, the converter or the read-only flag after construction.
	/// </summary>
	public abstract class LocalizedPropertyDescriptorBase : PropertyDescriptor
	{
		/// <summary>
		/// Read only inside InternalConstructor; later text changes go through the Set* methods and
		/// never reach the localizer.
		/// </summary>
		readonly qualelia.Utility.GenericLocalizer localizer;
		/// <summary>
		/// When set, decides ShouldSerializeValue for properties that are not read-only, in place
		/// of the wrapped descriptor.
		/// </summary>
		protected ShouldBeBoldInPropertyGridHandler shouldBeBoldInPropertyGridHandler = null;

		protected PropertyDescriptor basePropertyDescriptor;

		protected string localizedName;
		protected string localizedDescription;
		protected string localizedCategory;
		/// <summary>
		/// Kept apart from the wrapped descriptor's IsReadOnly; only the single-argument
		/// constructor copies that value.
		/// </summary>
		protected bool _readOnly;
		/// <summary>
		/// Null means Converter falls back to the inherited lookup.
		/// </summary>
		protected TypeConverter converter;

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp)
			: base(baseProp)
		{
			// Must be assigned before InternalConstructor runs, because that method calls
			// localizer.GetString; each constructor keeps this order.
			this.localizer = localizer;
			InternalConstructor(baseProp, baseProp.IsReadOnly, null, null);
		}

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp, bool readOnly)
			: base(baseProp)
		{
			this.localizer = localizer;
			InternalConstructor(baseProp, readOnly, null, null);
		}

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(baseProp)
		{
			this.localizer = localizer;
			InternalConstructor(baseProp, readOnly, converter, null);
		}

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName)
			: base(baseProp)
		{
			this.localizer = localizer;
			InternalConstructor(baseProp, readOnly, converter, locBaseName);
		}

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, string forcedDisplayName, string forcedDescription, string forcedCategory)
			: base(baseProp)
		{
			this.localizer = localizer;
			InternalConstructor(baseProp, readOnly, converter, locBaseName, forcedDisplayName, forcedDescription, forcedCategory);
		}

		protected LocalizedPropertyDescriptorBase(qualelia.Utility.GenericLocalizer localizer, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, Attribute[] attributes)
			: base(baseProp, attributes)
		{
			this.localizer = localizer;
			InternalConstructor(baseProp, readOnly, converter, locBaseName);
		}

		/// <summary>
		/// Should be a unique string setting the property apart from all other SpecialLocalizedPropertyDescriptor
		/// when being in a LocalizedPropertyDescriptorCollectionBase subclass implementing GetProperties.
		/// </summary>
		public virtual string Tag => Name;
		public override string DisplayName => localizedName;
		public override string Description => localizedDescription;
		public override string Category => localizedCategory;
		public override bool IsReadOnly => _readOnly;
		/// <summary>
		/// An explicit converter from a constructor or SetConverter takes precedence; otherwise the
		/// inherited PropertyDescriptor lookup is used.
		/// </summary>
		public override TypeConverter Converter
		{
			get
			{
				if (converter != null)
				{
					return converter;
				}
				return base.Converter;
			}
		}

		/// <summary>
		/// Calls add up: two calls with increment 1 leave two leading tabs. Zero or negative
		/// increments change nothing.
		/// </summary>
		public void MoveCategoryUp(int increment)
		{
			if (increment <= 0)
			{
				return;
			}
			var tabs = new string('\t', increment);
			localizedCategory = tabs + localizedCategory;
		}

		public void SetReadOnly(bool value)
		{
			_readOnly = value;
		}

		public void SetCategory(string value)
		{
			localizedCategory = value;
		}

		public void SetDisplayName(string value)
		{
			localizedName = value;
		}

		public void SetDescription(string value)
		{
			localizedDescription = value;
		}

		public void SetConverter(TypeConverter converter)
		{
			this.converter = converter;
		}

		public void ChangeShouldBeBoldInPropertyGridHandler(ShouldBeBoldInPropertyGridHandler newHandler)
		{
			shouldBeBoldInPropertyGridHandler = newHandler;
		}

		/// <summary>
		/// Same as the full overload with no forced texts, so all three texts come from the
		/// localizer or the wrapped descriptor.
		/// </summary>
		protected void InternalConstructor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName)
		{
			InternalConstructor(baseProp, readOnly, converter, locBaseName, null, null, null);
		}

		/// <summary>
		/// For each text the order is: forced value if not null, else the localizer entry
		/// "&lt;base&gt;.DisplayName", "&lt;base&gt;.Description" or "&lt;base&gt;.Category", else
		/// the wrapped descriptor's text. With base "PlaceholderValue" and no forced name, the
		/// display name is looked up under "PlaceholderValue.DisplayName".
		/// </summary>
		protected void InternalConstructor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, string forcedDisplayName, string forcedDescription, string forcedCategory)
		{
			basePropertyDescriptor = baseProp;
			_readOnly = readOnly;

			this.converter = converter;

			// The attribute is searched only when the caller gave no base name, so an explicit
			// name overrides the attribute.
			if (locBaseName == null)
			{
				var attrs = baseProp.Attributes;
				for (int i = 0; i < attrs.Count; i++)
				{
					var attr = attrs[i] as LocalizedPropertyAttributeBase;
					if (attr != null)
					{
						locBaseName = attr.BaseName;
						break;
					}
				}
			}

			// Forced texts are used only inside this branch; when no base name is found, any
			// forced display name, description or category is ignored.
			if (locBaseName != null)
			{
				string locTag;
				if (forcedDisplayName == null)
				{
					locTag = locBaseName + ".DisplayName";
					localizedName = localizer.GetString(locTag);
					// A null from the localizer counts as a missing key and falls back to the
					// wrapped descriptor.
					if (localizedName == null)
					{
						localizedName = baseProp.DisplayName;
					}
				}
				else
				{
					localizedName = forcedDisplayName;
				}

				if (forcedDescription == null)
				{
					locTag = locBaseName + ".Description";
					localizedDescription = localizer.GetString(locTag);
					if (localizedDescription == null)
					{
						localizedDescription = baseProp.Description;
					}
				}
				else
				{
					localizedDescription = forcedDescription;
				}

				if (forcedCategory == null)
				{
					locTag = locBaseName + ".Category";
					localizedCategory = localizer.GetString(locTag);
					if (localizedCategory == null)
					{
						localizedCategory = baseProp.Category;
					}
				}
				else
				{
					localizedCategory = forcedCategory;
				}
			}
			else // no translation
			{
				// No base name: all three texts are taken unchanged from the wrapped descriptor.
				localizedName = baseProp.DisplayName;
				localizedDescription = baseProp.Description;
				localizedCategory = baseProp.Category;
			}
		}

		/// <summary>
		/// Metadata and value access below are passed through to the wrapped descriptor; subclasses
		/// override GetValue and SetValue to point them elsewhere.
		/// </summary>
		public override AttributeCollection Attributes
		{
			get { return basePropertyDescriptor.Attributes; }
		}

		public override bool CanResetValue(object component)
		{
			return basePropertyDescriptor.CanResetValue(component);
		}

		public override Type ComponentType
		{
			get { return basePropertyDescriptor.ComponentType; }
		}

		public override object GetValue(object component)
		{
			return basePropertyDescriptor.GetValue(component);
		}
		public override string Name
		{
			get { return basePropertyDescriptor.Name; }
		}

		public override Type PropertyType
		{
			get { return basePropertyDescriptor.PropertyType; }
		}

		public override void ResetValue(object component)
		{
			basePropertyDescriptor.ResetValue(component);
		}

		/// <summary>
		/// Read-only properties always return false, whatever the handler or the wrapped descriptor
		/// would say; otherwise the handler, if set, decides before the wrapped descriptor.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			if (this.IsReadOnly)
			{
				return false;
			}
			if (shouldBeBoldInPropertyGridHandler == null)
			{
				return basePropertyDescriptor.ShouldSerializeValue(component);
			}
			return shouldBeBoldInPropertyGridHandler(component);
		}

		public override void SetValue(object component, object value)
		{
			basePropertyDescriptor.SetValue(component, value);
		}
	}

	/// <summary>
	/// Fixes the localizer to AlviTroLocalizer.instance; each constructor forwards to the base
	/// overload with the same parameters.
	/// </summary>
	class LocalizedPropertyDescriptor : LocalizedPropertyDescriptorBase
	{
		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp)
			: base(AlviTroLocalizer.instance, baseProp)
		{
		}

		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly)
			: base(AlviTroLocalizer.instance, baseProp, readOnly)
		{
		}

		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(AlviTroLocalizer.instance, baseProp, readOnly, converter)
		{
		}

		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName)
			: base(AlviTroLocalizer.instance, baseProp, readOnly, converter, locBaseName)
		{
		}

		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, string forcedDisplayName, string forcedDescription, string forcedCategory)
			: base(AlviTroLocalizer.instance, baseProp, readOnly, converter, locBaseName, forcedDisplayName, forcedDescription, forcedCategory)
		{
		}

		public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, Attribute[] attributes)
			: base(AlviTroLocalizer.instance, baseProp, readOnly, converter, locBaseName, attributes)
		{
		}
	}

	/// <summary>
	/// Stores the value in a caller-owned dictionary under key, so the component passed to GetValue
	/// and SetValue is ignored. The category is never forced and comes from the localizer or the
	/// wrapped descriptor.
	/// </summary>
	public class SpecialLocalizedPropertyDescriptor : LocalizedPropertyDescriptorBase
	{
		/// <summary>
		/// Shared with the caller, so writes made here show up in the caller's dictionary.
		/// </summary>
		protected Dictionary<string, StaticOrSignalValue> namesToValues;
		protected string key;

		/// <summary>
		/// Raised with a null sender after each SetValue.
		/// </summary>
		public EventHandler Changed;

		public SpecialLocalizedPropertyDescriptor(qualelia.Utility.GenericLocalizer localizer, string localizedBaseName, string forcedDisplayName, string forcedDescription, Dictionary<string, StaticOrSignalValue> namesToValues, string key, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(localizer, baseProp, readOnly, converter, localizedBaseName, forcedDisplayName, forcedDescription, null)
		{
			this.key = key;
			this.namesToValues = namesToValues;
		}

		public override void SetValue(object component, object value)
		{
			// The as cast stores null when value is of another type; the entry is added if key is
			// missing.
			namesToValues[key] = value as StaticOrSignalValue;
			Changed?.Invoke(null, EventArgs.Empty);
		}

		public override object GetValue(object component)
		{
			// A key that was never set makes the dictionary indexer throw KeyNotFoundException.
			return namesToValues[key];
		}

		/// <summary>
		/// Returning the key lets several descriptors built on the same wrapped property be told
		/// apart.
		/// </summary>
		public override string Tag => key;
	}

	/// <summary>
	/// Same dictionary-backed pattern as SpecialLocalizedPropertyDescriptor, holding signal ids.
	/// </summary>
	public class Special2LocalizedPropertyDescriptor : LocalizedPropertyDescriptorBase
	{
		protected IDictionary<string, qualelia.SignalId> namesToValues;
		protected string key;

		public EventHandler Changed;

		public Special2LocalizedPropertyDescriptor(qualelia.Utility.GenericLocalizer localizer, string localizedBaseName, string forcedDisplayName, string forcedDescription, IDictionary<string, qualelia.SignalId> namesToValues, string key, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(localizer, baseProp, readOnly, converter, localizedBaseName, forcedDisplayName, forcedDescription, null)
		{
			this.key = key;
			this.namesToValues = namesToValues;
		}

		public override void SetValue(object component, object value)
		{
			// A hard cast, so a value of another type throws rather than being stored as null.
			namesToValues[key] = (qualelia.SignalId)value;
			Changed?.Invoke(null, EventArgs.Empty);
		}

		public override object GetValue(object component)
		{
			return namesToValues[key];
		}

		public override string Tag => key;
	}

	/// <summary>
	/// Dictionary-backed descriptor for one named placeholder, localized under "PlaceholderValue";
	/// placeholderValueType decides which kinds of value the Allow* properties permit.
	/// </summary>
	public class PlaceholderValueLocalizedPropertyDescriptor : SpecialLocalizedPropertyDescriptor
	{
		public Inspectra.PlaceholderValueType placeholderValueType;
		/// <summary>
		/// Kept for callers; this class does not read it.
		/// </summary>
		public Inspectra.StaticValue DefaultValue;

		public PlaceholderValueLocalizedPropertyDescriptor(string forcedDisplayName, string forcedDescription, Dictionary<string, StaticOrSignalValue> namesToValues, string placeholderName, Inspectra.PlaceholderValueType placeholderValueType, Inspectra.StaticValue defaultValue, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(AlviTroLocalizer.instance, "PlaceholderValue", forcedDisplayName, forcedDescription, namesToValues, placeholderName, baseProp, readOnly, converter)
		{
			this.placeholderValueType = placeholderValueType;
			this.DefaultValue = defaultValue;
		}

		/// <summary>
		/// True for the three Any_* types. Each Allow* below is also true for its one matching
		/// specific type: Digital gives AllowDigital true and the other two false, while
		/// Any_DefaultValueText makes all three true.
		/// </summary>
		bool AllowAny =>
			placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueNumeric
			|| placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueText
			|| placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueDigital;

		public bool AllowAnalog => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Numeric;
		public bool AllowDigital => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Digital;
		public bool AllowText => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Text;

		/// <summary>
		/// Unlike GetValue, a missing key gives false instead of throwing.
		/// </summary>
		public bool ValueIsDefault => namesToValues.TryGetValue(key, out var val) && val.IsDefault();
	}

	/// <summary>
	/// Localized under "LearningInfoValue", with name as the dictionary key.
	/// </summary>
	public class LearningInfoLocalizedPropertyDescriptor : Special2LocalizedPropertyDescriptor
	{
		public LearningInfoLocalizedPropertyDescriptor(string forcedDisplayName, string forcedDescription, IDictionary<string, qualelia.SignalId> namesToValues, string name, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(AlviTroLocalizer.instance, "LearningInfoValue", forcedDisplayName, forcedDescription, namesToValues, name, baseProp, readOnly, converter)
		{
		}
	}


	/// <summary>
	/// Same dictionary-backed pattern for string-or-static values, without a Changed event.
	/// </summary>
	public class SpecialLocalizedPropertyDescriptor2 : LocalizedPropertyDescriptorBase
	{
		protected Dictionary<string, StaticOrStringValue> namesToValues;
		protected string key;

		public SpecialLocalizedPropertyDescriptor2(qualelia.Utility.GenericLocalizer localizer, string localizedBaseName, string forcedDisplayName, string forcedDescription, Dictionary<string, StaticOrStringValue> namesToValues, string key, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(localizer, baseProp, readOnly, converter, localizedBaseName, forcedDisplayName, forcedDescription, null)
		{
			this.key = key;
			this.namesToValues = namesToValues;
		}

		public override void SetValue(object component, object value)
		{
			// The as cast stores null for a value of another type, and no notification follows the
			// write.
			namesToValues[key] = value as StaticOrStringValue;
		}

		public override object GetValue(object component)
		{
			return namesToValues[key];
		}

		public override string Tag => key;
	}

	/// <summary>
	/// Same rules as PlaceholderValueLocalizedPropertyDescriptor, working on the string-or-static
	/// dictionary.
	/// </summary>
	public class PlaceholderValueLocalizedPropertyDescriptor2 : SpecialLocalizedPropertyDescriptor2
	{
		public Inspectra.PlaceholderValueType placeholderValueType;
		public Inspectra.StaticValue DefaultValue;

		public PlaceholderValueLocalizedPropertyDescriptor2(string forcedDisplayName, string forcedDescription, Dictionary<string, StaticOrStringValue> namesToValues, string placeholderName, Inspectra.PlaceholderValueType placeholderValueType, Inspectra.StaticValue defaultValue, PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
			: base(AlviTroLocalizer.instance, "PlaceholderValue", forcedDisplayName, forcedDescription, namesToValues, placeholderName, baseProp, readOnly, converter)
		{
			this.placeholderValueType = placeholderValueType;
			this.DefaultValue = defaultValue;
		}

		bool AllowAny =>
			placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueNumeric
			|| placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueText
			|| placeholderValueType == Inspectra.PlaceholderValueType.Any_DefaultValueDigital;

		public bool AllowAnalog => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Numeric;
		public bool AllowDigital => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Digital;
		public bool AllowText => AllowAny || placeholderValueType == Inspectra.PlaceholderValueType.Text;

		/// <summary>
		/// The dictionary key, which is the placeholder name given to the constructor.
		/// </summary>
		public string PlaceholderName => key;
		public bool ValueIsDefault => namesToValues.TryGetValue(key, out var val) && val.IsDefault();
	}

	/// <summary>
	/// Binds one slot of a caller-owned list of names, edited as plain text through a
	/// StringConverter and localized under "PlaceholderValue".
	/// </summary>
	class LocalizedPropertyDescriptorSignalName : LocalizedPropertyDescriptorBase
	{
		readonly List<string> signalNames;
		readonly int index;

		public LocalizedPropertyDescriptorSignalName(string forcedDisplayName, string forcedDescription, List<string> signalNames, int index, PropertyDescriptor baseProp, bool readOnly)
			: base(AlviTroLocalizer.instance, baseProp, readOnly, new StringConverter(), "PlaceholderValue", forcedDisplayName, forcedDescription, null)
		{
			this.signalNames = signalNames;
			this.index = index;
		}

		public override void SetValue(object component, object value)
		{
			// A write at or past Count is dropped instead of growing the list.
			if (index < signalNames.Count)
			{
				signalNames[index] = value as string;
			}
		}

		public override object GetValue(object component)
		{
			if (index < signalNames.Count)
			{
				return signalNames[index];
			}
			// A slot at or past Count reads as an empty string.
			return string.Empty;
		}
	}
}
