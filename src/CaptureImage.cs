/*
 * Shows one image at a time in a resizable window: it can capture part of the screen, open a file,
 * take drawn lines or typed text, save and print the result, and run a timed slide show over
 * chosen folders. m_myImage holds the full-size working bitmap, and pctImage shows either it or a
 * scaled copy made by GetThumb, GoPictures or btnFull_Click. While _bInSlideShowMode is set,
 * several buttons take other meanings, so their handlers test that flag first. Code-driven resizes
 * raise _bDontUpdateIdeal so that ImageGrab_Resize does not store them as IdealWidth and
 * IdealHeight, which GoPictures uses as its size cap. aPrevPics records the paths shown, and
 * btnPrev_Click walks back through it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using CaptureScreen;
using System.Resources;


namespace CaptureImage
{
    public class CaptureImage : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set once an image has been loaded or captured; the resize, save, print and mouse
        /// handlers return early while it is false, because m_myImage is still null then.
        /// </summary>
        private bool m_bHaveImage;
        /// <summary>
        /// Added to an image height when the window is sized around it, and subtracted from the
        /// mouse Y when screen points are mapped into image coordinates.
        /// </summary>
        private static int _nHeigthAdj=28; //window title + bottom
        private static int _nWidthAdj  =  8; // borders width
        /// <summary>
        /// Caps the size GoPictures shows an image at. User resizes overwrite these values, and
        /// btnFull_Click raises them to the full-size window, so later pictures may be shown that
        /// large.
        /// </summary>
        private int IdealHeight = 800;
        private int IdealWidth  = 1100;
        private Button btnAcquire;
        /// <summary>
        /// Full-size working bitmap: lines are drawn into it, and printing and the Full button use
        /// it. The picture box may show a smaller copy of it.
        /// </summary>
        private System.Drawing.Bitmap m_myImage;
        /// <summary>
        /// True from a left-button press inside the picture until the button is released; MouseMove
        /// draws only while it is set.
        /// </summary>
        private bool m_bDrawMode;
        /// <summary>
        /// Toggled by F3; when true, MouseMove draws with a wide, semi-transparent pen instead of
        /// the thin solid one.
        /// </summary>
        private bool bWidePen;
        /// <summary>
        /// Toggled by btnAnnotate_Click; while set, clicks and drags move the annotation text box
        /// instead of drawing.
        /// </summary>
        private bool m_bAnnMode;
        /// <summary>
        /// Path of the last file shown. Delete, rename and F11 use it, and GoPictures uses it to
        /// find its place in the folder listing.
        /// </summary>
        private string _sLastPic = "";
        /// <summary>
        /// Paths in the order they were shown. Once the list passes 20 entries, the two oldest are
        /// removed, so it stays at about 20.
        /// </summary>
        private ArrayList aPrevPics = new ArrayList();
        /// <summary>
        /// Folders that GoPictures lists for the next picture: those picked for a slide show, or
        /// the folder of the opened file for Next and Prev.
        /// </summary>
        private ArrayList aSlideShowDirectories = new ArrayList();
        private string _strOpenPicsLocation = ""; // used for opening and next 
        private string _strSavePicsLocation = ""; // used for saving
        /// <summary>
        /// Last mouse point in image coordinates. (0,0) means no previous point, so the first move
        /// after a press only records a start point.
        /// </summary>
        private int m_nOldX = 0;
        private int m_nOldY = 0;
        /// <summary>
        /// One-shot request from btnPrev_Click: GoPictures steps back one file and does not add it
        /// to aPrevPics, then clears the flag.
        /// </summary>
        private bool _bDoPrevious = false;
        /// <summary>
        /// Static because Main sets it before the form exists; CaptureImage_Load reads it.
        /// </summary>
        private static string sOpenImage;
        private bool _bInSlideShowMode;
        /// <summary>
        /// Index into the file list GoPictures builds. Zero makes GoPictures look up _sLastPic's
        /// position again before advancing.
        /// </summary>
        private int _nLastPic = 0;
        /// <summary>
        /// Raised around resizes made by code, so ImageGrab_Resize does not treat them as the
        /// user's chosen size.
        /// </summary>
        private bool _bDontUpdateIdeal = false;
        /// <summary>
        /// Created in CaptureImage_Load and used only for random order in GoPictures.
        /// </summary>
        private Random randomGenerator;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        private PictureBox pctImage;
        private Button btnGetFromDisk;
        private Button btnPrint;
        private PrintPreviewDialog printPreviewDlg;
        private Button btnDelete;
        private Button btnSlideShow;
        private Timer SSTimer;
        private Button btnFull;
        private NumericUpDown upTransparent;
        private Label lblOpac;
        private FolderBrowserDialog folderBrowserDialog;
        private CheckBox cbRandom;
        private Button btnNext;
        private Button btnPrev;
        private Button btnAnnotate;
        private TextBox tbAnnotation;
        private PictureBox pbWhat;
        private Button btnSavePic;

        public CaptureImage()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent() {
    components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(CaptureImage));
	this.btnAcquire = new System.Windows.Forms.Button();
	this.pctImage = new System.Windows.Forms.PictureBox();
	this.btnGetFromDisk = new System.Windows.Forms.Button();
	this.btnSavePic = new System.Windows.Forms.Button();
	this.btnPrint = new System.Windows.Forms.Button();
	this.printPreviewDlg = new System.Windows.Forms.PrintPreviewDialog();
	this.btnDelete = new System.Windows.Forms.Button();
	this.btnSlideShow = new System.Windows.Forms.Button();
	this.SSTimer = new System.Windows.Forms.Timer(this.components);
	this.btnFull = new System.Windows.Forms.Button();
	this.toolTip = new System.Windows.Forms.ToolTip(this.components);
	this.upTransparent = new System.Windows.Forms.NumericUpDown();
	this.lblOpac = new System.Windows.Forms.Label();
	this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
	this.cbRandom = new System.Windows.Forms.CheckBox();
	this.btnNext = new System.Windows.Forms.Button();
	this.btnPrev = new System.Windows.Forms.Button();
	this.btnAnnotate = new System.Windows.Forms.Button();
	this.tbAnnotation = new System.Windows.Forms.TextBox();
	this.pbWhat = new System.Windows.Forms.PictureBox();
	((System.ComponentModel.ISupportInitialize)(this.pctImage)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.upTransparent)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.pbWhat)).BeginInit();
	this.SuspendLayout();
	// 
	// btnAcquire
	// 
	this.btnAcquire.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
	this.btnAcquire.Location = new System.Drawing.Point(0, 0);
	this.btnAcquire.Name = "btnAcquire";
	this.btnAcquire.Size = new System.Drawing.Size(43, 23);
	this.btnAcquire.TabIndex = 7;
	this.btnAcquire.Text = "&Grab";
	this.btnAcquire.UseVisualStyleBackColor = false;
	this.btnAcquire.Click += new System.EventHandler(this.btnAcquire_Click);
	this.btnAcquire.MouseHover += new System.EventHandler(this.btnAcquire_MouseHover);
	// 
	// pctImage
	// 
	this.pctImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.pctImage.BackColor = System.Drawing.Color.Black;
	this.pctImage.Location = new System.Drawing.Point(0, 24);
	this.pctImage.Name = "pctImage";
	this.pctImage.Size = new System.Drawing.Size(126, 30);
	this.pctImage.TabIndex = 13;
	this.pctImage.TabStop = false;
	this.pctImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pctImage_MouseDown);
	this.pctImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pctImage_MouseMove);
	this.pctImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pctImage_MouseUp);
	// 
	// btnGetFromDisk
	// 
	this.btnGetFromDisk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
	this.btnGetFromDisk.Location = new System.Drawing.Point(79, 0);
	this.btnGetFromDisk.Name = "btnGetFromDisk";
	this.btnGetFromDisk.Size = new System.Drawing.Size(48, 23);
	this.btnGetFromDisk.TabIndex = 14;
	this.btnGetFromDisk.Text = "Open";
	this.btnGetFromDisk.UseVisualStyleBackColor = false;
	this.btnGetFromDisk.Click += new System.EventHandler(this.btnGetFromDisk_Click);
	this.btnGetFromDisk.MouseHover += new System.EventHandler(this.btnGetFromDisk_MouseHover);
	// 
	// btnSavePic
	// 
	this.btnSavePic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(210)))), ((int)(((byte)(255)))));
	this.btnSavePic.Location = new System.Drawing.Point(175, 0);
	this.btnSavePic.Name = "btnSavePic";
	this.btnSavePic.Size = new System.Drawing.Size(45, 23);
	this.btnSavePic.TabIndex = 15;
	this.btnSavePic.Text = "&Save ";
	this.btnSavePic.UseVisualStyleBackColor = false;
	this.btnSavePic.Click += new System.EventHandler(this.SavePic_Click);
	this.btnSavePic.MouseHover += new System.EventHandler(this.btnSavePic_MouseHover);
	// 
	// btnPrint
	// 
	this.btnPrint.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(235)))), ((int)(((byte)(255)))));
	this.btnPrint.Location = new System.Drawing.Point(127, 0);
	this.btnPrint.Name = "btnPrint";
	this.btnPrint.Size = new System.Drawing.Size(48, 23);
	this.btnPrint.TabIndex = 17;
	this.btnPrint.Text = "Print";
	this.btnPrint.UseVisualStyleBackColor = false;
	this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
	this.btnPrint.MouseHover += new System.EventHandler(this.btnPrint_MouseHover);
	// 
	// printPreviewDlg
	// 
	this.printPreviewDlg.AutoScrollMargin = new System.Drawing.Size(0, 0);
	this.printPreviewDlg.AutoScrollMinSize = new System.Drawing.Size(0, 0);
	this.printPreviewDlg.ClientSize = new System.Drawing.Size(400, 300);
	this.printPreviewDlg.Enabled = true;
	this.printPreviewDlg.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDlg.Icon")));
	this.printPreviewDlg.Name = "printPreviewDlg";
	this.printPreviewDlg.Visible = false;
	// 
	// btnDelete
	// 
	this.btnDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(162)))), ((int)(((byte)(160)))), ((int)(((byte)(255)))));
	this.btnDelete.Location = new System.Drawing.Point(341, 0);
	this.btnDelete.Name = "btnDelete";
	this.btnDelete.Size = new System.Drawing.Size(24, 23);
	this.btnDelete.TabIndex = 18;
	this.btnDelete.Text = "X";
	this.btnDelete.UseVisualStyleBackColor = false;
	this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
	// 
	// btnSlideShow
	// 
	this.btnSlideShow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(178)))), ((int)(((byte)(185)))), ((int)(((byte)(255)))));
	this.btnSlideShow.Location = new System.Drawing.Point(248, 0);
	this.btnSlideShow.Name = "btnSlideShow";
	this.btnSlideShow.Size = new System.Drawing.Size(36, 23);
	this.btnSlideShow.TabIndex = 19;
	this.btnSlideShow.Text = "SS";
	this.btnSlideShow.UseVisualStyleBackColor = false;
	this.btnSlideShow.Click += new System.EventHandler(this.btnSlideShow_Click);
	this.btnSlideShow.MouseHover += new System.EventHandler(this.btnSlideShow_MouseHover);
	// 
	// SSTimer
	// 
	this.SSTimer.Interval = 15000;
	this.SSTimer.Tick += new System.EventHandler(this.SSTimer_Tick);
	// 
	// btnFull
	// 
	this.btnFull.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(245)))), ((int)(((byte)(255)))));
	this.btnFull.Location = new System.Drawing.Point(43, 0);
	this.btnFull.Name = "btnFull";
	this.btnFull.Size = new System.Drawing.Size(36, 23);
	this.btnFull.TabIndex = 20;
	this.btnFull.Text = "Full";
	this.btnFull.UseVisualStyleBackColor = false;
	this.btnFull.Click += new System.EventHandler(this.btnFull_Click);
	this.btnFull.MouseHover += new System.EventHandler(this.btnFull_MouseHover);
	// 
	// toolTip
	// 
	this.toolTip.ShowAlways = true;
	// 
	// upTransparent
	// 
	this.upTransparent.Increment = new decimal(new int[] {
            4,
            0,
            0,
            0});
	this.upTransparent.Location = new System.Drawing.Point(367, 2);
	this.upTransparent.Name = "upTransparent";
	this.upTransparent.Size = new System.Drawing.Size(16, 20);
	this.upTransparent.TabIndex = 21;
	this.upTransparent.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
	this.upTransparent.ValueChanged += new System.EventHandler(this.upTransparent_ValueChanged);
	// 
	// lblOpac
	// 
	this.lblOpac.AutoSize = true;
	this.lblOpac.Location = new System.Drawing.Point(403, 9);
	this.lblOpac.Name = "lblOpac";
	this.lblOpac.Size = new System.Drawing.Size(0, 13);
	this.lblOpac.TabIndex = 22;
	// 
	// cbRandom
	// 
	this.cbRandom.AutoSize = true;
	this.cbRandom.Location = new System.Drawing.Point(385, 5);
	this.cbRandom.Name = "cbRandom";
	this.cbRandom.Size = new System.Drawing.Size(66, 17);
	this.cbRandom.TabIndex = 24;
	this.cbRandom.Text = "Random";
	this.cbRandom.UseVisualStyleBackColor = true;
	// 
	// btnNext
	// 
	this.btnNext.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(176)))), ((int)(((byte)(172)))), ((int)(((byte)(255)))));
	this.btnNext.Location = new System.Drawing.Point(313, 0);
	this.btnNext.Name = "btnNext";
	this.btnNext.Size = new System.Drawing.Size(29, 23);
	this.btnNext.TabIndex = 25;
	this.btnNext.Text = "&>      &n";
	this.btnNext.UseVisualStyleBackColor = false;
	this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
	// 
	// btnPrev
	// 
	this.btnPrev.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(186)))), ((int)(((byte)(255)))));
	this.btnPrev.Location = new System.Drawing.Point(284, 0);
	this.btnPrev.Name = "btnPrev";
	this.btnPrev.Size = new System.Drawing.Size(29, 23);
	this.btnPrev.TabIndex = 26;
	this.btnPrev.Text = "&<        &p";
	this.btnPrev.UseVisualStyleBackColor = false;
	this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
	// 
	// btnAnnotate
	// 
	this.btnAnnotate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(190)))), ((int)(((byte)(255)))));
	this.btnAnnotate.ForeColor = System.Drawing.Color.Black;
	this.btnAnnotate.Location = new System.Drawing.Point(220, 0);
	this.btnAnnotate.Name = "btnAnnotate";
	this.btnAnnotate.Size = new System.Drawing.Size(27, 23);
	this.btnAnnotate.TabIndex = 27;
	this.btnAnnotate.Text = "D";
	this.btnAnnotate.UseVisualStyleBackColor = false;
	this.btnAnnotate.Click += new System.EventHandler(this.btnAnnotate_Click);
	this.btnAnnotate.MouseHover += new System.EventHandler(this.btnAnnotate_MouseHover);
	// 
	// tbAnnotation
	// 
	this.tbAnnotation.BackColor = System.Drawing.Color.White;
	this.tbAnnotation.BorderStyle = System.Windows.Forms.BorderStyle.None;
	this.tbAnnotation.Font = new System.Drawing.Font("Comic Sans MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	this.tbAnnotation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
	this.tbAnnotation.Location = new System.Drawing.Point(43, 37);
	this.tbAnnotation.MaxLength = 5000;
	this.tbAnnotation.Multiline = true;
	this.tbAnnotation.Name = "tbAnnotation";
	this.tbAnnotation.Size = new System.Drawing.Size(10, 20);
	this.tbAnnotation.TabIndex = 28;
	this.tbAnnotation.Visible = false;
	this.tbAnnotation.TextChanged += new System.EventHandler(this.tbAnnotation_TextChanged);
	// 
	// pbWhat
	// 
	this.pbWhat.Image = ((System.Drawing.Image)(resources.GetObject("pbWhat.Image")));
	this.pbWhat.Location = new System.Drawing.Point(517, -6);
	this.pbWhat.Name = "pbWhat";
	this.pbWhat.Size = new System.Drawing.Size(50, 26);
	this.pbWhat.TabIndex = 29;
	this.pbWhat.TabStop = false;
	this.pbWhat.Click += new System.EventHandler(this.pbWhat_Click);
	// 
	// CaptureImage
	// 
	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
	this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(205)))), ((int)(((byte)(255)))));
	this.ClientSize = new System.Drawing.Size(126, 56);
	this.Controls.Add(this.pbWhat);
	this.Controls.Add(this.tbAnnotation);
	this.Controls.Add(this.btnAnnotate);
	this.Controls.Add(this.btnPrev);
	this.Controls.Add(this.btnNext);
	this.Controls.Add(this.cbRandom);
	this.Controls.Add(this.lblOpac);
	this.Controls.Add(this.upTransparent);
	this.Controls.Add(this.btnFull);
	this.Controls.Add(this.btnSlideShow);
	this.Controls.Add(this.btnDelete);
	this.Controls.Add(this.btnPrint);
	this.Controls.Add(this.btnSavePic);
	this.Controls.Add(this.btnGetFromDisk);
	this.Controls.Add(this.pctImage);
	this.Controls.Add(this.btnAcquire);
	this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	this.KeyPreview = true;
	this.Name = "CaptureImage";
	this.Text = "Image Grab";
	this.Resize += new System.EventHandler(this.ImageGrab_Resize);
	this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Get_KeyDown);
	this.Load += new System.EventHandler(this.CaptureImage_Load);
	((System.ComponentModel.ISupportInitialize)(this.pctImage)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.upTransparent)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.pbWhat)).EndInit();
	this.ResumeLayout(false);
	this.PerformLayout();

}

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) 
        {
            // The first command-line argument, if any, is kept in the static field so
            // CaptureImage_Load can open it once the form exists.
            sOpenImage = "";
            if (0 < args.Length) 
            {
                sOpenImage = args[0];
            }
            Application.Run(new CaptureImage());
        }

        /// <summary>
        /// Outside slide show mode the button grabs a screen rectangle. In slide show mode it
        /// pauses or resumes the timer, choosing by its own caption, which SetSlideShowState and
        /// ReNamePic set.
        /// </summary>
        private void btnAcquire_Click(object sender, System.EventArgs e)
        {
            tbAnnotation.Visible = false;
            tbAnnotation.Text = string.Empty;
            // The caption comparison must match the exact text "Pause" set elsewhere; any other
            // text counts as paused and starts the timer.
            if (_bInSlideShowMode)
            {
                if (btnAcquire.Text == "Pause")
                {
                    SSTimer.Stop();
                    btnAcquire.Text = "Start";
                }
                else
                {
                    SSTimer.Start();
                    btnAcquire.Text = "Pause";
                }
                return;
            }
            // Any earlier annotation text is cleared above, so it does not appear over the new
            // capture.
            CaptureDesktop(true, false);
        }
        /// <summary>
        /// Starts outside slide show mode, with an empty history and a fresh random generator, and
        /// then opens the file named on the command line, if any.
        /// </summary>
        private void CaptureImage_Load(object sender, System.EventArgs e)
        {
            _bInSlideShowMode = false; 
            randomGenerator = new Random();
            aPrevPics.Clear();
            this.Text = "Image Grab   F1 - help";
            // Very short arguments are treated as no file given. A relative path is made full
            // first, because the folder is cut at the last directory separator.
            if (sOpenImage.Length > 2)
            {
                // The steps below match btnGetFromDisk_Click: load, record in history, size the
                // window to the image and remember its folder.
                m_bHaveImage = true;

                sOpenImage = Path.GetFullPath(sOpenImage);
                _sLastPic = sOpenImage;
                _nLastPic = 0;
                // The loaded file is disposed once copied, so it is not kept locked.
                Image imgFile = Image.FromFile(_sLastPic);
                m_myImage = new System.Drawing.Bitmap(imgFile);
                imgFile.Dispose();
                aPrevPics.Add(_sLastPic);
                // When the history passes 20 entries, the two oldest are dropped, e.g. 21 entries
                // become 19.
                if (aPrevPics.Count > 20)
                {
                    aPrevPics.RemoveAt(1);
                    aPrevPics.RemoveAt(0);
                }
                // Sizing the window to the image raises Resize, and the flag keeps that size out
                // of IdealHeight and IdealWidth.
                _bDontUpdateIdeal = true;
                this.Height = m_myImage.Height + pctImage.Top + _nHeigthAdj;
                this.Width = m_myImage.Width + _nWidthAdj;
                this.Text = sOpenImage + " " + m_myImage.Width.ToString() + " x " + m_myImage.Height.ToString();
                // The folder, cut at the last separator, becomes the starting folder for the slide
                // show dialog and for Next and Prev.
                int a = sOpenImage.LastIndexOf(Path.DirectorySeparatorChar);
                _strOpenPicsLocation = sOpenImage.Substring(0,a);
                _bDontUpdateIdeal = false;
           }
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false means scaling is never
        /// cancelled.
        /// </summary>
        private bool ThumbnailCallback() 
        {
            return false;
        }

        /// <summary>
        /// Fits m_myImage into the picture box and keeps the aspect ratio, first by height and then
        /// by width. Example: a 1600x1200 image in a 800x500 box has ratio 1200/500 = 2.4, which
        /// gives 666x500; 666 is within 800, so 666x500 is shown. ImageGrab_Resize calls it after
        /// every accepted resize.
        /// </summary>
        public void GetThumb()
        {
            if (!m_bHaveImage)
                return;
			Image.GetThumbnailImageAbort myCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
            int nHeigth = m_myImage.Height;
            int nWidth = m_myImage.Width;
            decimal nOldSize, nNewSize, numIter;
            // A box less than one pixel high or wide, e.g. while the window is tiny, stops the
            // method before dividing by it.
            if (nHeigth > pctImage.Height) // then make it smaller
            { 
                nOldSize = (decimal) nHeigth;
                nNewSize = (decimal) pctImage.Height;
                if (nNewSize < 1) return;
                numIter = nOldSize / nNewSize; // how many iterations to get where we need
                nHeigth = pctImage.Height;
                nWidth = (int) ((decimal) m_myImage.Width / numIter);
            }
            // The width pass scales the height already reduced by the height pass, so both limits
            // hold together.
            if (nWidth > pctImage.Width) // then make it smaller
            { 
                nOldSize = (decimal) nWidth;
                nNewSize = (decimal) pctImage.Width;
                if (nNewSize < 1) return;
                numIter = nOldSize / nNewSize; // how many iterations to get where we need
                nWidth = pctImage.Width;
                nHeigth = (int)((decimal)nHeigth / numIter);
            }

            // The thumbnail replaces what the box showed, while m_myImage itself stays at full
            // size.
            Image img = m_myImage.GetThumbnailImage( nWidth, nHeigth, myCallBack, System.IntPtr.Zero);
            pctImage.Image = img;
        }

        private void GetRectagleFromCurrentImage()
        {
            CaptureDesktop(false, false);
        }
        /// <summary>
        /// Makes a new m_myImage in one of three ways. With both flags set, it copies the screen
        /// area where the picture lies, including any annotation box over it. With only
        /// bFromDeskTop set, a screenshot is handed to the DeskTop dialog. With neither, the shown
        /// image is handed over. In the dialog cases, the dialog's m_bmpRectangle becomes the new
        /// image once it closes.
        /// </summary>
        private void CaptureDesktop(bool bFromDeskTop, bool bWholeImage)
        {
            _bDontUpdateIdeal = true;
            Bitmap bmpMain;
            // The dialog object is made in every mode, but it is shown only when bWholeImage is
            // false.
            DeskTop td2  = new DeskTop();
            if (bFromDeskTop)
            {
                if (bWholeImage)
                {
                    // The constants offset from the window corner to the picture area.
                    int nLeft = this.Left + 9;
                    int nTop = this.Top + 56;
                    int nWidth = pctImage.Width;
                    int nHeigth = pctImage.Height;
                    bmpMain = GetRetangle.GetDesktopImage(
                                        nLeft,  // start left
                                        nTop,      // start top
                                        nWidth,      // width
                                        nHeigth);     // Heigth
                    m_myImage = bmpMain;
                }
                else
                {
                    // The dialog is told the background starts at the screen's top-left corner.
                    bmpMain = CaptureScreen.GetRetangle.GetDesktopImage(0, 0, 0, 0);
                    td2.ImageTop = 0;
                    td2.ImageLeft = 0;
                }
            }
            else
            {
                // The displayed image may be a scaled thumbnail, so a rectangle picked here is cut
                // from what is shown, not from the full-size m_myImage.
                bmpMain = (Bitmap) pctImage.Image;
                td2.ImageTop = pctImage.Top + this.Top + _nHeigthAdj;
                td2.ImageLeft = pctImage.Left + this.Left + 4;
            }
            // The dialog is modal, so m_myImage is replaced only after the user closes it.
            if (!bWholeImage)
            {
                td2.m_BackGround = bmpMain;
                td2.MainView = this;
                td2.bReturnImage = bWholeImage;
                td2.ShowDialog();
                m_myImage = td2.m_bmpRectangle;
            }
            // The window is sized exactly to the new image. When the size changes, Resize runs
            // GetThumb, which puts the new image into the picture box.
            base.Cursor = Cursors.Default;
            m_bHaveImage = true;
            this.Height = m_myImage.Height + pctImage.Top + _nHeigthAdj;
            this.Width = m_myImage.Width + _nWidthAdj;
            this.Text = m_myImage.Width.ToString() + " x " + m_myImage.Height.ToString();
            _bDontUpdateIdeal = false;
        }
        /// <summary>
        /// In slide show mode this is the Faster button. Each click cuts 1500 ms from the interval,
        /// and it stops once the interval is below 2000, so from the default 15000 the steps go
        /// 13500, 12000, ..., 1500. The title shows whole seconds, e.g. 13500 shows as 13.
        /// </summary>
        private void btnGetFromDisk_Click(object sender, System.EventArgs e)
        {
            if (_bInSlideShowMode)
            {
                if (SSTimer.Interval < 2000)
                    return;
                SSTimer.Interval -= 1500;
                this.Text = (SSTimer.Interval / 1000).ToString();
                return;
            }

            // Files are matched only by the extensions in this filter; the image is decoded only
            // after the dialog closes.
            OpenFileDialog orgDlg = new OpenFileDialog();
			orgDlg.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF;*.bmp;*.jpg;*.gif"; // Make Image Filter
            if (orgDlg.ShowDialog() == DialogResult.OK) 
            {
                m_bHaveImage = true;

                _sLastPic = orgDlg.FileName;
                _nLastPic = 0;
                // The loaded image is copied into a new Bitmap, which becomes the image drawn on
                // and printed; the loaded one is disposed, so the file is not kept locked.
                Image imgFile = Image.FromFile(_sLastPic);
                m_myImage = new System.Drawing.Bitmap(imgFile);
                imgFile.Dispose();
                // The same history trimming as in CaptureImage_Load keeps aPrevPics near 20
                // entries.
                aPrevPics.Add(_sLastPic);
                if (aPrevPics.Count > 20)
                {
                    aPrevPics.RemoveAt(1);
                    aPrevPics.RemoveAt(0);
                }
                _bDontUpdateIdeal = true;
                this.Height = m_myImage.Height + pctImage.Top + _nHeigthAdj;
                this.Width = m_myImage.Width + _nWidthAdj;
                this.Text = orgDlg.FileName + " " + m_myImage.Width.ToString() + " x " + m_myImage.Height.ToString();
                // The folder becomes the base for Next, Prev and the slide show dialog, and the
                // default save location if none was set yet.
                int a = orgDlg.FileName.LastIndexOf(Path.DirectorySeparatorChar);
                _strOpenPicsLocation = orgDlg.FileName.Substring(0,a);
                _bDontUpdateIdeal = false;
           }
        }
        /// <summary>
        /// In slide show mode this is the Slower button: each click adds 1500 ms with no upper
        /// limit. Otherwise it saves the picture as it is displayed, at its current scaled size,
        /// not the full-size m_myImage.
        /// </summary>
        private void SavePic_Click(object sender, System.EventArgs e)
        {
            if (_bInSlideShowMode)
            {
                SSTimer.Interval += 1500;
                this.Text = (SSTimer.Interval / 1000).ToString();
                // A show over folders with no pictures has none to give the size of.
                if (m_bHaveImage)
                    this.Text += " " + m_myImage.Width.ToString() + " x " + m_myImage.Height.ToString();
                return;
            }


            // Nothing is saved before an image exists; the slide show branch above is reached
            // before this test.
            if (!m_bHaveImage) return;

            // pctImage.Image is what gets written, which may be a thumbnail or, after drawing,
            // m_myImage itself.
            Image img = pctImage.Image;
            SaveFileDialog dlg = new SaveFileDialog();
            // The first save starts in the folder of the last opened file; later saves start from
            // the full path saved last.
            if (_strSavePicsLocation.Length == 0)
            {
                _strSavePicsLocation = _strOpenPicsLocation;
            }
            dlg.FileName = _strSavePicsLocation;
            dlg.Filter = "JPeg Image|*.jpg|Bitmap Image|*.bmp|Gif Image|*.gif";
            dlg.Title = "Save this silly image";
            // The format follows the chosen filter entry, whose index starts at 1: 1 JPEG, 2 BMP,
            // 3 GIF, whatever extension is typed.
            if(dlg.ShowDialog() == DialogResult.OK && dlg.FileName != "")
            {
                // The full file name is kept, so the next dialog opens at this file's name and
                // folder.
                _strSavePicsLocation = dlg.FileName; 
    
                // FileStream constructor which takes in filename as string as well as FileMode object.
                FileStream fs = (FileStream)dlg.OpenFile();
                // Saves the Image via a FileStream created by the OpenFile method.
                switch (dlg.FilterIndex)
                {
                    case 1:
                        img.Save(fs, ImageFormat.Jpeg);
                        break;
                    case 2:
                        img.Save(fs, ImageFormat.Bmp);
                        break;
                    case 3:
                        img.Save(fs, ImageFormat.Gif);
                        break;
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Keeps the window at least 101 by 41, stores a user-made size as the ideal one, refits
        /// the thumbnail and updates the Full/Min caption. Setting Height or Width here raises
        /// Resize again, but the second pass finds the minimums met.
        /// </summary>
        private void ImageGrab_Resize(object sender, System.EventArgs e)
        {
            if (!m_bHaveImage) return;
            if (WindowState == FormWindowState.Minimized) return;
            // These minimums apply only once an image exists and the window is not minimized.
            if (this.Height < 100) this.Height = 101;
            if (this.Width  < 40)  this.Width  = 41;
            // Only resizes made by the user reach this, because code-driven ones raise
            // _bDontUpdateIdeal first.
            if (!_bDontUpdateIdeal)
            {
                IdealHeight = this.Height;
                IdealWidth = this.Width;
            }
            // The caption " Min", with its leading space, must match the comparison in
            // btnFull_Click. The height test uses 18 rather than _nHeigthAdj, so a window up to 10
            // pixels shorter than the fitted size still shows " Min".
            GetThumb();
            // now set the button

            if ((this.Width < m_myImage.Width + _nWidthAdj) || 
                (this.Height < m_myImage.Height + pctImage.Top + 18))
            { btnFull.Text = "Full";
            }
            else
            { btnFull.Text = " Min";
            }
        }

        /// <summary>
        /// Ending draw mode on release means the next press starts a new stroke.
        /// </summary>
        private void pctImage_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_bDrawMode = false;
        }

        /// <summary>
        /// A right click passes the shown image to the rectangle dialog. In annotation mode the
        /// click moves the text box. Otherwise drawing starts if the mouse lies inside the
        /// picture's screen bounds.
        /// </summary>
        private void pctImage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!m_bHaveImage) return;
            if (e.Button == MouseButtons.Right) // if right click capture
            {
                GetRectagleFromCurrentImage();
                return;
            }
            if (m_bAnnMode)
            {
                DoAnnotation();
                return;
            }
            // Resetting the previous point to (0,0) keeps a new stroke from joining the last one.
            m_nOldX = 0;
            m_nOldY = 0;
            int nLeft   = pctImage.Left   + this.Left;
            int nRight  = pctImage.Right  + this.Left;
            int nTop    = pctImage.Top    + this.Top;
            int nBottom = pctImage.Bottom + this.Top;
            Point ptm = Control.MousePosition;
            // The bounds add the control's offset to the window's outer position, and the mouse
            // position is in screen coordinates, so both sides use the same origin.
            if ((nLeft < ptm.X) && (nRight > ptm.X) && (nTop < ptm.Y) && (nBottom > ptm.Y))
            {
                m_bDrawMode = true;
            }
        }

        /// <summary>
        /// While the button is held, it draws a line from the previous point to the current one
        /// into m_myImage and shows m_myImage itself. Example: window Left 100, picture Left 0 and
        /// mouse X 250 give image X 250 - (100 + 6) = 144.
        /// </summary>
        private void pctImage_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!m_bDrawMode) return;
            if (m_bAnnMode)
            {
                DoAnnotation();
                return;
            }

            // The bounds are computed again on each move, because the window may have moved since
            // the press.
            int nLeft   = pctImage.Left   + this.Left;
            int nRight  = pctImage.Right  + this.Left;
            int nTop   = this.Top + pctImage.Top ;
            int nBottom = pctImage.Bottom  + nTop;
            Point ptm = Control.MousePosition;
            if ((nLeft < ptm.X) && (nRight > ptm.X) && (nTop < ptm.Y) && (nBottom > ptm.Y))
            {
                Graphics gmm = Graphics.FromImage (m_myImage);
                
                // The thin pen is replaced by a 14 pixel wide pen with alpha 90 when F3 has turned
                // on the wide pen.
                Pen pen = new Pen (Color.DarkViolet, 1);
                if (bWidePen) 
                {
                    pen.Dispose();
                    pen = new Pen(Color.FromArgb (90, 206, 29, 224), 14);
                }
                // A line is drawn only once a previous point exists. The +6 and _nHeigthAdj offsets
                // turn screen coordinates into image coordinates for this window frame.
                if ((0 != m_nOldX) || (0 != m_nOldY))
                {
                    gmm.DrawLine (pen, m_nOldX, m_nOldY, ptm.X - (nLeft + 6), ptm.Y - (nTop + _nHeigthAdj));
                }
                gmm.Dispose();
                pen.Dispose();
                // The box now shows the full-size bitmap rather than a thumbnail, so the strokes
                // show at once.
                pctImage.Image = m_myImage;
                pctImage.Invalidate();
            }
            // The point is updated even when the mouse is outside the picture, so a stroke that
            // comes back in starts from the last point seen.
            m_nOldX = ptm.X - (nLeft + 6);
            m_nOldY = ptm.Y - (nTop + _nHeigthAdj);
            this.Text = pctImage.Image.Width.ToString() + " x " + pctImage.Image.Height.ToString();
        }

        /// <summary>
        /// Moves the annotation box to the mouse, in the form's coordinates, and gives it focus so
        /// typed text goes into it. The horizontal offset of 6 matches the one used for drawing.
        /// </summary>
        private void DoAnnotation()
        {
            Point ptm = Control.MousePosition;
            int nLeft = pctImage.Left + this.Left;
            int nTop = this.Top + pctImage.Top;
            tbAnnotation.Top = ptm.Y - nTop;
            tbAnnotation.Left = ptm.X - (nLeft + 6);
            tbAnnotation.Visible = true;
            tbAnnotation.BringToFront();
            tbAnnotation.Focus();
        }
        /// <summary>
        /// Chooses portrait when the image is taller than wide or under 800 pixels wide, and
        /// landscape otherwise. Example: 1024x768 gives landscape, 700x500 portrait. The page
        /// settings reach the document, and it prints, only when the dialog returns OK.
        /// </summary>
        private void btnPrint_Click(object sender, System.EventArgs e)
        {
            if (!m_bHaveImage) return;
            PrintDocument pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            PageSetupDialog pgs = new PageSetupDialog();
            pgs.AllowMargins = false;
            PageSettings pp = new PageSettings();
            pgs.Document = pd;
            pgs.PageSettings = pp;
            pgs.AllowOrientation = true;
            // Margins are turned off in the dialog, but orientation can still be changed there
            // before printing.
            if ((m_myImage.Height > m_myImage.Width) || (m_myImage.Width < 800))
            {   pp.Landscape = false;
            }
            else
            {   pp.Landscape = true;
            }
            if (pgs.ShowDialog() == DialogResult.OK)
            {
                pd.DefaultPageSettings = pp;
                pd.Print();
            }
        }

        /// <summary>
        /// Draws the full-size m_myImage at the page origin; nothing fits it to the page, and
        /// setting HasMorePages to false ends the job after one page.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            ev.Graphics.DrawImage(m_myImage, 0,0);
            ev.HasMorePages = false;
        }
        /// <summary>
        /// Asks whether to delete the file or move it to a recycle folder, then moves on to the
        /// next picture before touching the file. It works only when _sLastPic names an existing
        /// file.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (File.Exists(_sLastPic))
            {
                DialogResult res = MessageBox.Show("Delete (yes) or recycle bin (no)?", "Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Cancel) return;
                if (res == DialogResult.No)
                { 
                    try
                    {
                        string sFullName = _sLastPic;
                        string sFileName = _sLastPic;
                        // GoPictures changes _sLastPic, so the path is copied into locals first.
                        // Moving on first means the file is no longer the one on show.
                        GoPictures("");
                        int a = sFileName.LastIndexOf(Path.DirectorySeparatorChar);
                        a++;
                        sFileName =  sFileName.Substring(a, sFileName.Length - a);
                        // Copy then delete stands in for a move; a failure in either step, or in
                        // loading the next picture, shows the full exception text.
                        File.Copy(sFullName, "c:\\recycled\\" + sFileName);
                        File.Delete(sFullName);
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                    return;
                }
                if (res == DialogResult.Yes)
                { 
                    try
                    {
                        // The path is kept before GoPictures replaces _sLastPic with the next
                        // picture.
                        string sFileName = _sLastPic;
                        GoPictures("");
                        File.Delete(sFileName);
                    }
                    catch
                    {
                        MessageBox.Show("Unable to delete while you're looking at it");
                    }
                }
            }

        }

        /// <summary>
        /// A second click ends the show. Otherwise the buttons are relabeled, and the folder dialog
        /// opens again after each OK, adding one folder each time, until Cancel. If no folder was
        /// picked, the normal state returns.
        /// </summary>
        private void btnSlideShow_Click(object sender, System.EventArgs e)
        {
            if (_bInSlideShowMode)
            {
                SetNormalState();
                return;
            }
            aSlideShowDirectories.Clear();
            SetSlideShowState();
            bool bFolderSelected = false;
            _nLastPic = 0;
            folderBrowserDialog.SelectedPath = _strOpenPicsLocation;
            // Each dialog starts at the last folder picked, so nearby folders are quick to add.
            while( folderBrowserDialog.ShowDialog() == DialogResult.OK )
            {
                bFolderSelected =true;
                _strOpenPicsLocation = folderBrowserDialog.SelectedPath;
                aSlideShowDirectories.Add(_strOpenPicsLocation);
                this.Text = _strOpenPicsLocation;
            }
            // At least one folder must be picked before the first picture is shown and the timer
            // starts.
            if (!bFolderSelected)
            {
                SetNormalState();
                return;
            }
            if ( aSlideShowDirectories.Count < 1)
            {
                return;
            }
            GoPictures("");
            SSTimer.Enabled = true;
        }

        /// <summary>
        /// An argument shorter than 2 characters means: pick the next, previous or a random file
        /// from aSlideShowDirectories. A longer one loads that path directly. Either way the file
        /// is loaded, recorded in history unless stepping back, scaled to fit the ideal size, and
        /// the window is fitted around it.
        /// </summary>
        private void GoPictures(string sPicName)
        {
            
            // The file list is built fresh on each call, so files added or removed between calls
            // are seen.
            if (sPicName.Length < 2)
            {
                int nWhere = 0;
                int n = 0;
                ArrayList aWorking = new ArrayList();
                for (int a = 0; a < aSlideShowDirectories.Count; a++)
                {
                    string[] strArray = Directory.GetFiles((string)aSlideShowDirectories[a]);
                    foreach (string file in strArray)
                    {
                        // The extension test matches the text anywhere after the first character,
                        // not only at the end of the name, and ignores case.
                        if ((file.ToLower().IndexOf(".jpg") > 0) || (file.ToLower().IndexOf(".bmp") > 0) || (file.ToLower().IndexOf(".jpeg") > 0) || (file.ToLower().IndexOf(".gif") > 0))
                        { 
                            aWorking.Add(file);
                            n++;
                        }
                        // n counts only image files, so n - 1 is the current file's index in
                        // aWorking when it is itself an image.
                        if (file.ToLower() == _sLastPic.ToLower())
                        { 
                            nWhere = n - 1;
                        }
                    }
                }
                if (aWorking.Count == 0)
                {   
                    _bDoPrevious = false;
                    return;
                }
                // Going back wraps from the first file to the last; e.g. at index 0 of 5 files it
                // goes to index 4.
                if (_bDoPrevious && !cbRandom.Checked)
                {
                    if (nWhere < 1)
                    {
                        nWhere = aWorking.Count - 1;
                    }
                    else
                    {
                        nWhere--;
                    }
                    _sLastPic = (string)aWorking[nWhere];
                }
                else
                {
                    if (!cbRandom.Checked)
                    {
                        // Example: files [a, b, c] with b on show and _nLastPic 0 finds index 1
                        // and moves to 2, c. On the next call 3 wraps to 0, a, and because the
                        // index is 0 again the position is looked up once more. A path not in the
                        // list gives -1, which then becomes 0.
                        if (_nLastPic == 0)
                        {
                            _nLastPic = aWorking.LastIndexOf(_sLastPic);
                        }
                        _nLastPic++;
                        if (_nLastPic >= aWorking.Count)
                        {   _nLastPic = 0;
                        }
                    }
                    else
                    {
                        // Next(0, Count) gives 0 to Count-1, so the same file can come up twice in
                        // a row.
                        _nLastPic = randomGenerator.Next(0, aWorking.Count); // get a random 
                    }
                    _sLastPic = (string)aWorking[_nLastPic];
                }
            }
            else
            {   
                _sLastPic = sPicName;
            }

            // img2 is scaled for display, while m_myImage stays full size for drawing, saving and
            // printing. The file is read once and disposed, so it is not kept locked.
            Image imgFile = Image.FromFile(_sLastPic);
            // Two bitmaps are made from the one decoded file: img2 for display and m_myImage at
            // full size for drawing, printing and Full.
            Image img2 = new System.Drawing.Bitmap(imgFile);
            m_myImage  = new System.Drawing.Bitmap(imgFile);
            imgFile.Dispose();
            m_bHaveImage = true;
            // A step back is not added to history, so repeated Prev clicks do not grow the list.
            if (_bDoPrevious)
            {
                _bDoPrevious = false;
            }
            else
            {
                aPrevPics.Add(_sLastPic);
            }
            // The same trimming as elsewhere keeps aPrevPics near 20 entries.
            if (aPrevPics.Count > 20)
            {
                aPrevPics.RemoveAt(1);
                aPrevPics.RemoveAt(0);
            }
            int nHeight, nWidth;
            // Scales to fit the ideal size and keeps the aspect ratio. Example: 2000x1500 with
            // ideal 1100x800: the height gives 2000*800/1500 = 1066 wide and 800 high, and 1066
            // fits 1100, so 1066x800 is shown.
            if ((img2.Height > IdealHeight)|| (img2.Width > IdealWidth))
            {
                nHeight = img2.Height;
                nWidth  = img2.Width;
                if (nHeight > IdealHeight)
                {
                    decimal dec = ((decimal) nWidth * (decimal) IdealHeight) / (decimal) nHeight;
                    nWidth = (int) dec;
                    nHeight = IdealHeight; 
                }
                if (nWidth > IdealWidth)
                {
                    decimal dec = ((decimal) nHeight * (decimal) IdealWidth) / (decimal) nWidth;
                    nHeight =  (int) dec;
                    nWidth = IdealWidth; 
                }
                Image.GetThumbnailImageAbort myCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
	            img2 = img2.GetThumbnailImage(nWidth, nHeight, myCallBack, System.IntPtr.Zero);
            }
            // Sizing the window raises Resize, which runs GetThumb. img2 is assigned afterwards,
            // so it replaces whatever GetThumb set.
            _bDontUpdateIdeal = true;
            this.Height =   img2.Height + pctImage.Top + _nHeigthAdj;
            this.Width = img2.Width + 4;
            pctImage.Image = img2;
            pctImage.Invalidate();
            
            // The slide show title shows the full path, and normal viewing shows only the file
            // name after the last separator.
            int nIndexOfSlash = _sLastPic.LastIndexOf(Path.DirectorySeparatorChar);
            if (_bInSlideShowMode) 
                this.Text = _sLastPic;
            else
                this.Text = _sLastPic.Substring(nIndexOfSlash + 1, _sLastPic.Length - (nIndexOfSlash + 1));
            _bDontUpdateIdeal = false;
        }

        /// <summary>
        /// Each tick shows one more picture, at the interval set by the Faster and Slower buttons.
        /// </summary>
        private void SSTimer_Tick(object sender, System.EventArgs e)
        {
            GoPictures("");
        }

        /// <summary>
        /// The timer stays off here; btnSlideShow_Click turns it on only after at least one folder
        /// is chosen. The captions name the slide show meanings the click handlers give these
        /// buttons.
        /// </summary>
        private void SetSlideShowState()
        {
            _bInSlideShowMode = true;
            SSTimer.Enabled = false;
            btnAcquire.Text        = "Pause";
            btnGetFromDisk.Text    = "Faster";
            btnSavePic.Text        = "Slower";
            btnSlideShow.Text      = "End";
            btnFull.Text           = "ReN.";
        }

        /// <summary>
        /// Restores the normal captions, including the &amp; mnemonics, and stops the timer.
        /// </summary>
        private void SetNormalState()
        {
            _bInSlideShowMode = false;
            SSTimer.Enabled   = false;
            btnAcquire.Text        = "&Grab";
            btnGetFromDisk.Text    = "Open";
            btnSavePic.Text        = "&Save ";
            btnSlideShow.Text      = "SS";
            btnFull.Text           = "Full";
        }

        /// <summary>
        /// In slide show mode it renames the current file. Otherwise, when the caption is " Min",
        /// it shrinks the window to 260x60; if not, it fits the window to the full-size image,
        /// limited by the two system metric values used for width and height.
        /// </summary>
        private void btnFull_Click(object sender, System.EventArgs e)
        {
            if (_bInSlideShowMode)
            {
                ReNamePic();
                return;
            }

            if(!m_bHaveImage) return;
            
            // The caption holds the toggle state, so it must stay in step with ImageGrab_Resize,
            // which also sets it.
            if (btnFull.Text == " Min")
            {
                _bDontUpdateIdeal = true;
                this.Width = 260;
                this.Height = 60;
                btnFull.Text = "Full";
                _bDontUpdateIdeal = false;
                return;
            }
            _bDontUpdateIdeal = true;

            bool bResize = false;
            // Each dimension is limited on its own; bResize records whether either limit applied.
            int nWidth = PlatformInvokeUSER32.GetSystemMetrics(0);
            int nHeigth= PlatformInvokeUSER32.GetSystemMetrics(1);
            if (m_myImage.Width + _nWidthAdj > nWidth)
            { bResize = true;
              this.Width = nWidth;
            }
            else
            { this.Width = m_myImage.Width + _nWidthAdj;
            }
            if (m_myImage.Height + pctImage.Top + _nHeigthAdj > nHeigth)
            { bResize = true;
              this.Height = nHeigth;
            }
            else
            { this.Height = m_myImage.Height + pctImage.Top + _nHeigthAdj;
            }
            // The ideal size only grows here, so GoPictures will show later pictures up to this
            // size.
            if (IdealHeight < this.Height) IdealHeight = this.Height;
            if (IdealWidth  < this.Width)  IdealWidth  = this.Width;
            // When limited, the shown image is scaled to the window less 12 pixels of width and
            // _nHeigthAdj of height; otherwise the Resize pass has already shown a fitting image.
            if (bResize)
            {
                Image.GetThumbnailImageAbort myCallBack = 
                        new Image.GetThumbnailImageAbort(ThumbnailCallback);
                Image img = m_myImage.GetThumbnailImage(this.Width - 12,       // width of thumbnail 
                                                        this.Height - _nHeigthAdj, // height of thumbnail
                                                        myCallBack, System.IntPtr.Zero);
                pctImage.Image = img;
            }
            btnFull.Text = " Min";
            _bDontUpdateIdeal = false;
        }

        /// <summary>
        /// Pauses the show, since the button then reads Start to resume, and renames the current
        /// file with the name given in a dialog while keeping its extension. An empty name, an
        /// existing target or a missing source leaves the file as it was.
        /// </summary>
        private void ReNamePic()
        {
            SSTimer.Stop();
            btnAcquire.Text        = "Start";
            // The path must contain a '.'; the extension runs from the last one, so for
            // cat.old.jpg sExt is .jpg.
            int a = _sLastPic.LastIndexOf(".");
            string sExt = _sLastPic.Substring(a, _sLastPic.Length - a);
            // Until the end _sLastPic holds the path without its extension; then it names the
            // file on show again, under its new name if it was renamed.
            _sLastPic = _sLastPic.Substring(0,a);
            string sNewName = GetNewName(_sLastPic);
            if (sNewName.Length > 0)
            {
                a = _sLastPic.LastIndexOf(Path.DirectorySeparatorChar);
                sNewName =  _sLastPic.Substring(0,a + 1) + sNewName;
                // Renaming onto an existing file is refused; the extension is restored before
                // returning so _sLastPic names a real file again.
                if (File.Exists(sNewName + sExt))
                {
                    MessageBox.Show("Already on file");
                    _sLastPic += sExt;
                    return;
                }
                if (File.Exists(_sLastPic + sExt))
                {
                    File.Move(_sLastPic + sExt, sNewName + sExt);
                    _sLastPic = sNewName;
                }
            }
            _sLastPic += sExt;

        }

        /// <summary>
        /// Shows the old name without extension and returns whatever the new-name box holds when
        /// the dialog closes, however it was closed; an empty result means no rename.
        /// </summary>
        private string GetNewName(string sLastPic)
        {
            int a = sLastPic.LastIndexOf(Path.DirectorySeparatorChar);
            FileNameNS.FileName dlgFileName = new FileNameNS.FileName();
            dlgFileName.lblOldName.Text = _sLastPic.Substring(a + 1, _sLastPic.Length - (a + 1));
            dlgFileName.ShowDialog();
            // The label is filled from the field, which at this point holds the same extensionless
            // path as the parameter.
            return dlgFileName.tbNewName.Text; 
        }

        /// <summary>
        /// Each hover handler sets the tooltip text and timing, with delays in milliseconds;
        /// ShowAlways in the designer lets tips show while the form is inactive.
        /// </summary>
        private void btnAcquire_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnAcquire,"Use this Button to Capture a rectangle from desktop");
            toolTip.AutoPopDelay = 1500;
            toolTip.InitialDelay = 100;
        }

        private void btnAnnotate_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnAnnotate,"D = Draw on image with Mouse\n" +
                                           "A = Type in Text box at Mouse");
            toolTip.AutoPopDelay = 1500;
            toolTip.InitialDelay = 100;
        }

        private void btnFull_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnFull,"Toggle between Original Size and Extra Small");
            toolTip.AutoPopDelay = 1500;
            toolTip.InitialDelay = 100;
        }

        private void btnGetFromDisk_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnGetFromDisk,"Browse for Image on Disk");
            toolTip.AutoPopDelay = 1500;
            toolTip.InitialDelay = 100;
        }

        private void btnPrint_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnPrint,"Um, well... Print");
            toolTip.AutoPopDelay = 1500;
            toolTip.InitialDelay = 100;
        }

        private void btnSlideShow_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnSlideShow,"I wanted a slide show I could control\n" +
                                           "  how large the images get");
            toolTip.AutoPopDelay = 1800;
            toolTip.InitialDelay = 100;
        }
        private void btnSavePic_MouseHover(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(btnSavePic,"This will save it at the size it\nis when the button is pressed");
            toolTip.AutoPopDelay = 3200;
            toolTip.InitialDelay = 100;
        }

        /// <summary>
        /// The control's value is a percentage that becomes window opacity, e.g. 48 gives 0.48. The
        /// division is done in decimal before the cast, so fractions survive.
        /// </summary>
        private void upTransparent_ValueChanged(object sender, System.EventArgs e)
        {
            double dvl = (double)(upTransparent.Value / 100);
            // Values under 6 are raised to 6, so the window never becomes fully invisible. Setting
            // Value raises this handler again with 0.06.
            if (dvl < .06)
            {   dvl = .06;
                upTransparent.Value = 6;
            }
            this.Opacity = dvl;
        }

        /// <summary>
        /// In slide show mode it shows the next picture at once. Otherwise the folder of the last
        /// opened file becomes the only folder to step through, so Next works without starting a
        /// show.
        /// </summary>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            if (_bInSlideShowMode)
            {
                GoPictures("");
                return;
            }
            if (_strOpenPicsLocation == string.Empty)
                return;
            aSlideShowDirectories.Clear();
            aSlideShowDirectories.Add(_strOpenPicsLocation);
            GoPictures("");
        }

        /// <summary>
        /// With fewer than two history entries, it steps backward through the current folder.
        /// Otherwise it drops the current entry and reloads the most recent earlier file that still
        /// exists. Example: history [a, b, c] with c on show removes c, picks b, removes b, and
        /// GoPictures(b) adds it back, giving [a, b].
        /// </summary>
        private void btnPrev_Click(object sender, System.EventArgs e)
        {
            _bDoPrevious = true;
            // The flag is set first so the folder branch steps backward; the history branch clears
            // it again.
            if (aPrevPics.Count < 2)
            {
                if (_strOpenPicsLocation == string.Empty)
                    return;
                aSlideShowDirectories.Clear();
                aSlideShowDirectories.Add(_strOpenPicsLocation);
                GoPictures("");
                return;
            }
            // GoPictures must add this entry to history, so the one-shot flag is cleared before
            // the call.
            _bDoPrevious = false; // did this when they clicked the button

            aPrevPics.RemoveAt(aPrevPics.Count - 1); // take the last one off
            string sLast = (string)aPrevPics[aPrevPics.Count - 1]; // put into string
            while (!File.Exists(sLast))
            {
                aPrevPics.Remove(sLast);
                // With no earlier file left, it steps backward through the folder instead.
                if (aPrevPics.Count == 0)
                {
                    btnPrev_Click(sender, e);
                    return;
                }
                sLast = (string)aPrevPics[aPrevPics.Count - 1];
            }
            // Removed here so GoPictures adding it back does not leave two copies.
            aPrevPics.Remove(sLast);  // gets removed again in GoPictures
            // The folder index moves back too, but never below 0, which makes the next Next call
            // look up its position again.
            _nLastPic--;
            if (_nLastPic < 0) _nLastPic = 0;
            GoPictures(sLast);
        }

        /// <summary>
        /// The form sees these keys before its controls, because KeyPreview is set in the designer.
        /// Function keys call the same handlers as the buttons, so in slide show mode F4 and F5 act
        /// as Faster and Slower.
        /// </summary>
        private void Get_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode ==  Keys.F1)
            {
                pbWhat_Click(null,null);
                return;
            }
            if (e.KeyCode ==  Keys.F3)
            {
                bWidePen = !bWidePen ;
                return;
            }
            if (e.KeyCode ==  Keys.F4)
            {
                btnGetFromDisk_Click(null, null);
                return;
            }
            if (e.KeyCode ==  Keys.F5)
            {
                SavePic_Click(null, null);
                return;
            }
            if (e.KeyCode == Keys.Delete)
            {
                btnDelete_Click(null, null);
                return;
            }
            if ((e.KeyCode == Keys.R)  && e.Control)
            {
                cbRandom.Checked = !cbRandom.Checked;
                return;
            }
            if ((e.KeyCode ==  Keys.F6 )|| (e.KeyCode == Keys.Left))
            {
                btnPrev_Click(null, null);
                return;
            }
            if ((e.KeyCode ==  Keys.F7 )|| (e.KeyCode == Keys.Right))
            {
                btnNext_Click(null, null);
                return;
            }
            // Opacity steps down by 4 while the value is at least 10; from 100 it stops at 8.
            if (e.KeyCode ==  Keys.F8)
            {
                if (upTransparent.Value < 10) return;
                upTransparent.Value -= 4;
                return;
            }
            // Opacity steps up by 4, and any value above 95 goes straight to 100, so it never
            // passes the maximum.
            if (e.KeyCode ==  Keys.F9)
            {
                if (upTransparent.Value > 95)
                    upTransparent.Value = 100;
                else
                    upTransparent.Value += 4;
                return;
            }
            if (e.KeyCode ==  Keys.F10)
            {
                cbRandom.Checked = !cbRandom.Checked;
                return;
            }
            // F11 toggles the timer. On resume it reloads the current file only to show its name
            // and size in the title, and skips that if the file is gone.
            if (e.KeyCode ==  Keys.F11)
            {
                if (SSTimer.Enabled)
                {
                    SSTimer.Enabled = false;
                    this.Text = "  Pause";
                }
                else
                {
                    SSTimer.Enabled = true;
                    // The file, if any, is loaded again only to show its size in the title.
                    if (!File.Exists(_sLastPic)) return;
                    Image img = Image.FromFile(_sLastPic);
                    int a = _sLastPic.LastIndexOf(Path.DirectorySeparatorChar);
                    this.Text = _sLastPic.Substring(a + 1, _sLastPic.Length - (a + 1)) + " " + img.Width.ToString() + " x " + img.Height.ToString();
                    img.Dispose();
                }
                return;
            }
        }

        /// <summary>
        /// Each click flips between drawing (D) and text placement (A), swapping the button colours
        /// to show the mode. Leaving text mode copies the screen area of the picture, with the
        /// visible text box, into a new m_myImage, which fixes the text in place.
        /// </summary>
        private void btnAnnotate_Click(object sender, System.EventArgs e)
        {
            if (m_bAnnMode)
            {
                btnAnnotate.Text = "D";
                btnAnnotate.BackColor = Color.FromArgb(182, 190, 255);
                btnAnnotate.ForeColor = Color.Black;
                // The text box is not hidden here, so it stays over the new image until the Grab
                // button clears it.
                GrabWithTextBox();
            }
            else
            {
                btnAnnotate.Text = "A";
                btnAnnotate.BackColor = Color.Black;
                btnAnnotate.ForeColor = Color.FromArgb(182, 190, 255);
            }
            m_bAnnMode =!m_bAnnMode;
        }

        private void GrabWithTextBox()
        {
            CaptureDesktop(true,true);
        }

        /// <summary>
        /// Resizes the annotation box to fit its text: as wide as the widest line measured in the
        /// box's font, and 20 pixels per line. Example: "hi" and "there" on two lines give a height
        /// of 40.
        /// </summary>
        private void tbAnnotation_TextChanged(object sender, System.EventArgs e)
        {
            string s = tbAnnotation.Text;
            char[]  charSeparators = new char[] { '\n' };
            String[] split;
            split = s.Split(charSeparators);
            int nMaxWidth = 0;
            Graphics g = tbAnnotation.CreateGraphics();
	        Font f = tbAnnotation.Font;
            for (int i = 0; i < split.Length; i++)
            {
                // Measurement uses the text box's own Graphics and font, so the width matches what
                // the box draws.
                int  nThisWidth = (int)g.MeasureString(split[i], f).Width;
                if (nThisWidth > nMaxWidth)
                {
                    nMaxWidth=nThisWidth;
                }
            }
            g.Dispose();
            tbAnnotation.Width = nMaxWidth;
            // The height counts the lines split on '\n', so a trailing newline adds one more empty
            // line.
            tbAnnotation.Height = 20 * split.Length;
        }

        /// <summary>
        /// Shows a help message listing the keys and buttons and puts a fixed contact string on the
        /// clipboard both before and after. F1 calls it with null arguments, which it does not use.
        /// </summary>
        private void pbWhat_Click(object sender, System.EventArgs e)
        {
            Clipboard.SetText("alex.sample@mail.example");
            string sHelpString = "ok\nF1 Toggles Pause\nF2 Toggles Use Pics";
            sHelpString += "\nF3 will toggle the Width of the Hilighter (draw on the Pic with the mouse down)";
            sHelpString += "\nF4 will Slow Down (slide show)\nF5 will speed up (slide show)";
            sHelpString += "\nF6 Back Up Once";
            sHelpString += "\nF7 Get Next";
            sHelpString += "\nF8 Makes Lighter (more opaque)\nF9 gets Darker\nF10 Toggles Random mode";
            sHelpString += "\nF11 Will Pause (slide show)";
            sHelpString += "\nF12 Toggles Always on top Mode";
            sHelpString += "\nIf you click the 'D' button it will then put a text box\n" +
                           "on the screen where you can type stuff"; 
            sHelpString += "\nYou can then move the text box around by clicking\n" +
                           "the mouse on different places on the image.";
            sHelpString += "\nWhen you click on the 'D' button it will permanently fix it in place";
            sHelpString += "\n\nWritten by Alex Sample\n" +
                           "Last Built in Nov 2008\nAny Questions or Comments email me at\n" +
                           "alex.sample@mail.example";

            sHelpString += "\nmy email address is now in your clipboard.\n Go ahead, paste and see.";
            sHelpString += "\n\nPlease tell me what you think of this program.\n" +
                           "If you have any ideas to make this more useful\nEmail me and I'll consider it"; 
            sHelpString += "\n\nAnd wouldn't it be cool if you logged on to your PayPal account\n" +
                           "and sent a small token of appreciation for the\n" +
                           "100's of hours I've put into this\n" +
                           "just paste this email address into the send payment to field";
            MessageBox.Show(sHelpString);
            Clipboard.SetText("alex.sample@mail.example");
        }
    }
}
