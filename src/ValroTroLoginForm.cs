/*
 * Builds a borderless sign-in window and runs the sign-in attempt. The constructor lays out every
 * control once through InitializeLoginForm. Both the login button and the Enter key in the
 * password box lead into BtnLogin_Click. That handler checks the input, awaits
 * AppConfig.LoginAsync, and then either shows a translated error or opens the main window and
 * hides this one. TranslateError turns server error codes into messages, and OpenUrl opens the
 * purchase page or falls back to the clipboard.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorsaZa
{
    public class ValroTroLoginForm : Form
    {
        /// <summary>
        /// These four are fields because BtnLogin_Click reads the two text boxes and updates the
        /// button and status label after layout is done; every other control stays a local
        /// variable.
        /// </summary>
        private TextBox txtUsername;
        private TextBox txtPassword;
        private Button btnLogin;
        private Label lblStatus;

        public ValroTroLoginForm()
        {
            InitializeLoginForm();
        }

        private void InitializeLoginForm()
        {
            // SuspendLayout pairs with ResumeLayout(false) at the end, so adding many controls
            // does not trigger a layout pass per Add.
            SuspendLayout();
            // With no border the window has no system caption bar, so the title panel and close
            // button below supply dragging and closing.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = ModernUi.Bg;
            ClientSize = new Size(420, 460);
            Font = new Font("맑은 고딕", 9f);
            DoubleBuffered = true;
            // Clips the 420x460 client area to a rounded shape, passing a corner radius of 14 to
            // ModernUi.RoundRegion.
            Region = ModernUi.RoundRegion(new Rectangle(0, 0, 420, 460), 14);
            // Draws a 3-pixel gradient strip along the top edge, inset 20 pixels on each side (x
            // 20 to 400), blending horizontally (angle 0) from Blue to Indigo.
            Paint += (s, e) =>
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle gr = new Rectangle(20, 0, 380, 3);
                using (LinearGradientBrush b = new LinearGradientBrush(gr, ModernUi.Blue, ModernUi.Indigo, 0f))
                    g.FillRectangle(b, gr);
            };

            Panel title = new Panel { Location = new Point(0, 3), Size = new Size(420, 44), BackColor = ModernUi.Bg };
            // Hands the form and the title panel to ModernUi.EnableDrag, since a borderless form
            // has no caption to move it by.
            ModernUi.EnableDrag(this, title);
            Controls.Add(title);

            Button btnClose = new Button { Text = "✕", Size = new Size(36, 28), Location = new Point(374, 9) };
            ModernUi.StyleTitleButton(btnClose);
            // Closing here, before sign-in, only closes this window; the sign-out-and-exit handler
            // is attached only after a successful login.
            btnClose.Click += (s, e) => Close();
            title.Controls.Add(btnClose);

            Label lblTitle = new Label
            {
                Text = "PE USB Creator",
                Font = new Font("맑은 고딕", 18f, FontStyle.Bold),
                ForeColor = ModernUi.Text,
                BackColor = ModernUi.Bg,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(40, 58),
                Size = new Size(340, 36)
            };
            Controls.Add(lblTitle);

            Label lblSub = new Label
            {
                Text = "모두의 수리 · 부팅 USB 제작",
                Font = new Font("맑은 고딕", 9f),
                ForeColor = ModernUi.Sub,
                BackColor = ModernUi.Bg,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(40, 96),
                Size = new Size(340, 20)
            };
            Controls.Add(lblSub);

            // Controls added to the card use coordinates relative to it, so the label at (20,16)
            // sits at (60,148) on the form.
            CardPanel card = new CardPanel { Title = "", Location = new Point(40, 132), Size = new Size(340, 196) };
            Controls.Add(card);

            Label lblUser = new Label
            {
                Text = "전화번호",
                Font = new Font("맑은 고딕", 9f, FontStyle.Bold),
                ForeColor = ModernUi.Sub,
                BackColor = ModernUi.Card,
                Location = new Point(20, 16),
                Size = new Size(300, 18)
            };
            card.Controls.Add(lblUser);

            txtUsername = new TextBox
            {
                Location = new Point(20, 36),
                Size = new Size(300, 26),
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = ModernUi.Field,
                ForeColor = ModernUi.Text,
                Font = new Font("맑은 고딕", 10f)
            };
            card.Controls.Add(txtUsername);

            Label lblPass = new Label
            {
                Text = "비밀번호",
                Font = new Font("맑은 고딕", 9f, FontStyle.Bold),
                ForeColor = ModernUi.Sub,
                BackColor = ModernUi.Card,
                Location = new Point(20, 72),
                Size = new Size(300, 18)
            };
            card.Controls.Add(lblPass);

            txtPassword = new TextBox
            {
                Location = new Point(20, 92),
                Size = new Size(300, 26),
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = ModernUi.Field,
                ForeColor = ModernUi.Text,
                Font = new Font("맑은 고딕", 10f),
                UseSystemPasswordChar = true
            };
            // Enter in the password box calls the same handler as the button, and like the button
            // only while it is enabled; the KeyPressEventArgs passes as EventArgs, which the handler ignores.
            txtPassword.KeyPress += (s, e) => { if (e.KeyChar == (char)Keys.Enter && btnLogin.Enabled) BtnLogin_Click(s, e); };
            card.Controls.Add(txtPassword);

            btnLogin = new Button
            {
                Text = "로그인",
                Location = new Point(20, 130),
                Size = new Size(300, 40),
                Font = new Font("맑은 고딕", 11f, FontStyle.Bold)
            };
            ModernUi.StyleButton(btnLogin, ModernUi.Indigo, Color.White, ModernUi.IndigoHov);
            btnLogin.Click += BtnLogin_Click;
            card.Controls.Add(btnLogin);

            // Placed just below the card (which ends at y 328), this label is the single feedback
            // line: red for errors, blue for progress, green for success.
            lblStatus = new Label
            {
                Text = "",
                Location = new Point(40, 336),
                Size = new Size(340, 38),
                ForeColor = ModernUi.Red,
                BackColor = ModernUi.Bg,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("맑은 고딕", 9f)
            };
            Controls.Add(lblStatus);

            Button btnBuy = new Button
            {
                Text = "이용권 구매",
                Location = new Point(140, 392),
                Size = new Size(140, 32),
                Font = new Font("맑은 고딕", 9f, FontStyle.Bold)
            };
            ModernUi.StyleButton(btnBuy, ModernUi.Card, ModernUi.Amber, ModernUi.CardHover);
            btnBuy.Click += (s, e) => OpenUrl("https://shop.example/");
            Controls.Add(btnBuy);

            ResumeLayout(false);
        }

        /// <summary>
        /// The async void event handler catches every exception itself, so none escapes to the
        /// message loop.
        /// </summary>
        private async void BtnLogin_Click(object sender, EventArgs e)
        {
            // Only the phone number is trimmed; the password is sent exactly as typed, so leading
            // or trailing spaces count.
            string phone = txtUsername.Text.Trim();
            string pw = txtPassword.Text;

            // Stops before any network call; a phone number of only spaces becomes empty after
            // Trim and is rejected here.
            if (string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(pw))
            {
                lblStatus.ForeColor = Color.Red;
                lblStatus.Text = "전화번호와 비밀번호를 입력해주세요.";
                return;
            }

            // Disabling the button blocks repeat clicks during the await; the finally block
            // re-enables it on every path, including success and exceptions.
            btnLogin.Enabled = false;
            lblStatus.ForeColor = Color.RoyalBlue;
            lblStatus.Text = "로그인 중...";

            try
            {
                var result = await AppConfig.LoginAsync(phone, pw);
                if (!result.Ok)
                {
                    lblStatus.ForeColor = Color.Red;
                    lblStatus.Text = TranslateError(result.ErrorCode, result.Message);

                    // 이용권 없음 -> 구매 페이지 유도
                    if (result.ErrorCode == "NO_LICENSE")
                    {
                        if (MessageBox.Show("이용권 구매 페이지로 이동하시겠습니까?", "이용권 필요",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            OpenUrl("https://shop.example/");
                        }
                    }
                    return;
                }

                // 로그인 성공 - 메인으로 전환
                lblStatus.ForeColor = Color.Green;
                // A RemainingCount of 3 shows the count 3 in the success text; 0 or any negative
                // value shows the no-remaining message instead.
                lblStatus.Text = result.RemainingCount > 0
                    ? $"로그인 성공! (남은 횟수: {result.RemainingCount}회)"
                    : "로그인 성공! (남은 횟수가 없습니다)";

                // The 700 ms pause leaves the green success text visible before the window switch.
                await System.Threading.Tasks.Task.Delay(700);

                // The user id and customer name come from AppConfig after the awaited login, not
                // from the typed phone number.
                ValroTroLicenseManager lm = new ValroTroLicenseManager(AppConfig.CurrentUserId);
                ValroTroMainForm mainForm = new ValroTroMainForm(AppConfig.CurrentUserId, AppConfig.CustomerName, lm);
                mainForm.Show();
                // Hide, not Close, keeps this form alive behind the main window; the FormClosed
                // handler below ends the application.
                this.Hide();

                // 메인 닫힐 때 로그아웃
                mainForm.FormClosed += async (s, args) =>
                {
                    // Application.Exit waits for the sign-out request; a failed sign-out is ignored.
                    try { await AppConfig.LogoutAsync(); }
                    catch { }
                    Application.Exit();
                };
            }
            catch (Exception ex)
            {
                // Reached by exceptions from LoginAsync or from creating and showing the main
                // window; the raw exception message is shown after a prefix.
                lblStatus.ForeColor = Color.Red;
                lblStatus.Text = "오류: " + ex.Message;
            }
            finally
            {
                btnLogin.Enabled = true;
            }
        }

        /// <summary>
        /// Known codes map to fixed messages. Any other code, null included, falls to default, so
        /// code "X" with server message "m" gives the failure prefix followed by "m".
        /// </summary>
        private string TranslateError(string code, string serverMsg)
        {
            switch (code)
            {
                case "INVALID_CREDENTIALS": return "아이디 또는 비밀번호가 올바르지 않습니다.";
                case "ACCOUNT_LOCKED": return "계정이 잠겨있습니다. 30분 후 다시 시도하세요.";
                case "MAC_NOT_ALLOWED": return "이 컴퓨터는 등록되어 있지 않습니다. 관리자에게 문의하세요.";
                case "WRONG_ROLE": return "이 계정은 사용 권한이 없습니다.";
                case "NO_LICENSE": return "유효한 이용권이 없습니다.";
                case "IP_BLOCKED": return "이 네트워크에서의 접근이 차단되었습니다.";
                case "NETWORK_ERROR": return "서버에 연결할 수 없습니다. 네트워크를 확인하세요.";
                default: return "로그인 실패: " + serverMsg;
            }
        }

        private void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute must be true so the URL goes to the system's default handler;
                // .NET 8 defaults it to false.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch
            {
                // On any failure to launch, the URL is copied to the clipboard and shown in a
                // message box, so the user can still reach it.
                Clipboard.SetText(url);
                MessageBox.Show("브라우저를 열 수 없습니다. URL이 클립보드에 복사되었습니다:\n" + url);
            }
        }
    }
}
