using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace qualelia.qualeliaFilesLiteDotNet
{
    public partial class ChannelID
    {
        /// <summary>
        /// True for a consistent ID naming an expression (number >= 0) or a channel (module and
        /// number in module >= 0).
        /// </summary>
        public bool Valid
        {
            get { return IsConsistent() && (m_isExpression ? m_expressionNr >= 0 : m_moduleNr >= 0 && m_nrInModule >= 0); }
        }

        /// <summary>
        /// Text form: "[module:number]" for an analogue channel, "[module.number]" for a digital one;
        /// a subchannel adds ":sub" (".sub" when DigitalSort); an expression is "[E:nr]" ("[E.nr]"
        /// digital); a tag follows in braces, "[1:2]{tag}". Parse and TryParse read it back.
        /// </summary>
        public override string ToString()
        {
            char sep = m_digital ? '.' : ':';
            StringBuilder sb = new StringBuilder("[");
            if (m_isExpression)
                sb.Append('E').Append(sep).Append(m_expressionNr);
            else
            {
                sb.Append(m_moduleNr).Append(sep).Append(m_nrInModule);
                if (m_isSubChannel)
                    sb.Append(m_digitalSort ? '.' : ':').Append(m_subChannelNr);
            }
            sb.Append(']');
            if (!m_bSuppresTag && !string.IsNullOrEmpty(m_tag))
                sb.Append('{').Append(m_tag).Append('}');
            return sb.ToString();
        }

        /// <summary>
        /// Parses the text form of ToString; returns false (id unchanged) if s is not one.
        /// </summary>
        public static bool TryParse(string s, ref ChannelID id)
        {
            if (s == null)
                return false;
            s = s.Trim();
            int close = s.IndexOf(']');
            if (!s.StartsWith("[") || close < 0)
                return false;
            string tag = s.Substring(close + 1);
            if (tag.Length > 0)
            {
                if (!tag.StartsWith("{") || !tag.EndsWith("}"))
                    return false;
                tag = tag.Substring(1, tag.Length - 2);
            }
            List<string> parts = new List<string>();
            List<char> seps = new List<char>();
            string body = s.Substring(1, close - 1);
            int start = 0;
            for (int i = 0; i <= body.Length; i++)
            {
                if (i < body.Length && body[i] != ':' && body[i] != '.')
                    continue;
                parts.Add(body.Substring(start, i - start));
                if (i < body.Length)
                    seps.Add(body[i]);
                start = i + 1;
            }
            bool expr = parts[0] == "E";
            if (parts.Count < 2 || parts.Count > (expr ? 2 : 3))
                return false;
            int[] nrs = new int[parts.Count];
            for (int i = expr ? 1 : 0; i < parts.Count; i++)
                if (!int.TryParse(parts[i], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out nrs[i]))
                    return false;
            bool digital = seps[0] == '.';
            if (expr)
            {
                id = new ChannelID(nrs[1]);
                id.m_digital = id.m_digitalSort = digital;
                id.Tag = tag;
            }
            else if (parts.Count == 2)
                id = new ChannelID(nrs[0], nrs[1], digital, tag);
            else
                id = new ChannelID(nrs[0], nrs[1], seps[1] == '.', nrs[2], digital, tag);
            return true;
        }
    }
}
