// Stand-in for XanderUI (a free WinForms control set served by no registry): XUIButton, a clickable button
// with the members Caffe_Kasa's designer code sets. ButtonText is its shown text, ButtonImage its image.
using System.Drawing;
using System.Windows.Forms;

namespace XanderUI
{
    public class XUIButton : Button
    {
        public enum Style { Stil_1, Stil_3 }
        public enum imgPosition { Levo }

        public Color BackgroundColor { get => BackColor; set => BackColor = value; }
        public Image ButtonImage { get => Image; set => Image = value; }
        public Style ButtonStyle { get; set; }
        public string ButtonText { get => Text; set => Text = value; }
        public Color ClickBackColor { get => FlatAppearance.MouseDownBackColor; set => FlatAppearance.MouseDownBackColor = value; }
        public Color ClickTextColor { get; set; }
        public int CornerRadius { get; set; }
        public StringAlignment Horizontal_Alignment { get; set; }
        public Color HoverBackgroundColor { get => FlatAppearance.MouseOverBackColor; set => FlatAppearance.MouseOverBackColor = value; }
        public Color HoverTextColor { get; set; }
        public imgPosition ImagePosition { get => imgPosition.Levo; set => ImageAlign = ContentAlignment.MiddleLeft; }
        public Color TextColor { get => ForeColor; set => ForeColor = value; }
        public StringAlignment Vertical_Alignment { get; set; }
    }
}
