/*
 * Dialog that takes plain text and returns it encrypted through ExpressionTextConstant. SetText
 * prefills only text that decryption leaves unchanged, and any other input clears the box.
 * EncryptedText encrypts the box content again on each read.
 */
using System.Windows.Forms;
using qualelia.Expressions;
using qualelia.Icons.SystemTray;

namespace cytaRio.QuadaRo.Common.Controls.Grid
{
    public partial class CreateEncryptedStringForm : Form
    {
        public CreateEncryptedStringForm()
        {
            InitializeComponent();
            this.Icon = Ico.CytaRio();
        }

        public void SetText(string text)
        {
            if (ExpressionTextConstant.DecryptText(text) == text)
            {
                this.tbText.Text = text;
            }
            else
            {
                tbText.Text = "";
            }
        }

        public string EncryptedText
        {
            get
            {
                return ExpressionTextConstant.EncryptText(tbText.Text);
            }
        }
    }
}
