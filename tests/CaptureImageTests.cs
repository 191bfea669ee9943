/*
 * NUnit fixture that drives the image viewer form end to end. SetUp writes three pictures into a
 * fresh temp folder, and each test starts the form, reaches its private fields and handlers
 * through the reflection helpers, and checks caption, size, pixels and files. Modal dialogs that a
 * handler opens block the test inside ShowDialog, so the answers must be queued with Answer before
 * the action that opens them; a timer then runs them one dialog at a time. TearDown disposes the
 * timer and form, deletes the folder, and only then rethrows any exception an answer raised, so a
 * failed answer still fails its test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using CaptureScreen;

namespace CaptureImageTests
{
    /// <summary>
    /// Each test runs the form as Main does (under Xvfb) and reaches its private members by
    /// reflection. Modal dialogs are answered from a WinForms Timer while ShowDialog runs.
    /// </summary>
    [TestFixture]
    public class CaptureImageTests
    {
        /// <summary>
        /// Covers public and private, instance and static members, so one lookup finds the static
        /// sOpenImage as well as instance fields and handlers.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        private string m_sDir;
        private Form m_Form;
        /// <summary>
        /// FIFO of Action&lt;Form&gt; delegates consumed by the timer; cleared in TearDown so
        /// answers left over when an expected dialog never opened cannot reach the next test.
        /// </summary>
        private Queue m_Answers = new Queue();
        /// <summary>
        /// Holds the timer of the latest Answer call, which is the one TearDown disposes.
        /// </summary>
        private Timer m_Timer;
        /// <summary>
        /// Answers run inside a dialog's message loop, where a throw would not reach the test
        /// method, so the exception is kept here for TearDown.
        /// </summary>
        private Exception m_AnswerError;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without hyphens, so every test gets its own
            // folder name.
            m_sDir = Path.Combine(Path.GetTempPath(), "ImageGrabTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_sDir);
            // The sizes differ, so a caption such as "300 x 200" tells which picture is shown;
            // several tests rely on a.jpg being 300 x 200.
            MakePicture("a.jpg", 300, 200, Color.Red, ImageFormat.Jpeg);
            MakePicture("b.bmp", 320, 210, Color.Green, ImageFormat.Bmp);
            MakePicture("c.gif", 340, 220, Color.Blue, ImageFormat.Gif);
        }

        [TearDown]
        public void TearDown()
        {
            // Disposed before the form so no tick can fire against a disposed form.
            if (m_Timer != null) m_Timer.Dispose();
            m_Answers.Clear();
            if (m_Form != null) m_Form.Dispose();
            m_Form = null;
            // Tests make the folder the working directory, so the directory is changed first to
            // keep the folder from being in use when it is deleted.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(m_sDir, true);
            // Copied and cleared before the throw so the next test starts with no stale error, and
            // the throw comes after the cleanup so the folder is removed anyway.
            Exception ex = m_AnswerError;
            m_AnswerError = null;
            if (ex != null) throw ex;
        }

        private string Pic(string sName)
        {
            return Path.Combine(m_sDir, sName);
        }

        private void MakePicture(string sName, int nWidth, int nHeight, Color color, ImageFormat format)
        {
            // The picture is the colour with its top left quarter white; for 300 x 200 that is
            // white over x 0..149, y 0..99, giving tests two areas to tell apart.
            Bitmap bmp = new Bitmap(nWidth, nHeight);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(color);
            g.FillRectangle(Brushes.White, 0, 0, nWidth / 2, nHeight / 2);
            g.Dispose();
            bmp.Save(Pic(sName), format);
            bmp.Dispose();
        }

        /// <summary>
        /// Starts the form as Main does, with sImage as the first argument ("" for none).
        /// </summary>
        private void Start(string sImage)
        {
            // The static field is set before the form is constructed, so the path is already in
            // place when the form starts.
            typeof(CaptureImage.CaptureImage).GetField("sOpenImage", Any).SetValue(null, sImage);
            m_Form = new CaptureImage.CaptureImage();
            m_Form.Show();
            // Lets the form handle its pending startup messages so caption and size are settled
            // before the asserts read them.
            Application.DoEvents();
        }

        private object Get(string sName)
        {
            return m_Form.GetType().GetField(sName, Any).GetValue(m_Form);
        }

        private void Set(string sName, object value)
        {
            m_Form.GetType().GetField(sName, Any).SetValue(m_Form, value);
        }

        private object Call(string sName, params object[] args)
        {
            try
            {
                return m_Form.GetType().GetMethod(sName, Any).Invoke(m_Form, args);
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so the test sees the handler's own exception.
                throw ex.InnerException;
            }
        }

        private void Click(string sButton)
        {
            // Handlers take (object sender, EventArgs) and the tests pass a null sender.
            Call(sButton, null, EventArgs.Empty);
        }

        private void Key(Keys key)
        {
            // Calls the form's key handler directly, so keyboard focus plays no part.
            Call("Get_KeyDown", null, new KeyEventArgs(key));
        }

        /// <summary>
        /// The name of the picture nSteps after sName in the order the folder lists them.
        /// </summary>
        private string After(string sName, int nSteps)
        {
            string[] files = Directory.GetFiles(m_sDir);
            // GetFiles gives no fixed order, hence this helper; with the list a, b, c,
            // After("a.jpg", 2) is index (0 + 2) % 3 = 2, and After("c.gif", 1) wraps to (2 + 1) %
            // 3 = 0.
            return Path.GetFileName(files[(Array.IndexOf(files, Pic(sName)) + nSteps) % files.Length]);
        }

        private Control Ctl(string sName)
        {
            return (Control)Get(sName);
        }

        /// <summary>
        /// Queues answers for the next modal dialogs, one each, in the order they open. An
        /// answered dialog has closed by the next tick, so each tick answers the one open now.
        /// </summary>
        private void Answer(params Action<Form>[] answers)
        {
            foreach (Action<Form> a in answers) m_Answers.Enqueue(a);
            // A new timer per call, so queuing answers twice in one test starts a second timer.
            m_Timer = new Timer();
            m_Timer.Interval = 300;
            m_Timer.Tick += delegate
            {
                // Copied first because answering a dialog closes it and would change OpenForms
                // during the loop.
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    // The main form is shown modeless and is skipped, and an answer is not used up
                    // until a visible modal dialog exists.
                    if (!f.Modal || !f.Visible || m_Answers.Count == 0) continue;
                    try
                    {
                        ((Action<Form>)m_Answers.Dequeue())(f);
                    }
                    catch (Exception ex)
                    {
                        m_AnswerError = ex;
                        // Cancelling the dialog makes ShowDialog return, so a failing answer does
                        // not leave the test waiting forever.
                        f.DialogResult = DialogResult.Cancel;
                    }
                }
                // Stops once the queue is empty; a dialog opened after that gets no answer and
                // blocks the test.
                if (m_Answers.Count == 0) m_Timer.Stop();
            };
            m_Timer.Start();
        }

        /// <summary>
        /// Depth-first search in Controls order; returns the first match or null.
        /// </summary>
        private static Control Find(Control parent, Predicate<Control> match)
        {
            foreach (Control c in parent.Controls)
            {
                if (match(c)) return c;
                Control found = Find(c, match);
                if (found != null) return found;
            }
            return null;
        }

        private static void Press(Form f, string sText)
        {
            ((Button)Find(f, delegate(Control c) { return c is Button && c.Text == sText; })).PerformClick();
        }

        /// <summary>
        /// Types a path into a file dialog's name box and presses its accept button.
        /// </summary>
        private static void FileDialog(Form f, string sPath)
        {
            // The first editable drop-down combo box is taken as the file-name box; a folder path
            // entered there is expected to move the dialog into that folder, which the Open test
            // relies on.
            Find(f, delegate(Control c) { return c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown; }).Text = sPath;
            ((Button)f.AcceptButton).PerformClick();
        }

        private static void Mouse(Form f, string sEvent, int nX, int nY)
        {
            // Calls DeskTop's private handlers directly with a left-button event in client
            // coordinates, bypassing real mouse input.
            f.GetType().GetMethod("DeskTop_" + sEvent, Any).Invoke(f, new object[] { f, new MouseEventArgs(MouseButtons.Left, 1, nX, nY, 0) });
        }

        private static void Drag(Form f, int nX1, int nY1, int nX2, int nY2)
        {
            Mouse(f, "MouseDown", nX1, nY1);
            // The midpoint move runs the dragging path in between, as a real drag would.
            Mouse(f, "MouseMove", (nX1 + nX2) / 2, (nY1 + nY2) / 2);
            Mouse(f, "MouseUp", nX2, nY2);
        }

        [Test]
        public void Start_WithAndWithoutImagePath()
        {
            Start("");
            // With no path given, the caption is the help hint.
            Assert.AreEqual("Image Grab   F1 - help", m_Form.Text);
            m_Form.Dispose();
            Start(Pic("a.jpg"));
            Assert.AreEqual(Pic("a.jpg") + " 300 x 200", m_Form.Text);
            // The window is expected to be the picture plus 8 in width and 24 + 28 in height: 308
            // x 252 for a.jpg.
            Assert.AreEqual(new Size(300 + 8, 200 + 24 + 28), m_Form.Size);
            Assert.AreEqual(m_sDir, Get("_strOpenPicsLocation"));
            m_Form.Dispose();
            Environment.CurrentDirectory = m_sDir;
            // A bare name is resolved against the working directory, and the caption is expected
            // to show the full path.
            Start("a.jpg");
            Assert.AreEqual(Pic("a.jpg") + " 300 x 200", m_Form.Text);
            Assert.AreEqual(m_sDir, Get("_strOpenPicsLocation"));
        }

        [Test]
        public void Open_ListsPicturesFitsWindowAndKeepsFolder()
        {
            Start("");
            int nListed = 0;
            // The first answer goes to the folder; the second, once it is listed, opens b.bmp.
            Answer(delegate(Form f) { FileDialog(f, m_sDir); }, delegate(Form f)
            {
                ListView lv = (ListView)Find(f, delegate(Control c) { return c is ListView; });
                // Polls up to 30 times at 100 ms, about 3 s, for the list to fill; if b.bmp never
                // appears the count check fails.
                for (int i = 0; i < 30 && lv.FindItemWithText("b.bmp") == null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
                nListed = lv.Items.Count;
                FileDialog(f, Pic("b.bmp"));
            });
            // Outside a slide show F4 is expected to open the picture; during a show it speeds the
            // show up instead.
            Key(Keys.F4);
            Assert.AreEqual(3, nListed);
            Assert.AreEqual(Pic("b.bmp") + " 320 x 210", m_Form.Text);
            Assert.AreEqual(320 + 8, m_Form.Width);
            Assert.AreEqual(m_sDir, Get("_strOpenPicsLocation"));
        }

        [Test]
        public void Grab_TakesDraggedPartOfScreen()
        {
            Start(Pic("a.jpg"));
            // The screen point of the picture box's client point (100, 50).
            Point pt = Ctl("pctImage").PointToScreen(new Point(100, 50));
            Bitmap bmpScreen = null;
            Answer(delegate(Form f)
            {
                // Kept so the result can be compared with the very background the DeskTop dialog
                // was given.
                bmpScreen = ((DeskTop)f).m_BackGround;
                Drag(f, pt.X, pt.Y, pt.X + 150, pt.Y + 80);
            });
            Click("btnAcquire_Click");
            Bitmap bmp = (Bitmap)Get("m_myImage");
            Assert.AreEqual(Screen.PrimaryScreen.Bounds.Size, bmpScreen.Size);
            Assert.AreEqual("150 x 80", m_Form.Text);
            Assert.AreEqual(new Size(150 + 8, 80 + 24 + 28), m_Form.Size);
            // Screen and background coordinates are taken as the same here; with the picture
            // unscaled, (pt + 20) lies at picture point (120, 70) in the white quarter and (pt +
            // 80, pt + 70) at (180, 120) in red, so the two checked pixels must differ.
            Assert.AreEqual(bmpScreen.GetPixel(pt.X + 20, pt.Y + 20), bmp.GetPixel(20, 20));
            Assert.AreEqual(bmpScreen.GetPixel(pt.X + 80, pt.Y + 70), bmp.GetPixel(80, 70));
            Assert.AreNotEqual(bmp.GetPixel(20, 20), bmp.GetPixel(80, 70));
        }

        [Test]
        public void RightClickGrab_ClickWaitsAndDragEitherWayTakesPartOfPicture()
        {
            Start(Pic("a.jpg"));
            Bitmap bmpShown = (Bitmap)((PictureBox)Ctl("pctImage")).Image;
            bool bClosedOnClick = true;
            Answer(delegate(Form f)
            {
                Mouse(f, "MouseDown", 50, 50);
                Mouse(f, "MouseUp", 50, 50);
                // A press and release on one point gives GetSelection a zero-width rectangle, so
                // DeskTop_MouseUp returns before setting DialogResult and it stays None.
                bClosedOnClick = f.DialogResult != DialogResult.None;
                // Dragging up and left from (180, 130) to (120, 70) gives GetSelection x = 120, y
                // = 70, width 60, height 60.
                Drag(f, 180, 130, 120, 70);
            });
            // A right-button press on the picture is expected to open DeskTop over the shown
            // picture.
            Call("pctImage_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            Bitmap bmp = (Bitmap)Get("m_myImage");
            Assert.IsFalse(bClosedOnClick);
            Assert.AreEqual(new Size(60, 60), bmp.Size);
            // The selection starts at (120, 70), so result point (10, 10) is shown point (130,
            // 80), and (50, 50) is (170, 120).
            Assert.AreEqual(bmpShown.GetPixel(130, 80), bmp.GetPixel(10, 10));
            Assert.AreEqual(bmpShown.GetPixel(170, 120), bmp.GetPixel(50, 50));
        }

        [Test]
        public void FullMin_TogglesSmallAndScreenCappedSize()
        {
            Start(Pic("a.jpg"));
            Click("btnFull_Click");
            // The first click shrinks the window to width 260; the second restores the picture's
            // own size.
            Assert.AreEqual(260, m_Form.Width);
            Assert.AreEqual("Full", Ctl("btnFull").Text);
            Click("btnFull_Click");
            Assert.AreEqual(new Size(300 + 8, 200 + 24 + 28), m_Form.Size);
            Assert.AreEqual(" Min", Ctl("btnFull").Text);
            Click("btnFull_Click");
            // A 3000 x 2000 bitmap is larger than the screens this runs on, so the window is
            // expected to be capped at the screen size and the picture at the screen less 12 by
            // 28.
            Set("m_myImage", new Bitmap(3000, 2000));
            Click("btnFull_Click");
            Rectangle rcScreen = Screen.PrimaryScreen.Bounds;
            Assert.AreEqual(rcScreen.Size, m_Form.Size);
            Assert.AreEqual(new Size(rcScreen.Width - 12, rcScreen.Height - 28), ((PictureBox)Ctl("pctImage")).Image.Size);
        }

        [Test]
        public void Resize_KeepsAspectRatioAndSetsFullCaption()
        {
            Start(Pic("a.jpg"));
            // At 200 x 160 the picture must fit inside the box while keeping 300 / 200 = 1.5,
            // allowing 0.02 for pixel rounding.
            m_Form.Size = new Size(200, 160);
            Image img = ((PictureBox)Ctl("pctImage")).Image;
            Assert.LessOrEqual(img.Width, Ctl("pctImage").Width);
            Assert.LessOrEqual(img.Height, Ctl("pctImage").Height);
            Assert.AreEqual(1.5, (double)img.Width / img.Height, 0.02);
            Assert.AreEqual("Full", Ctl("btnFull").Text);
            Assert.AreEqual(200, Get("IdealWidth"));
            m_Form.Size = new Size(400, 300);
            Assert.AreEqual(" Min", Ctl("btnFull").Text);
        }

        /// <summary>
        /// Moves the real pointer to a point of the image, as the window maps it, and sends the event.
        /// </summary>
        private void MouseAt(string sEvent, int nX, int nY)
        {
            // The event args carry (0, 0), so the test relies on the real pointer position, placed
            // at the image point using offsets 6 and 28 from the window corner.
            Cursor.Position = new Point(m_Form.Left + 6 + nX, m_Form.Top + Ctl("pctImage").Top + 28 + nY);
            Call("pctImage_" + sEvent, null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        [Test]
        public void Draw_ThinPenThenWideHighlighterWithF3()
        {
            Start(Pic("a.jpg"));
            Bitmap bmp = (Bitmap)Get("m_myImage");
            // x 150 is just past the white quarter, so (150, 155) is red and lies 5 pixels under
            // the stroke drawn next.
            Color red = bmp.GetPixel(150, 155);
            MouseAt("MouseDown", 100, 150);
            MouseAt("MouseMove", 100, 150);
            MouseAt("MouseMove", 200, 150);
            MouseAt("MouseUp", 200, 150);
            // A stroke along y = 150 colours (150, 150) DarkViolet while (150, 155) stays red, so
            // the pen reaches fewer than 5 pixels from the line.
            Assert.AreEqual(Color.DarkViolet.ToArgb(), bmp.GetPixel(150, 150).ToArgb());
            Assert.AreEqual(red, bmp.GetPixel(150, 155));
            // After F3 a stroke at y = 120 is expected to change (150, 125), 5 pixels away, to a
            // colour that is neither red nor DarkViolet; it is checked before any MouseUp.
            Key(Keys.F3);
            MouseAt("MouseDown", 100, 120);
            MouseAt("MouseMove", 100, 120);
            MouseAt("MouseMove", 200, 120);
            Assert.AreNotEqual(red, bmp.GetPixel(150, 125));
            Assert.AreNotEqual(Color.DarkViolet.ToArgb(), bmp.GetPixel(150, 125).ToArgb());
        }

        [Test]
        public void Annotate_TextBoxFollowsMouseAndIsFixedIntoImage()
        {
            Start(Pic("a.jpg"));
            Click("btnAnnotate_Click");
            Assert.AreEqual("A", Ctl("btnAnnotate").Text);
            MouseAt("MouseDown", 200, 150);
            TextBox tb = (TextBox)Ctl("tbAnnotation");
            Assert.IsTrue(tb.Visible);
            Assert.AreEqual(200, tb.Left);
            tb.Text = "Hello\nthere";
            // Two lines of text are expected to make the box 40 pixels high.
            Assert.AreEqual(40, tb.Height);
            Assert.Greater(tb.Width, 10);
            Size size = Ctl("pctImage").Size;
            // The screen point inside the box is taken before the second click removes the box.
            Point ptBox = tb.PointToScreen(new Point(2, 2));
            Application.DoEvents();
            Click("btnAnnotate_Click");
            Assert.AreEqual("D", Ctl("btnAnnotate").Text);
            Bitmap bmp = (Bitmap)Get("m_myImage");
            Assert.AreEqual(size, bmp.Size);
            // The picture is red there, so white is the text box, grabbed where the window
            // puts the picture.
            Assert.AreEqual(Color.White.ToArgb(), bmp.GetPixel(ptBox.X - m_Form.Left - 9, ptBox.Y - m_Form.Top - 56).ToArgb());
        }

        [Test]
        public void Save_WritesShownPictureAsJpeg()
        {
            Start(Pic("a.jpg"));
            // Shrinking first makes the shown picture smaller than 300 x 200, so the check proves
            // the shown size is saved.
            m_Form.Size = new Size(200, 160);
            Size size = ((PictureBox)Ctl("pctImage")).Image.Size;
            Answer(delegate(Form f) { FileDialog(f, Pic("out.jpg")); });
            Key(Keys.F5);
            // FromFile holds the file open, so the image is disposed before TearDown deletes the
            // folder.
            Image img = Image.FromFile(Pic("out.jpg"));
            Assert.AreEqual(ImageFormat.Jpeg, img.RawFormat);
            Assert.AreEqual(size, img.Size);
            img.Dispose();
        }

        [Test]
        public void Print_OrientationByShapeAndWholeImageOnPage()
        {
            Start("");
            // With no picture and no answer queued, any dialog here would block, so this checks
            // that printing nothing opens none.
            Click("btnPrint_Click");
            m_Form.Dispose();
            Start(Pic("a.jpg"));
            bool bPortrait = false, bLandscape = false;
            Answer(delegate(Form f)
            {
                // The 300 x 200 picture is expected to preselect portrait, and the 900 x 300 one
                // below landscape.
                bPortrait = ((RadioButton)f.Controls.Find("radio_portrait", true)[0]).Checked;
                Press(f, "OK");
            });
            Click("btnPrint_Click");
            Bitmap bmpPage = new Bitmap(400, 300);
            Graphics g = Graphics.FromImage(bmpPage);
            PrintPageEventArgs ev = new PrintPageEventArgs(g, new Rectangle(0, 0, 400, 300), new Rectangle(0, 0, 400, 300), new PageSettings());
            // Preset to true so the check proves the handler sets it to false.
            ev.HasMorePages = true;
            Call("pd_PrintPage", null, ev);
            g.Dispose();
            Assert.IsTrue(bPortrait);
            Assert.IsFalse(ev.HasMorePages);
            Assert.AreEqual(((Bitmap)Get("m_myImage")).GetPixel(250, 150), bmpPage.GetPixel(250, 150));
            // The page bitmap starts fully transparent, so alpha 0 at (350, 250), beyond the 300 x
            // 200 picture, shows nothing was drawn there.
            Assert.AreEqual(0, bmpPage.GetPixel(350, 250).A);
            Set("m_myImage", new Bitmap(900, 300));
            Answer(delegate(Form f)
            {
                bLandscape = ((RadioButton)f.Controls.Find("radio_landscape", true)[0]).Checked;
                Press(f, "Cancel");
            });
            Click("btnPrint_Click");
            Assert.IsTrue(bLandscape);
        }

        [Test]
        public void Delete_CancelKeepsYesDeletesNoRecycles()
        {
            Start(Pic("a.jpg"));
            string sNext = After("a.jpg", 1), sLast = After("a.jpg", 2);
            // Moves to the next picture so the deletes act on sNext, not on a.jpg.
            Key(Keys.Right);
            Answer(delegate(Form f) { Press(f, "Cancel"); });
            Key(Keys.Delete);
            Assert.IsTrue(File.Exists(Pic(sNext)));
            Answer(delegate(Form f) { Press(f, "Yes"); });
            Key(Keys.Delete);
            Assert.IsFalse(File.Exists(Pic(sNext)));
            // After the delete the view moves on to the last picture, shown by file name only.
            Assert.AreEqual(sLast, m_Form.Text);
            Environment.CurrentDirectory = m_sDir;
            Answer(delegate(Form f) { Press(f, "No"); });
            Key(Keys.Delete);
            Assert.IsFalse(File.Exists(Pic(sLast)));
            // Answering No is expected to move the file into the recycle folder named here, and
            // the view then wraps to a.jpg.
            Assert.IsTrue(File.Exists("c:\\recycled\\" + sLast));
            Assert.AreEqual("a.jpg", m_Form.Text);
        }

        [Test]
        public void NextPrev_WrapInFolderAndGoBackThroughHistory()
        {
            Start(Pic("a.jpg"));
            string sTitles = "";
            Keys[] keys = { Keys.Left, Keys.Right, Keys.F7, Keys.Right, Keys.F6, Keys.Left };
            foreach (Keys key in keys)
            {
                Key(key);
                sTitles += m_Form.Text + " ";
            }
            string sNext = After("a.jpg", 1), sLast = After("a.jpg", 2);
            // Expected captions: Left wraps from a to the last file, Right returns to a, F7 goes
            // to the next, Right to the last, F6 back to the next, and Left to a.
            Assert.AreEqual(sLast + " a.jpg " + sNext + " " + sLast + " " + sNext + " a.jpg ", sTitles);
            // With every earlier file deleted, Prev steps back through the folder.
            m_Form.Dispose();
            Start(Pic("a.jpg"));
            Key(Keys.Right);
            Key(Keys.Right);
            File.Delete(Pic("a.jpg"));
            File.Delete(Pic(sNext));
            // After two Rights the last picture is shown; with a and sNext gone it is the only
            // file left, so Left lands on it again.
            Key(Keys.Left);
            Assert.AreEqual(sLast, m_Form.Text);
        }

        [Test]
        public void SlideShow_StepsSpeedsPausesAndEnds()
        {
            Start(Pic("a.jpg"));
            // Starting a show opens two dialogs in turn; the first gets OK, the second Cancel.
            Answer(delegate(Form f) { Press(f, "OK"); }, delegate(Form f) { Press(f, "Cancel"); });
            Click("btnSlideShow_Click");
            Timer timer = (Timer)Get("SSTimer");
            Assert.IsTrue(timer.Enabled);
            Assert.AreEqual("Pause Faster Slower End", Ctl("btnAcquire").Text + " " + Ctl("btnGetFromDisk").Text + " " + Ctl("btnSavePic").Text + " " + Ctl("btnSlideShow").Text);
            Assert.AreEqual(new object[] { m_sDir }, ((ArrayList)Get("aSlideShowDirectories")).ToArray());
            // The show starts on the picture after a.jpg, with the full path as caption, and each
            // tick advances one.
            Assert.AreEqual(Pic(After("a.jpg", 1)), m_Form.Text);
            Call("SSTimer_Tick", null, EventArgs.Empty);
            Assert.AreEqual(Pic(After("a.jpg", 2)), m_Form.Text);
            for (int i = 0; i < 10; i++) Key(Keys.F4);
            Assert.AreEqual(1500, timer.Interval);
            Key(Keys.F5);
            Assert.AreEqual(3000, timer.Interval);
            CheckBox cbRandom = (CheckBox)Ctl("cbRandom");
            // Ctrl+R turns random order on, and F10 off.
            Call("Get_KeyDown", null, new KeyEventArgs(Keys.R | Keys.Control));
            Assert.IsTrue(cbRandom.Checked);
            Key(Keys.F10);
            Assert.IsFalse(cbRandom.Checked);
            Key(Keys.F11);
            Assert.IsFalse(timer.Enabled);
            Key(Keys.F11);
            Image img = (Image)Get("m_myImage");
            // A second F11 leaves the caption as in normal viewing, name plus size.
            Assert.AreEqual(After("a.jpg", 2) + " " + img.Width + " x " + img.Height, m_Form.Text);
            Click("btnAcquire_Click");
            Assert.IsFalse(timer.Enabled);
            Assert.AreEqual("Start", Ctl("btnAcquire").Text);
            Click("btnSlideShow_Click");
            Assert.IsFalse(timer.Enabled);
            // Ending the show restores the button labels.
            Assert.AreEqual("&Grab Open SS Full", Ctl("btnAcquire").Text + " " + Ctl("btnGetFromDisk").Text + " " + Ctl("btnSlideShow").Text + " " + Ctl("btnFull").Text);
        }

        [Test]
        public void SlideShow_CancelledEmptyOrWithNoImageOpenedFirst()
        {
            Start("");
            // F11 with no show running must neither throw nor open a dialog.
            Key(Keys.F11);
            Answer(delegate(Form f) { Press(f, "Cancel"); });
            Click("btnSlideShow_Click");
            // Cancelling the first dialog starts no show, so labels stay as they were.
            Assert.AreEqual("&Grab Open SS", Ctl("btnAcquire").Text + " " + Ctl("btnGetFromDisk").Text + " " + Ctl("btnSlideShow").Text);
            Set("_strOpenPicsLocation", Directory.CreateDirectory(Pic("empty")).FullName);
            Answer(delegate(Form f) { Press(f, "OK"); }, delegate(Form f) { Press(f, "Cancel"); });
            Click("btnSlideShow_Click");
            Key(Keys.F5);
            // In an empty folder, F5 is expected to leave the caption "16".
            Assert.AreEqual("16", m_Form.Text);
            Click("btnSlideShow_Click");
            Set("_strOpenPicsLocation", m_sDir);
            Answer(delegate(Form f) { Press(f, "OK"); }, delegate(Form f) { Press(f, "Cancel"); });
            Click("btnSlideShow_Click");
            m_Form.Size = new Size(200, 160);
            // After a show started with no picture opened first, resizing must still fit the
            // picture in the box.
            Assert.LessOrEqual(((PictureBox)Ctl("pctImage")).Image.Width, Ctl("pctImage").Width);
        }

        private void Rename(params Action<Form>[] answers)
        {
            Start(Pic("a.jpg"));
            // Puts the form straight into show mode without its dialogs; in that mode the btnFull
            // click is expected to open the FileName dialog.
            Call("SetSlideShowState");
            Answer(answers);
            Click("btnFull_Click");
        }

        [Test]
        public void Rename_KeepsFolderAndExtensionAndShowGoesOn()
        {
            string sOldName = null;
            Rename(delegate(Form f)
            {
                sOldName = ((FileNameNS.FileName)f).lblOldName.Text;
                ((FileNameNS.FileName)f).tbNewName.Text = "z";
                Press(f, "OK");
            });
            // The dialog shows the name without folder or extension, and the new name keeps both.
            Assert.AreEqual("a", sOldName);
            Assert.IsFalse(File.Exists(Pic("a.jpg")));
            Assert.IsTrue(File.Exists(Pic("z.jpg")));
            Assert.AreEqual(Pic("z.jpg"), Get("_sLastPic"));
            Key(Keys.F11);
            // Leaving the show, the caption shows the renamed file.
            Assert.AreEqual("z.jpg 300 x 200", m_Form.Text);
        }

        [Test]
        public void Rename_CancelOrExistingNameRenamesNothing()
        {
            Rename(delegate(Form f)
            {
                ((FileNameNS.FileName)f).tbNewName.Text = "q";
                // FileName_FormClosing empties tbNewName when the result is not OK, so the typed
                // "q" never reaches the rename.
                Press(f, "Cancel");
            });
            Assert.IsTrue(File.Exists(Pic("a.jpg")));
            Assert.IsFalse(File.Exists(Pic("q.jpg")));
            Assert.AreEqual(Pic("a.jpg"), Get("_sLastPic"));
            m_Form.Dispose();
            File.WriteAllText(Pic("x.jpg"), "taken");
            Rename(delegate(Form f)
            {
                ((FileNameNS.FileName)f).tbNewName.Text = "x";
                Press(f, "OK");
            }, delegate(Form f) { Press(f, "OK"); });
            Assert.IsTrue(File.Exists(Pic("a.jpg")));
            // The existing file must keep its own content, so nothing overwrote it.
            Assert.AreEqual("taken", File.ReadAllText(Pic("x.jpg")));
            Assert.AreEqual(Pic("a.jpg"), Get("_sLastPic"));
        }

        [Test]
        public void Opacity_F8F9StepAndNeverBelowSixPercent()
        {
            Start(Pic("a.jpg"));
            NumericUpDown up = (NumericUpDown)Ctl("upTransparent");
            Key(Keys.F8);
            // One F8 is expected to give opacity 0.96.
            Assert.AreEqual(0.96, m_Form.Opacity, 0.001);
            up.Value = 2;
            // Values under 6 are raised to 6, and Opacity follows as 0.06.
            Assert.AreEqual(6, up.Value);
            Assert.AreEqual(0.06, m_Form.Opacity, 0.001);
            Key(Keys.F8);
            // F8 at the minimum stays at 6.
            Assert.AreEqual(6, up.Value);
            up.Value = 97;
            Key(Keys.F9);
            // F9 from 97 is capped at 100.
            Assert.AreEqual(100, up.Value);
        }

        [Test]
        public void Help_ShowsTextAndPutsAddressOnClipboard()
        {
            Start("");
            bool bShown = false;
            Answer(delegate(Form f) { bShown = true; Press(f, "OK"); });
            Key(Keys.F1);
            // F1 is expected to open a message box, answered OK, and to put text on the clipboard.
            Assert.IsTrue(bShown);
            Assert.AreEqual("alex.sample@mail.example", Clipboard.GetText());
        }
    }
}
