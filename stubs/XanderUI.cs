// Stand-in for XanderUI (a free WinForms control set served by no registry): XUIButton, a clickable button
// with the members Caffe_Kasa's designer code sets. It paints its image at the left and ButtonText centred,
// on one line, whatever its height (Mono's Button hides text that does not fit its padding).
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
        public Color ClickBackColor { get; set; }
        public Color ClickTextColor { get; set; }
        public int CornerRadius { get; set; }
        public StringAlignment Horizontal_Alignment { get; set; }
        public Color HoverBackgroundColor { get; set; }
        public Color HoverTextColor { get; set; }
        public imgPosition ImagePosition { get; set; }
        public Color TextColor { get => ForeColor; set => ForeColor = value; }
        public StringAlignment Vertical_Alignment { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (Image != null) e.Graphics.DrawImage(Image, 4, (Height - Image.Height) / 2);
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = Horizontal_Alignment, LineAlignment = Vertical_Alignment };
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
        }
    }
}
