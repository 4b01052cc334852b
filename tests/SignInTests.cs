/*
 * Runs the sign-in and main windows under Xvfb, and signs in against the stand-in server in
 * stubs/, which .ci/run starts at the address in src/App.config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace DorsaZa.Tests
{
    public class SignInTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // Mono's WinForms sends every await continuation to the thread that used it first, so the
        // windows are all tested on one UI thread, as in the program.
        private static readonly BlockingCollection<Action> uiQueue = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in queue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        private static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                uiQueue.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        [Fact]
        public void LoginWithBlankPhoneAsksForBothBoxes()
        {
            OnUiThread(() =>
            {
                using (ValroTroLoginForm form = new ValroTroLoginForm())
                {
                    form.Show();
                    Field<TextBox>(form, "txtUsername").Text = "   ";
                    Field<TextBox>(form, "txtPassword").Text = "pw";
                    Field<Button>(form, "btnLogin").PerformClick();
                    Assert.Equal("전화번호와 비밀번호를 입력해주세요.", Field<Label>(form, "lblStatus").Text);
                }
            });
        }

        [Fact]
        public async Task StandInServerRefusesTheLicence()
        {
            LoginResult result = await AppConfig.LoginAsync("01012345678", "pw");

            Assert.False(result.Ok);
            Assert.Equal("NO_LICENSE", result.ErrorCode);
            Assert.Contains("01012345678", result.Message);
            Assert.Null(AppConfig.CurrentUserId);
        }

        // Runs the test on a shown sign-in window with both boxes filled, signing in at 127.0.0.1:port.
        private static void OnLoginFormWithServerAt(int port, Action<ValroTroLoginForm> test)
        {
            FieldInfo serverUrl = typeof(AppConfig).GetField("serverUrl", Private);
            object saved = serverUrl.GetValue(null);
            serverUrl.SetValue(null, "http://127.0.0.1:" + port + "/");
            try
            {
                OnUiThread(() =>
                {
                    using (ValroTroLoginForm form = new ValroTroLoginForm())
                    {
                        form.Show();
                        Field<TextBox>(form, "txtUsername").Text = "01012345678";
                        Field<TextBox>(form, "txtPassword").Text = "pw";
                        test(form);
                    }
                });
            }
            finally
            {
                serverUrl.SetValue(null, saved);
            }
        }

        private static void WaitForLoginToEnd(Button btnLogin)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!btnLogin.Enabled && clock.Elapsed < TimeSpan.FromSeconds(20))
                Application.DoEvents();
        }

        [Fact]
        public void LoginWithServerDownShowsNetworkError()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            OnLoginFormWithServerAt(closedPort, form =>
            {
                Button btnLogin = Field<Button>(form, "btnLogin");
                Label lblStatus = Field<Label>(form, "lblStatus");
                btnLogin.PerformClick();
                Assert.Equal("로그인 중...", lblStatus.Text);
                Assert.False(btnLogin.Enabled);

                WaitForLoginToEnd(btnLogin);
                Assert.Equal("서버에 연결할 수 없습니다. 네트워크를 확인하세요.", lblStatus.Text);
                Assert.True(btnLogin.Enabled);
            });
        }

        [Fact]
        public void EnterWhileLoggingInStartsNoSecondLogin()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                OnLoginFormWithServerAt(((IPEndPoint)listener.LocalEndpoint).Port, form =>
                {
                    TextBox txtPassword = Field<TextBox>(form, "txtPassword");
                    MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", Private);
                    keyPress.Invoke(txtPassword, new object[] { new KeyPressEventArgs('\r') });
                    keyPress.Invoke(txtPassword, new object[] { new KeyPressEventArgs('\r') });

                    List<TcpClient> logins = new List<TcpClient>();
                    Stopwatch clock = Stopwatch.StartNew();
                    while (clock.Elapsed < TimeSpan.FromSeconds(2))
                    {
                        Application.DoEvents();
                        if (listener.Pending()) logins.Add(listener.AcceptTcpClient());
                    }
                    logins.ForEach(c => c.Close());
                    WaitForLoginToEnd(Field<Button>(form, "btnLogin"));
                    Assert.Single(logins);
                });
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void MainWindowShowsUserDragsByTitleAndClosesOnX()
        {
            OnUiThread(() =>
            {
                using (ValroTroMainForm form = new ValroTroMainForm("u42", "홍길동", new ValroTroLicenseManager("u42")))
                {
                    bool closed = false;
                    form.FormClosed += (s, e) => closed = true;
                    form.Show();
                    string[] texts = form.Controls.OfType<CardPanel>().Single().Controls.Cast<Control>().Select(c => c.Text).ToArray();
                    Assert.Contains(texts, t => t.Contains("홍길동"));
                    Assert.Contains(texts, t => t.Contains("u42"));

                    Panel title = form.Controls.OfType<Panel>().Single(p => !(p is CardPanel));
                    Point before = form.Location;
                    MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", Private);
                    MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", Private);
                    mouseDown.Invoke(title, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
                    mouseMove.Invoke(title, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0) });
                    Assert.Equal(new Point(before.X + 20, before.Y + 15), form.Location);

                    title.Controls.OfType<Button>().Single().PerformClick();
                    Assert.True(closed);
                }
            });
        }
    }
}
