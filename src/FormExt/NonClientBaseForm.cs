using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelteTra.Components.FormExt
{
    /// <summary>
    /// Form that can paint its own non-client area, the window's rectangle outside the client
    /// rectangle, in its BackColor in place of the system frame.
    /// </summary>
    public class NonClientBaseForm : Form
    {
        public const int WM_NCPAINT = 0x0085;
        public const int WM_NCACTIVATE = 0x0086;

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern int ExcludeClipRect(IntPtr hdc, int left, int top, int right, int bottom);

        /// <summary>
        /// While true, WM_NCPAINT and WM_NCACTIVATE paint the non-client area in BackColor.
        /// </summary>
        public bool EnableNonClientAreaPaint { get; set; }

        /// <summary>
        /// While true, the non-client area is drawn off screen first and copied in one step.
        /// </summary>
        public bool NonClientAreaDoubleBuffering { get; set; }

        protected override void WndProc(ref Message m)
        {
            if (this.EnableNonClientAreaPaint && (m.Msg == WM_NCPAINT || m.Msg == WM_NCACTIVATE))
            {
                this.PaintNonClientArea();
                // TRUE lets WM_NCACTIVATE change the activation; WM_NCPAINT is answered with 0.
                m.Result = m.Msg == WM_NCACTIVATE ? (IntPtr)1 : IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);
        }

        private void PaintNonClientArea()
        {
            IntPtr hdc = GetWindowDC(this.Handle);
            if (hdc == IntPtr.Zero)
            {
                return;
            }
            try
            {
                // Window DC coordinates start at the window's top-left corner.
                Rectangle bounds = new Rectangle(0, 0, this.Width, this.Height);
                Rectangle client = this.RectangleToScreen(this.ClientRectangle);
                client.Offset(-this.Left, -this.Top);
                ExcludeClipRect(hdc, client.Left, client.Top, client.Right, client.Bottom);
                if (this.NonClientAreaDoubleBuffering)
                {
                    using (BufferedGraphics buffer = BufferedGraphicsManager.Current.Allocate(hdc, bounds))
                    {
                        buffer.Graphics.Clear(this.BackColor);
                        buffer.Render();
                    }
                }
                else
                {
                    using (Graphics g = Graphics.FromHdc(hdc))
                    {
                        g.Clear(this.BackColor);
                    }
                }
            }
            finally
            {
                ReleaseDC(this.Handle, hdc);
            }
        }
    }
}
