using System.Text;

namespace qualelia.Utilities
{
    public static class TextWrapper
    {
        /// <summary>Breaks text into lines of at most maxLineWidth characters at spaces (longer words are cut); existing line breaks stay.</summary>
        public static string WrapText(string text, int maxLineWidth)
        {
            if (string.IsNullOrEmpty(text) || maxLineWidth < 1)
                return text;
            var sb = new StringBuilder();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                    sb.AppendLine();
                int lineLength = 0;
                foreach (string w in lines[l].Split(' '))
                {
                    string word = w;
                    if (lineLength > 0 && lineLength + 1 + word.Length > maxLineWidth)
                    {
                        sb.AppendLine();
                        lineLength = 0;
                    }
                    else if (lineLength > 0)
                    {
                        sb.Append(' ');
                        lineLength++;
                    }
                    while (word.Length > maxLineWidth)
                    {
                        sb.AppendLine(word.Substring(0, maxLineWidth));
                        word = word.Substring(maxLineWidth);
                    }
                    sb.Append(word);
                    lineLength += word.Length;
                }
            }
            return sb.ToString();
        }
    }
}
