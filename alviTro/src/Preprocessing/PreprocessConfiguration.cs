/*
 * Holds the name and comment shared by all preprocessing configurations and maps a configuration's
 * specific preprocess type onto its broader preprocess type. Subclasses supply Clone and may
 * override SpecificPreprocessType. NoConfiguration is the variant whose type stays None.
 */
using cytaRio.Interfaces;
using cytaRio.Shared.Properties;
using qualeliaUtil;
using qualelia.Utility;
using System;

namespace cytaRio.Shared.Preprocessing
{
    [Serializable]
    public abstract class PreprocessConfiguration
    {
        protected string name;
        protected string comment;

        public abstract PreprocessConfiguration Clone();

        protected PreprocessConfiguration()
        {
            // SpecificPreprocessType is virtual, so a subclass override runs here before the
            // subclass constructor body, and the default name is that override's enum text.
            name = EnumUtilityShared.GetStringByEnum(this.SpecificPreprocessType);
            comment = string.Empty;
        }

        protected PreprocessConfiguration(string name, string comment)
        {
            this.name = name;
            this.comment = comment;
        }

        public virtual SpecificPreprocessType SpecificPreprocessType { get { return SpecificPreprocessType.None; } }

        public PreprocessType PreprocessType { get { return GetPreprocessType(this.SpecificPreprocessType); } }

        public static PreprocessType GetPreprocessType(SpecificPreprocessType specificPreprocessing)
        {
            switch (specificPreprocessing)
            {
                case SpecificPreprocessType.None:
                    return PreprocessType.None;
                case SpecificPreprocessType.Envelope:
                    return PreprocessType.Envelope;
                case SpecificPreprocessType.DownSample:
                    return PreprocessType.DownSample;
                // Every specific type other than None, Envelope and DownSample counts as a general
                // filter.
                default:
                    return PreprocessType.Filter;
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }

    public class NoConfiguration : PreprocessConfiguration
    {
        public override PreprocessConfiguration Clone()
        {
            // The parameterless constructor first sets a name from None; the initializer then
            // replaces it with this instance's name and comment.
            return new NoConfiguration() { Name = name, Comment = comment };
        }
    }
}
