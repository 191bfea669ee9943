using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaptureScreen
{
    /// <summary>
    /// Borderless window laid over the place the background bitmap was taken from. The user
    /// drags a rectangle with the left mouse button, and m_bmpRectangle takes that part of the
    /// background when the dialog closes.
    /// </summary>
    public class DeskTop : System.Windows.Forms.Form
    {
        public Bitmap m_BackGround;
        public Bitmap m_bmpRectangle;
        /// <summary>
        /// Screen position of the background's top left corner.
        /// </summary>
        public int ImageTop;
        public int ImageLeft;
        public Form MainView;
        public bool bReturnImage;
        private bool m_bDragging;
        private Point m_ptStart;
        private Rectangle m_rcSelect;

        public DeskTop()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent() {
	this.SuspendLayout();
	// 
	// DeskTop
	// 
	this.ClientSize = new System.Drawing.Size(100, 100);
	this.Cursor = System.Windows.Forms.Cursors.Cross;
	this.DoubleBuffered = true;
	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
	this.Name = "DeskTop";
	this.ShowInTaskbar = false;
	this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
	this.Text = "DeskTop";
	this.Load += new System.EventHandler(this.DeskTop_Load);
	this.Paint += new System.Windows.Forms.PaintEventHandler(this.DeskTop_Paint);
	this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DeskTop_MouseDown);
	this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DeskTop_MouseMove);
	this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DeskTop_MouseUp);
	this.ResumeLayout(false);

}

        private void DeskTop_Load(object sender, System.EventArgs e)
        {
            this.Location = new Point(ImageLeft, ImageTop);
            this.ClientSize = m_BackGround.Size;
        }

        private void DeskTop_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.DrawImage(m_BackGround, 0, 0, m_BackGround.Width, m_BackGround.Height);
            if (m_bDragging)
                e.Graphics.DrawRectangle(Pens.Red, m_rcSelect);
        }

        private void DeskTop_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            m_bDragging = true;
            m_ptStart = new Point(e.X, e.Y);
            m_rcSelect = new Rectangle(m_ptStart, Size.Empty);
        }

        private void DeskTop_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!m_bDragging) return;
            m_rcSelect = GetSelection(e.X, e.Y);
            Invalidate();
        }

        /// <summary>
        /// A release on the press point picks nothing, and the dialog waits for another drag.
        /// </summary>
        private void DeskTop_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!m_bDragging) return;
            m_bDragging = false;
            m_rcSelect = GetSelection(e.X, e.Y);
            Invalidate();
            if ((m_rcSelect.Width < 1) || (m_rcSelect.Height < 1)) return;
            m_bmpRectangle = m_BackGround.Clone(m_rcSelect, m_BackGround.PixelFormat);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The rectangle between the press point and this one, whichever way the drag went, cut
        /// to the background.
        /// </summary>
        private Rectangle GetSelection(int nX, int nY)
        {
            Rectangle rc = new Rectangle(Math.Min(m_ptStart.X, nX), Math.Min(m_ptStart.Y, nY),
                                         Math.Abs(nX - m_ptStart.X), Math.Abs(nY - m_ptStart.Y));
            return Rectangle.Intersect(rc, new Rectangle(Point.Empty, m_BackGround.Size));
        }
    }
}
