/*
 * Holds a quoted text literal from an expression. The text is kept as written, while the data
 * buffer receives the decrypted form when the text carries the marker prefix, so diagnosis shows
 * the stored text and evaluation uses the plain one. EncryptText and DecryptText form the matching
 * pair for writing and reading such literals.
 */
using qualelia.Expressions.Data;
using qualelia.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	public class ExpressionTextConstant : ExpressionItem
    {
        public string text;
        private const string EncryptionMarker = "encrypted_";

        public ExpressionTextConstant(string text, ExpressionManager manager)
            : base(manager)
        {
            this.text = text;
            this.channelData = new ConstantTextDataBuffer(DecryptText(text));
        }

        public override bool Constant => true;

        public override bool IsText => true;

        public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
        {
            if (Nodes != null)
                Nodes.Add(new TreeNode("\"" + this.text + "\"", DiagnoseTreeImageList.Const, DiagnoseTreeImageList.Const));
            return true;
        }

        public static string EncryptText(string text)
        {
            // Null or empty input is returned as is, with no marker added.
            if (String.IsNullOrEmpty(text))
                return text;
            return EncryptionMarker + StaticCrypt.Instance().Encrypt(text, false);
        }

        public static string DecryptText(string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // The marker check ignores case; text without the marker is returned unchanged, so
            // plain literals pass through.
            if (!text.StartsWith(EncryptionMarker, StringComparison.OrdinalIgnoreCase))
                return text;

            var encryptedString = text.Substring(EncryptionMarker.Length);

            return StaticCrypt.Instance().Decrypt(encryptedString);
        }
	}
}
