/*
 * The main window, opened after a successful sign-in. It has the sign-in window's borderless look,
 * shows who is signed in, and keeps the licence manager it is handed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DorsaZa
{
    public class ValroTroMainForm : Form
    {
        private readonly ValroTroLicenseManager licenseManager;

        public ValroTroMainForm(string userId, string customerName, ValroTroLicenseManager licenseManager)
        {
            this.licenseManager = licenseManager;

            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = ModernUi.Bg;
            ClientSize = new Size(420, 250);
            Font = new Font("맑은 고딕", 9f);
            Region = ModernUi.RoundRegion(new Rectangle(0, 0, 420, 250), 14);

            Panel title = new Panel { Location = new Point(0, 0), Size = new Size(420, 44), BackColor = ModernUi.Bg };
            ModernUi.EnableDrag(this, title);
            Controls.Add(title);

            Button btnClose = new Button { Text = "✕", Size = new Size(36, 28), Location = new Point(374, 9) };
            ModernUi.StyleTitleButton(btnClose);
            btnClose.Click += (s, e) => Close();
            title.Controls.Add(btnClose);

            Controls.Add(new Label
            {
                Text = "PE USB Creator",
                Font = new Font("맑은 고딕", 18f, FontStyle.Bold),
                ForeColor = ModernUi.Text,
                BackColor = ModernUi.Bg,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(40, 50),
                Size = new Size(340, 36)
            });

            CardPanel card = new CardPanel { Title = "로그인 사용자", Location = new Point(40, 104), Size = new Size(340, 116) };
            Controls.Add(card);

            card.Controls.Add(new Label
            {
                Text = customerName + " 님",
                Font = new Font("맑은 고딕", 12f, FontStyle.Bold),
                ForeColor = ModernUi.Text,
                BackColor = ModernUi.Card,
                Location = new Point(20, 44),
                Size = new Size(300, 26)
            });
            card.Controls.Add(new Label
            {
                Text = "아이디: " + userId,
                ForeColor = ModernUi.Sub,
                BackColor = ModernUi.Card,
                Location = new Point(20, 76),
                Size = new Size(300, 20)
            });

            ResumeLayout(false);
        }
    }
}
