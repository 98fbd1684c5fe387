// Stand-in for Syncfusion Essential Studio for Windows Forms (commercial, served by no registry):
// MetroForm, MessageBoxAdv, LocalizationProvider and ILocalizationProvider, only the members Caffe_Kasa calls.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public interface ILocalizationProvider
    {
        string GetLocalizedString(CultureInfo culture, string name, object ctrl);
    }

    public static class LocalizationProvider
    {
        public static ILocalizationProvider Provider { get; set; }
    }

    // A plain form that keeps the caption settings the designer code sets.
    public class MetroForm : Form
    {
        /// <summary>
        /// These caption settings are only stored and nothing reads them, so the form keeps the
        /// standard Windows title bar, whereas Syncfusion's MetroForm draws its own caption bar
        /// from them.
        /// </summary>
        public int CaptionBarHeight { get; set; }
        public Color CaptionButtonColor { get; set; }
        public Color CaptionButtonHoverColor { get; set; }
        public Font CaptionFont { get; set; }
        public Color CaptionForeColor { get; set; }
        public bool DropShadow { get; set; }
        public Color MetroColor { get; set; }
        public bool ShowMaximizeBox { get; set; }
        public bool ShowMinimizeBox { get; set; }
    }

    // A modal dialog: the text and one button per answer; returns the pressed button's DialogResult.
    public static class MessageBoxAdv
    {
        /// <summary>
        /// The icon argument is ignored and no icon is drawn, unlike Syncfusion's MessageBoxAdv,
        /// which shows the chosen icon beside the text.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult[] answers;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: answers = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: answers = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.YesNoCancel: answers = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                default: answers = new[] { DialogResult.OK }; break;
            }

            using (Form dialog = new Form())
            {
                dialog.Text = caption;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ClientSize = new Size(Math.Max(300, answers.Length * 90 + 20), 110);

                Label label = new Label { Text = text, Name = "text", Location = new Point(10, 10), Size = new Size(dialog.ClientSize.Width - 20, 55) };
                dialog.Controls.Add(label);

                for (int i = 0; i < answers.Length; i++)
                {
                    string name = answers[i].ToString();
                    string shown = LocalizationProvider.Provider?.GetLocalizedString(CultureInfo.CurrentUICulture, name, dialog);
                    Button button = new Button
                    {
                        Name = name,
                        Text = string.IsNullOrEmpty(shown) ? name : shown,
                        DialogResult = answers[i],
                        Location = new Point(10 + i * 90, 72),
                        Size = new Size(80, 28)
                    };
                    dialog.Controls.Add(button);
                    if (i == 0) dialog.AcceptButton = button;
                }
                return dialog.ShowDialog();
            }
        }
    }
}
