using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ScriptEditor.Controls
{

    //*********************************************************************************************
    /// <summary>
    /// A user class that builds a draw-able progress indicator
    /// </summary>
    //*********************************************************************************************
    public class Spinner : UserControl
    {

        /// <summary>
        /// The current progress amount
        /// </summary>
        //*****************************************************************************************
        private int m_Progress;

        /// <summary>
        /// The progress indicator refresh timer
        /// </summary>
        //*****************************************************************************************
        private Timer m_Timer;

        //Required by the WinForms Designer
        private System.ComponentModel.IContainer components;

        public Spinner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the internal progress indication
        /// </summary>
        //*****************************************************************************************
        public int Progress
        {
            get { return m_Progress; }
            set
            {
                // Clamps to 0..100, so 150 becomes 100 and -5 becomes 0. Unless AllowZero is set,
                // 0 is then raised to 1.
                m_Progress = Math.Max(Math.Min(value, 100), 0);
                if (m_Progress == 0 && m_OmitZero) {
                    m_Progress = 1;
                }
                // Repaints on every assignment, so each property set costs a full redraw.
                Refresh();
            }
        }

        /// <summary>
        /// Increases the internal progress indicator
        /// </summary>
        //*****************************************************************************************
        public void IncreaseProgress()
        {
            // Goes through the setter, so stepping from 99 paints 100 once before the reset below.
            Progress += 1;
            if (m_Progress >= 100) {
                // Also goes through the setter, so with zero omitted the loop restarts at 1, not
                // 0. The visible cycle is 1..99, a brief 100, then 1.
                Progress = 0;
            }
        }

        /// <summary>
        /// The flag that allows the progress indicator to be drawn or not
        /// </summary>
        //*****************************************************************************************
        private bool m_ShowProgress = true;

        /// <summary>
        /// Returns whether or not to show the progress number indicator
        /// </summary>
        //*****************************************************************************************
        public bool ShowProgress
        {
            get { return m_ShowProgress; }
            set
            {
                m_ShowProgress = value;
                Refresh();
            }
        }

        /// <summary>
        /// The flag that causes the indicator to omit zero progress as a value
        /// </summary>
        //*****************************************************************************************
        private bool m_OmitZero = true;

        /// <summary>
        /// Gets or sets the flag that determines whether the progress loop can start at zero
        /// </summary>
        //*****************************************************************************************
        public bool AllowZero
        {
            get { return !m_OmitZero; }
            // Stored inverted as m_OmitZero. Changing it does not adjust the current value; it
            // only affects the next set.
            set { m_OmitZero = !value; }
        }

        /// <summary>
        /// The amount of space to give the internal ring the illusion of being a ring
        /// </summary>
        //*****************************************************************************************
        private float m_RingWidth = 10;

        /// <summary>
        /// Gets or sets the amount of ring shown on the control
        /// 
        /// The smaller the ring, the larger it will appear to be
        /// </summary>
        //*****************************************************************************************
        public float RingWidth
        {
            get { return m_RingWidth; }
            set
            {
                // Keep this below half the control's smaller side, because the inner ellipse is
                // inset by this amount on every side.
                m_RingWidth = value;
                Refresh();
            }
        }

        /// <summary>
        /// Refreshes the internal progress indicator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void Timer_Tick(object sender, EventArgs e)
        {
            IncreaseProgress();
            Refresh();
        }

        /// <summary>
        /// Starts the progress indicator by creating a new timer
        /// </summary>
        //*****************************************************************************************
        public void StartSpin()
        {
            m_Timer = new Timer();
            // 50 ms gives 20 ticks a second, so one 1..100 cycle takes about five seconds.
            m_Timer.Interval = 50;
            m_Timer.Tick += new EventHandler(Timer_Tick);
            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Stops the progress indicator, disposes the timer, and sets the reference to null
        /// </summary>
        //*****************************************************************************************
        public void StopSpin()
        {
            // Must follow StartSpin. m_Timer is null otherwise, and this line throws.
            m_Timer.Enabled = false;
            m_Timer.Dispose();
            m_Timer = null;
        }

        /// <summary>
        /// Draws the updated progress indicator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void PaintEvent(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            SolidBrush drawColor = new SolidBrush(ForeColor);
            GraphicsPath path = new GraphicsPath();
            bool skipCloseFigure = false;

            // At 0 and 100 no ring is drawn, only the number.
            if (m_Progress == 0 || m_Progress == 100) {
                skipCloseFigure = true;
            } else if (m_Progress == 50) {
                // At 50 the sweep would be a full 360 degrees, so the ring is drawn as a filled
                // disc with a BackColor disc, inset by RingWidth, on top.
                e.Graphics.FillEllipse(drawColor, 0, 0, Width - 1, Height - 1);
                e.Graphics.FillEllipse(new SolidBrush(BackColor), m_RingWidth, m_RingWidth, Width - 2 * m_RingWidth - 1, Height - 2 * m_RingWidth - 1);
                skipCloseFigure = true;
            } else if (m_Progress < 50) {
                // Below 50 the band sweeps 7.2 degrees per step from angle 0, e.g. 25 gives 180
                // degrees. The inner arc runs back to 0 and the outer arc runs forward, so closing
                // the path forms a filled band.
                path.AddArc(m_RingWidth, m_RingWidth, Width - 2 * m_RingWidth - 1, Height - 2 * m_RingWidth - 1, Convert.ToSingle(0.02 * m_Progress * 360), -Convert.ToSingle(0.02 * m_Progress * 360));
                path.AddArc(0, 0, Width - 1, Height - 1, 0, Convert.ToSingle(0.02 * m_Progress * 360));
            } else if (m_Progress > 50) {
                // Above 50 the band shrinks by the same rule, e.g. 75 gives remaining 25 and a
                // 180-degree band ending at angle 0. The ring therefore fills over 1..50 and
                // empties over 51..99.
                int remaining = 100 - m_Progress;
                path.AddArc(m_RingWidth, m_RingWidth, Width - 2 * m_RingWidth - 1, Height - 2 * m_RingWidth - 1, 0, -Convert.ToSingle(0.02 * remaining * 360));
                path.AddArc(0, 0, Width - 1, Height - 1, -Convert.ToSingle(0.02 * remaining * 360), Convert.ToSingle(0.02 * remaining * 360));
            } else {
                skipCloseFigure = true;
            }

            if (!skipCloseFigure) {
                path.CloseAllFigures();
                e.Graphics.FillPath(drawColor, path);
            }

            // ShowProgress hides only the number; the ring above is still drawn.
            if (!m_ShowProgress)
                return;

            //Draw the numeric progress indicator
            SizeF textSize = e.Graphics.MeasureString(m_Progress.ToString(), Font);
            // Centres the text: x is half the width minus half the text width, and y is worked out
            // the same way.
            e.Graphics.DrawString(m_Progress.ToString(), Font, drawColor, 0.5f * Width - 0.5f * textSize.Width, 0.5f * Height - 0.5f * textSize.Height);
        }

        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Spinner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MonkeySpinner";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintEvent);
            this.ResumeLayout(false);
        }
    }
}
