using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.UI.Controls;
using System.Linq;
using Rhino.UI;
using Eto.Drawing;
using System.Text.RegularExpressions;

namespace Commands.UI.DocumentProperties
{
      internal class LineTypeItem : ViewModel
      {
        string m_name;
        public string Name
        {
          get
          {
            return m_name;
          }
          set
          {
            //Get rid of commas
            if (!string.IsNullOrEmpty(value))
            {
              // Commas are removed because the pattern text uses commas as separators; the result
              // is also trimmed. Null or empty input is stored unchanged.
              m_name = value.Replace(",", "").Trim();
            }
            else
              m_name = value; 
          }
        }
        public string Pattern { get; set; }
        public string OriginalPattern { get; set; }
        public Linetype LineType { get; set; }
        public bool PatternBoxEnabled { get; set; }
        public bool IsMillimeter { get; set; }
        public bool ConvertRequired { get; set; }
        public int LineTypeIndex { get; set; }
        public bool Import { get; set; }
        public bool NewLinetype { get; set; }
        public bool CanDelete
        {
          get;
          set;
        } 
      }

      /// <summary>
      /// Draws a preview of a linetype's dash pattern, repeating the segments left to right across
      /// the control.
      /// </summary>
      internal class DrawLineType: Drawable
      {
        public DrawLineType(LineTypeItem lti)
        {
          LinetypeItem = lti;
          Invalidate();
        }
        LineTypeItem LinetypeItem {get;}
        protected override void OnPaint(PaintEventArgs e)
        {
          if (LinetypeItem == null)
            return;

          var color = SystemColors.ControlText;
          var graphics = e.Graphics;
          RectangleF bounds = graphics.ClipBounds;
          var logicalPixelSize = ParentWindow?.LogicalPixelSize ?? 1.0f;
          
          //Draw the border box
          Eto.Drawing.Rectangle r = new Eto.Drawing.Rectangle(bounds);
          // The border is shrunk by one logical pixel so its right and bottom edges fall inside
          // the clip area.
          r.Width = r.Width - (int)logicalPixelSize;
          r.Height = r.Height - (int)logicalPixelSize;
          graphics.FillRectangle(Colors.White, bounds);
          graphics.DrawRectangle(color, r);
          // Lengths not in millimetres are treated as inches and multiplied by 25.4, so a 0.5
          // segment becomes 12.7 before scaling to pixels.
          double scale = LinetypeItem.IsMillimeter ? 1.0 : 25.4;
          
          //Paint the pattern
          int left = System.Convert.ToInt16(4 * logicalPixelSize); //left offset a little
          int dotsize = System.Convert.ToInt16(logicalPixelSize); //dot line length
          int right = System.Convert.ToInt16(bounds.Width - left); //right offset
          // With 1.0 pixels per point this is 6 pixels per unit, so a 12.7 segment becomes about
          // 76 pixels wide.
          double pixelsPerUnit = 6 * graphics.PixelsPerPoint; //should scale with resolution
          int middle = (int)bounds.Height/2;
          int i;
          //Split Pattern
          string s = Regex.Replace(LinetypeItem.Pattern, @"[^\d,.]", "");
          List<string> patternarray = s.Split(',').ToList();
          int length = patternarray.Count;
          int start = System.Convert.ToInt16(bounds.X + left);
          // A pattern with zero or one segment has nothing to alternate, so it is drawn as a
          // single solid line across the box.
          if (length <= 1)
          {
            //DRAW LINE!
            graphics.DrawLine(new Pen(color, (int)logicalPixelSize), new Eto.Drawing.PointF(start, middle), new Eto.Drawing.PointF(right, middle));          
          }
          else
          {
            // The outer loop repeats the pattern until it reaches the right edge, capped at 250
            // passes so an all-unparsable pattern, which never advances start, still ends.
            for (i = 0; i < 250 && start < right; i++)
            {
              for (int j = 0; start < right && j < length; j++)
              {
                if (start >= right)
                  break;
                bool success = double.TryParse(patternarray[j].Trim(), out double item);
                if (success)
                {
                  item = item * scale;
                  double twidth = pixelsPerUnit * item;

              //Eliminate division by zero
              if (Math.Abs(item) <= 0)
                twidth = 1.0;
              int width = (int)twidth;

              //Line cannot be less than the original width
              if ((int)twidth < dotsize)
                width = width + dotsize;
              // A single segment is never wider than the right limit; start + width may still pass
              // it, and the loop stops on the next check.
              if (width >= right)
                width = right;

              //Paint if the list input is even
              if (j % 2 == 0)
              {
                //DRAW LINE!
                graphics.DrawLine(new Pen(color, (int)logicalPixelSize), new Eto.Drawing.PointF(start, middle), new Eto.Drawing.PointF((float)(start + width), middle));
              }
              start = start + width;
            }
          }
        }
          }
          return;
        }

    }
}
