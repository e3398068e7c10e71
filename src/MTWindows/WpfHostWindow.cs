/*
 * Hosts a WPF user control inside a Windows Forms window through a docked ElementHost, and lets
 * the hosted control drag the window. SetWpfControl places the control and copies its background
 * colour to the form, so the one-pixel padding around the host shows in that colour as a border.
 * DragMove, wired to a WPF mouse event, hands a left-button press to Windows as a title-bar drag.
 */
using WelteTra.Components.FormExt;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;

namespace WelteTra.Components.MTWindows
{
    public class WpfHostWindow : NonClientBaseForm
    {
        #region 运行时处理
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg,
            int wParam, int lParam);


        /// <summary>
        /// +拖动窗体移动到鼠标坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleMouseDown(object sender, MouseEventArgs e)
        {
            ReleaseCapture();
            // Releasing mouse capture and then sending SC_MOVE plus HTCAPTION as a system command
            // makes Windows run its own move loop, as if the caption had been pressed.
            SendMessage(Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }



      

        #endregion

        /// <summary>
        /// Copied into Padding in the constructor; changing the field afterwards does not change
        /// the form.
        /// </summary>
        public System.Windows.Forms.Padding BorderSize = new System.Windows.Forms.Padding(1);

        ElementHost m_host = new ElementHost();
        public WpfHostWindow()
        {

            //避免打开窗口闪烁
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.NonClientAreaDoubleBuffering = true;
            this.EnableNonClientAreaPaint = true;

            m_host.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Padding = BorderSize;
            this.Controls.Add(m_host);
        }
        public void SetWpfControl(UserControl control)
        {
            m_host.Child = control;
            // Requires a non-null Background whose string form FromHtml can parse as a colour.
            this.BackColor = System.Drawing.ColorTranslator.FromHtml(control.Background.ToString());
        }

        /// <summary>
        /// 拖动移动指定窗体移动到鼠标坐标。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DragMove(object sender, MouseEventArgs e)
        {
            // Other buttons are ignored, so only a left press starts the move.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                TitleMouseDown(sender, e);
            }
        }
    }
}
