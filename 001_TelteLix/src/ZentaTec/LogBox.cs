/*
 * Custom-drawn, scrollable text log control. Add splits incoming text into lines, appends the
 * first piece to the current last line, and stores the lines in a LineList. The list's change
 * event rebuilds the vertical scroll bar and jumps to the bottom. OnPaint fills the background,
 * draws each line shifted up by the scroll value in a shared Courier font, optionally prefixed
 * with its timestamp, and then draws a border. ScrollParameters holds the scrollable height, and
 * TextLine holds one line's text, pixel height and time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;

using System.Xml.Serialization;
using TelteLix;

namespace ZentaTec
{
	/// <summary>
	///		Visual LogBox
	/// </summary>
    public class LogBox : Control, TelteLix.IScrollPanelChild
	{
        /// <summary>
        /// Divides LargeChange to give SmallChange; for example, a 16-pixel step gives 16 / 5 = 3.
        /// </summary>
        private const int vScrollSmallChangeFactor = 5;
        /// <summary>
        /// Divides the wheel delta, so one standard 120-unit notch moves 120 / 7 = 17 pixels.
        /// </summary>
        private const int vScrollWheelTickFactor = 7;
        /// <summary>
        /// When set, Add discards incoming text entirely, so nothing shows up later when the pause
        /// ends.
        /// </summary>
        private bool Paused = false;
        /// <summary>
        /// When set, OnPaint prefixes each non-blank line with its timestamp.
        /// </summary>
        private bool Timestamps = false;
        public ScrollBar vScroll;
        private ScrollParameters scrollParameters;
        public LineList lineList;
        private ItemsInView itemsInView;
        private SelectedControls selectedControls;
        private int topIndex;
        private int itemWidth;
        private IContainer components;
        private System.Drawing.Color backColor = Color.FromArgb(255, 255, 255);

        private List<String> Lines = new List<String>();
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LogBox()
        {
            // Together these let OnPaint repaint the whole surface into a back buffer without a
            // separate background erase.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            scrollParameters = new ScrollParameters();
            lineList = new LineList();
            itemsInView = new ItemsInView(); selectedControls = new SelectedControls();
            vScroll = new VScrollBar();

            // Ties list growth to the scroll bar, so appended lines rebuild it and scroll to the
            // newest line.
            lineList.ListChangedHandlers += new LineList.ListChangedHandler(controlList_ListChangedHandlers);

            this.Controls.Add(this.vScroll);
            // Stays hidden until ResetScrollBar finds the content taller than the client area.
            vScroll.Hide();
            // Any position change just repaints, because OnPaint uses vScroll.Value as the pixel
            // offset.
            vScroll.ValueChanged += new EventHandler(vScroll_ValueChanged);

            InitializeComponent();
        }
        #endregion Constructors

        #region Methods 



        void vScroll_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();

        }

        /// <summary>
        /// Scrolls to the end. With 800 px of lines in 50 items and a 200 px client, ResetScrollBar
        /// sets Maximum to 600 + 16 - 1 = 615 and LargeChange to 16, so vmax becomes 599.
        /// </summary>
        void controlList_ListChangedHandlers(LineList list, int NewHeight)
        {
            ResetScrollBar();
            int vmax = (vScroll.Maximum - vScroll.LargeChange);
            // With the bar hidden, Maximum is 0 and vmax is -step (or 0 for an empty list), so the
            // view returns to the top.
            if (vmax <= 0)
            {
                vScroll.Value = 0;
            }
            else
            {
                vScroll.Value = vmax;
            }
        }

        /// <summary>
        /// Lets another control forward wheel input it received to this log.
        /// </summary>
        public void CustomMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.vScroll.Visible)
            {
                int v = vScroll.Value;
                // A positive delta, from wheel up, lowers the offset toward the top. The result is
                // clamped to the range 0 to scrollParameters.Height.
                v -= (e.Delta / vScrollWheelTickFactor);
                if (v < vScroll.Minimum) vScroll.Value = vScroll.Minimum;
                else if (v > scrollParameters.Height) vScroll.Value = scrollParameters.Height;
                else vScroll.Value = v;
            }
            base.OnMouseWheel(e);
        }


        /// <summary>
        ///		Reset panel, and update scroll bar
        /// </summary>
        protected void ResetScrollBar()
        {
            int stepSize = 0;
            // find control list height
            if (lineList.Height > this.ClientSize.Height)
            {
                // The scrollable range is the overflow: 800 px of lines in a 200 px client gives
                // 600.
                scrollParameters.Height = lineList.Height - this.ClientSize.Height;
            }
            else
            {
                scrollParameters.Height = 0;
            }
            if (lineList.Items.Count != 0)
            {
                // This is the average line height. The Count check keeps an empty list from
                // dividing by zero.
                stepSize = (int)((double)lineList.Height / (double)lineList.Items.Count);
            }
            else
            {
                stepSize = 0;
            }
            vScroll.Minimum = 0;
            // The WinForms bar can reach up to Maximum - LargeChange + 1 = Height, so the whole
            // overflow is scrollable.
            vScroll.Maximum = scrollParameters.Height + stepSize - 1;
            vScroll.LargeChange = stepSize;
            vScroll.SmallChange = vScroll.LargeChange / vScrollSmallChangeFactor;
            if (lineList.Height > this.ClientSize.Height)
            {
                vScroll.Visible = true;
                // The bar is placed by hand along the right edge, covering the full client height.
                vScroll.Bounds = new Rectangle(this.ClientSize.Width - this.vScroll.Width, 0, this.vScroll.Width, this.ClientSize.Height);
            }
            else
            {
                // OnPaint subtracts vScroll.Value even when the bar is hidden, so the range and
                // value are zeroed to draw from the top.
                vScroll.Visible = false;
                vScroll.Minimum = 0;
                vScroll.Maximum = 0;
                vScroll.Value = 0;
            }

         }





        protected override void OnResize(EventArgs e)
        {
            // A new client height changes the overflow, so the bar is rebuilt before the repaint.
            this.ResetScrollBar();
            this.Invalidate();
            base.OnResize(e);
        }



        /// <summary>
        /// Handle the paint Event for the Collection Control User Control
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            if (vScroll.Visible)
            {
                this.topIndex = vScroll.Value;
                this.itemWidth = Width - vScroll.Width;
            }
            else
            {
                this.topIndex = 0;
                this.itemWidth = Width;
            }
            // Forward the Paint event to child controls...
            PaintEventArgs childPaintEventArgs = new PaintEventArgs(g, pe.ClipRectangle);

            // Draw a "desktop" colored filled rectangle that covers the entire surface
            // of this control
            Rectangle containerRectangle = new Rectangle(0, 0, Width, Height);

            // Clears the whole surface, because all-painting-in-WM_PAINT skips the usual
            // background erase.
            SolidBrush containerBrush = new SolidBrush(backColor);
            g.FillRectangle(containerBrush, containerRectangle);
            containerBrush.Dispose();

            // Line layout starts at the content top minus the scroll offset, and each line's
            // Height advances the next position.
            int currentTop = -(vScroll.Value);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            foreach (TextLine s in lineList.Items)
            {
                if ((currentTop > -14) || (currentTop <= Height + 14))
                {
                    // Blank lines get no timestamp prefix even when Timestamps is on.
                    if (!Timestamps || s.Text.Trim() == "")
                        g.DrawString(s.Text, font, Brushes.Black, new Point(3, currentTop));
                    else g.DrawString("[" + s.Timestamp + "]: " + s.Text, font, Brushes.Black, new Point(3, currentTop));
                }
                currentTop += s.Height;
                
            }
            SolidBrush selectedControlBrush = new SolidBrush(Color.FromArgb(101, 147, 207));
            Pen p = new Pen(selectedControlBrush);
            {
                {
                    {
                        {
                            // The size is inset by one pixel so the right and bottom edges of the
                            // frame fall inside the control. The frame is drawn last, over the
                            // text.
                            Rectangle containerRectangle1 = new Rectangle(0, 0, Width-1, Height-1);
                            g.DrawRectangle(p, containerRectangle1);
                            p.Dispose();
                            selectedControlBrush.Dispose();

                            // Base painting gets the original graphics and clip, so Paint
                            // subscribers draw on top.
                            base.OnPaint(childPaintEventArgs);
                        }
                    }
                }
            }
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion
        /// <summary>
        /// Static, so every LogBox shares this font; the control's Font property does not affect
        /// the lines.
        /// </summary>
        static Font font = new Font("Courier New", 8.0f, FontStyle.Regular);
        #region Properties




        /// <summary>
        /// Size used when the control is created without an explicit size.
        /// </summary>
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                return new Size(100, 200);
            }
        }



        #endregion Properties



        /// <summary>
        /// Height is reset along with Items, so later scroll calculations see an empty log.
        /// </summary>
        internal void ClearLog()
        {
            lineList.Items.Clear();
            lineList.Height = 0;
        }

        internal void SetPaused(bool p)
        {
            Paused = p;
        }

        internal void SetTimestamps(bool p)
        {
            Timestamps = p;
        }








        protected override bool IsInputKey(Keys keyData)
        {
            // Marking navigation keys as input keys keeps the form from using them to move focus,
            // so they reach OnKeyDown.
            if ((keyData == Keys.Left) || (keyData == Keys.Down) || (keyData == Keys.Up) || (keyData == Keys.Right) || (keyData == Keys.PageDown) || (keyData == Keys.PageUp) || (keyData == Keys.Home) || (keyData == Keys.End))
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

        }


        public void Add(String st, DateTime timestamp)
        {
            if (Paused) return;
            // With "\r\n" also listed, a CRLF splits cleanly. For example, "ab\ncd\r\n" gives
            // "ab", "cd" and "", and the trailing empty line becomes the one the next Add
            // continues.
            String[] lines = st.Split(new String[]{"\n", Environment.NewLine}, StringSplitOptions.None);
            if (lines.Length > 0)
            {
                if (lineList.Items.Count > 0)
                {
                    // Text without a leading newline continues the current last line. For example,
                    // last line "foo" plus "x\ny" gives "foox", then a new line "y".
                    lineList.Items[lineList.Items.Count - 1].Text += lines[0];
                    // The continued line takes the newest timestamp, so timestamps show when each
                    // line was last extended.
                    lineList.Items[lineList.Items.Count - 1].Timestamp = timestamp;
                }
                else lineList.Add(new TextLine(lines[0], 16, timestamp));

            }
            if (lines.Length > 1)
                for( int i = 1 ; i < lines.Length; i++)
                {
                    // Every line gets a fixed height of 16 px, which OnPaint uses as its vertical
                    // advance.
                    lineList.Add(new TextLine(lines[i], 16, timestamp));

                }
        }



    }




    /// <summary>
    /// Of these fields, LogBox uses only Height: the pixels by which the content exceeds the client
    /// height, which is the upper bound for scrolling.
    /// </summary>
    internal class ScrollParameters
    {
	    #region Constructors
	    public ScrollParameters()
	    {
	    }
	    #endregion
	    public int Height;
	    public int Minimum;
	    public int Maximum;
	    public int UpHeight;
	    public int DownHeight;
	    public int Position;
    }


    /// <summary>
    /// Text is settable so Add can append to the last line. Height is the pixel advance OnPaint
    /// uses.
    /// </summary>
    public class TextLine
    {
        #region Properties
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private int height;
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        private System.DateTime timestamp;
        public System.DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
        #endregion Properties

        public TextLine(String line, int h, DateTime ts)
        {
            text = line;
            height = h;
            timestamp = ts;
        }




    }
}
