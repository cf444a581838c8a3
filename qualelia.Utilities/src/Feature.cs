namespace qualelia.Utilities
{
    /// <summary>A capability a program or server can announce: tag, version and display text.</summary>
    public class Feature
    {
        public Feature(string tag, string text)
            : this(tag, 0, text)
        {
        }

        public Feature(string tag, int version, string text)
        {
            Tag = tag;
            Version = version;
            Text = text;
        }

        public string Tag { get; }
        public int Version { get; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
