using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client.View;

namespace qualelia.View.Utility.UserStrings.UI
{
    /// <summary>
    /// A text of the user: either shown as typed, or (UseDictionary) a key into the host's user
    /// string dictionary, which gives the text in the current language.
    /// </summary>
    public class UserString
    {
        public UserString(string content)
            : this(content, false)
        {
        }

        public UserString(string content, bool useDictionary)
        {
            Content = content ?? "";
            UseDictionary = useDictionary;
        }

        public UserString(UserString other)
            : this(other?.Content, other != null && other.UseDictionary)
        {
        }

        public string Content { get; set; }

        public bool UseDictionary { get; set; }

        public static UserString FromString(string text)
        {
            return new UserString(text, false);
        }

        public UserString Clone()
        {
            return new UserString(Content, UseDictionary);
        }

        /// <summary>
        /// The text to show: the content, or its dictionary entry (the key when there is none).
        /// </summary>
        public string Resolve(IViewHost host)
        {
            if (!UseDictionary)
                return Content;
            var dictionary = (host as IViewHost3)?.GetService(typeof(IUserStringDictionary)) as IUserStringDictionary;
            string text = dictionary?.GetString(Content);
            return string.IsNullOrEmpty(text) ? Content : text;
        }

        /// <summary>Text for editors: dictionary keys are shown in braces.</summary>
        public string GetDisplayString()
        {
            return UseDictionary ? "{" + Content + "}" : Content;
        }

        /// <summary>The text to show in the view (see Resolve).</summary>
        public string GetDisplayString(IViewHost host)
        {
            return Resolve(host);
        }

        public static UserString FromDisplayString(string text)
        {
            text = text ?? "";
            if (text.Length >= 2 && text[0] == '{' && text[text.Length - 1] == '}')
                return new UserString(text.Substring(1, text.Length - 2), true);
            return new UserString(text, false);
        }

        public override string ToString()
        {
            return GetDisplayString();
        }

        public void SaveToXml(XmlWriter xmlOut, string name)
        {
            xmlOut.WriteStartElement(name);
            XmlHelper.AddElement(xmlOut, "Content", Content);
            XmlHelper.AddElement(xmlOut, "UseDictionary", UseDictionary);
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode node)
        {
            if (node == null)
                return;
            Content = XmlHelper.LoadElementString(node, "Content", Content);
            UseDictionary = XmlHelper.LoadElementBool(node, "UseDictionary", UseDictionary);
        }
    }
}

namespace qualelia.View.Utility
{
    using qualelia.View.Utility.UserStrings.UI;

    public interface IUserStringControl
    {
        UserString UserString { get; set; }
    }

    /// <summary>
    /// Edits a user string: type a text, or pick a key of the host's user string dictionary
    /// (shown in braces).
    /// </summary>
    public class UserStringCombobox : ComboBox, IUserStringControl
    {
        public UserStringCombobox(IViewHost3 host)
        {
            DropDownStyle = ComboBoxStyle.DropDown;
            var dictionary = host?.GetService(typeof(IUserStringDictionary)) as IUserStringDictionary;
            if (dictionary != null)
                foreach (var key in dictionary.GetKeys())
                    Items.Add("{" + key + "}");
        }

        public UserString UserString
        {
            get => UserString.FromDisplayString(Text);
            set => Text = value?.GetDisplayString() ?? "";
        }
    }
}
