/*
 * Wraps technostring configurations, their sections and an entry for creating an encrypted string
 * as list items, each showing a Name and a Comment. Compare puts the encrypted-string entry ahead
 * of everything else. It orders all other items by Name followed by Comment, and it also accepts
 * plain strings. GenericListItemComparer exposes it as a non-generic IComparer.
 */
using System.Collections;
using System.Reflection;

namespace cytaRio.QuadaRo.Controls.Grid
{
    [Obfuscation]
    public abstract class GenericListItem
    {
        public abstract string Name { get; }
        public abstract string Comment { get; }

        public static int Compare(object o1, object o2)
        {
            // always first encrypted technostring, then the others
            if (o1 is CreateEncryptedStringItem && o2 is CreateEncryptedStringItem == false) return -1;
            // When both are encrypted-string entries, neither check fires, so they fall through to
            // the name comparison.
            if (o2 is CreateEncryptedStringItem && o1 is CreateEncryptedStringItem == false) return 1;
   
            // Items sort by Name and Comment joined, and other values sort as strings; e.g. a
            // TechnostringItem named Motor in module 3 sorts as "Motor(3)". Each argument must be
            // an item or a string, since a null s1 cannot call CompareTo.
            string s1 = o1 is GenericListItem i1 ? i1.Name + i1.Comment : o1 as string;
            string s2 = o2 is GenericListItem i2 ? i2.Name + i2.Comment : o2 as string;
            
            return s1.CompareTo(s2);
        }
    }

    [Obfuscation]
    public class TechnostringItem : GenericListItem
    {
	    private readonly qualelia.IoConfiguration.CTechnostringConfig technoStringConfig;

        public TechnostringItem(qualelia.IoConfiguration.CTechnostringConfig technoStringConfig)
        {
	        this.technoStringConfig = technoStringConfig;
		}

        public override string Name => technoStringConfig.Name;
        public override string Comment => "(" + technoStringConfig.ModuleNr.ToString() + ")";
    }

    public class TechnostringSectionItem : GenericListItem
    {
        public qualelia.IoConfiguration.CTechnostringConfig.CTechnostringSection TechnoStringSection;
        public qualelia.IoConfiguration.CTechnostringConfig TechnoStringConfig;

        public TechnostringSectionItem(qualelia.IoConfiguration.CTechnostringConfig technoStringConfig, 
            qualelia.IoConfiguration.CTechnostringConfig.CTechnostringSection technoStringSection)
        {
	        TechnoStringSection = technoStringSection;
	        TechnoStringConfig = technoStringConfig;
        }

        /// <summary>
        /// Qualified as config.section, e.g. "Drive.Limits", with the owning config name and module
        /// number in the comment.
        /// </summary>
        public override string Name => TechnoStringConfig.Name + "." + TechnoStringSection.Name;
        public override string Comment => TechnoStringConfig.Name + " (" + TechnoStringConfig.ModuleNr.ToString() + ")";
    }

    public class TechnostringSectionBracketItem : TechnostringSectionItem
	{
        public TechnostringSectionBracketItem(qualelia.IoConfiguration.CTechnostringConfig technoStringConfig, 
            qualelia.IoConfiguration.CTechnostringConfig.CTechnostringSection technoStringSection) : base(technoStringConfig, technoStringSection)
        {
        }

		/// <summary>
		/// Wraps the qualified name in brackets; Compare sees this bracketed form, and
		/// NameWithoutBrackets gives the plain one.
		/// </summary>
		public override string Name => "[" + base.Name + "]";
		public string NameWithoutBrackets => base.Name;
		public override string Comment => TechnoStringConfig.Name + " (" + TechnoStringConfig.ModuleNr.ToString() + ")";
	}

    class CreateEncryptedStringItem : GenericListItem
    {
        /// <summary>
        /// The display text comes from the project resources; Comment is empty, so only this name
        /// counts when sorting.
        /// </summary>
        public override string Name => Properties.Resources.CreateEncryptedString;

        public override string Comment => "";
    }

    public class GenericListItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return GenericListItem.Compare(x, y);
        }
    }
}
