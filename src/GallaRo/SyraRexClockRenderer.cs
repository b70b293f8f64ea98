using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Interop;

namespace GallaRo
{
    /// <summary>
    /// Static helpers that paint a clock face centred in an LCDWidth x LCDHeight image. Angles run
    /// clockwise from three o'clock because GDI+ y grows downward.
    /// </summary>
    public class SyraRexClockRenderer
    {
        public static System.Drawing.Brush CreateSolidBrushFromRGB(int r, int g, int b)
        {
            return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(r, g, b));
        }

        /// <summary>
        /// Valid only for 0..3999: larger values overrun the thousands table and negatives give
        /// negative indexes. Zero returns an empty string. Example: 9 gives "" + "" + "" + "IX".
        /// </summary>
        public static string ToRoman(int number)
        {
            string[] thousands = { "", "M", "MM", "MMM" };
            string[] hundreds = { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" };
            string[] tens = { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" };
            string[] ones = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" };

            return thousands[number / 1000] +
                   hundreds[(number % 1000) / 100] +
                   tens[(number % 100) / 10] +
                   ones[number % 10];
        }

        /// <summary>
        /// Each numeral is centred on a circle of clockRadius around the image centre. The Font is
        /// created on every call and disposed at its end.
        /// </summary>
        public static void DrawNumbers(Graphics g, int clockRadius, Brush brush, int fontSize, int LCDWidth = 480, int LCDHeight = 480, bool useRoman = false )
        {
            // Ensure consistent pixel-based drawing
            g.PageUnit = GraphicsUnit.Pixel;
            g.PageScale = 1.0f; // Ensure no scaling interference

            using Font font = new System.Drawing.Font("Poppins", fontSize, System.Drawing.FontStyle.Regular); // Custom font

            int width = LCDWidth;
            int height = LCDHeight;

            for (int i = 1; i <= 12; i++)
            {
                // Subtracting 3 puts 12 at the top: i = 12 gives angle 3*PI/2, straight up on
                // screen, and i = 3 gives 0, to the right.
                double angle = Math.PI / 6 * (i - 3); // Angle for each number (12 positions)
                double radius = clockRadius;

                // Roman numerals are wider than digits, so the measured size below shifts them
                // more to stay centred.
                string number = useRoman ? ToRoman(i) : i.ToString();

                // Measure text size
                SizeF textSize = g.MeasureString(number, font);

                // Calculate position relative to the clock center
                double x = (width / 2) + radius * Math.Cos(angle) - textSize.Width / 2;
                double y = (height / 2) + radius * Math.Sin(angle) - textSize.Height / 2;

                // Draw the number
                g.DrawString(number, font, brush, (float)x, (float)y);
            }
        }

        /// <summary>
        /// Hour ticks are 10 px long and 3 px thick. Minute ticks are 5 px long and 1 px thick and
        /// skip every fifth position so they never overdraw an hour tick.
        /// </summary>
        public static void DrawClockTicks(Graphics g, int clockRadius, Brush brushHour, Brush brushMinute, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            for (int i = 0; i < 12; i++)
            {
                double angle = (Math.PI / 6) * i;
                DrawTick(g, angle, clockRadius - 10, clockRadius, 3, brushHour, width, height);
            }

            for (int i = 0; i < 60; i++)
            {
                if (i % 5 != 0)
                {
                    double angle = (Math.PI / 30) * i;
                    DrawTick(g, angle, clockRadius - 5, clockRadius, 1, brushMinute, width, height);
                }
            }
        }

        /// <summary>
        /// Draws a radial segment from startRadius to endRadius with a Pen made for this tick.
        /// </summary>
        public static void DrawTick(Graphics g, double angle, double startRadius, double endRadius, float thickness, Brush brush, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            // width / 2 is integer division, so an odd width centres half a pixel to the left.
            double xStart = width / 2 + startRadius * Math.Cos(angle);
            double yStart = height / 2 + startRadius * Math.Sin(angle);
            double xEnd = width / 2 + endRadius * Math.Cos(angle);
            double yEnd = height / 2 + endRadius * Math.Sin(angle);
            using Pen pen = new Pen(brush, thickness);
            g.DrawLine(pen, (float)xStart, (float)yStart, (float)xEnd, (float)yEnd);
        }

        /// <summary>
        /// A negative radius gives a negative size and nothing visible is drawn.
        /// </summary>
        public static void DrawCenterCircle(Graphics g, int radius, Brush brush, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            g.FillEllipse(brush, width / 2 - radius, height / 2 - radius, radius * 2, radius * 2);
        }

        /// <summary>
        /// The clock reads the local time itself, so the hands always show DateTime.Now. A non-zero
        /// nERP omits the second hand. Hands are drawn hour, minute, second, so later hands paint
        /// over earlier ones.
        /// </summary>
        public static void DrawClockHands(Graphics g, int lenH, Brush brushH, int lenM, Brush brushM, int lenS, Brush brushS, int LCDWidth = 480, int LCDHeight = 480, int baseExtension = 0, int nERP = 0)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            DateTime now = DateTime.Now;
            // The hour hand moves smoothly: at 3:30:00 the fraction is (3 + 0.5) / 12 = 0.2917.
            double hourFraction = ((now.Hour % 12) + now.Minute / 60.0 + now.Second / 3600.0) / 12;
            // Images narrower than 480 px get half-width hour and minute hands.
            if (width < 480)
                DrawTaperedHand(g, hourFraction, lenH, brushH, 3, 1, width, height, baseExtension);
            else
                DrawTaperedHand(g, hourFraction, lenH, brushH, 6, 1, width, height, baseExtension);

            // The minute hand jumps once per minute because seconds are not added in.
            double minuteFraction = now.Minute / 60.0;
            if (width < 480)
            DrawTaperedHand(g, minuteFraction, lenM, brushM, 2, 1, width, height, baseExtension);
            else
                DrawTaperedHand(g, minuteFraction, lenM, brushM, 4, 1, width, height, baseExtension);

            if (nERP == 0)
            {
                double secondFraction = now.Second / 60.0;
                DrawTaperedHand(g, secondFraction, lenS, brushS, 3, 1, width, height, baseExtension);
            }


        }

        /// <summary>
        /// Fills a six-point polygon: a stub of baseExtension px behind the centre, the wide base
        /// at the centre, then the narrow tip at length px.
        /// </summary>
        public static void DrawTaperedHand(Graphics g, double fraction, int length, Brush brush, int startWidth, int endWidth, int LCDWidth = 480, int LCDHeight = 480, int baseExtension = 0)
        {
            int centerX = LCDWidth / 2;
            int centerY = LCDHeight / 2;   

            // fraction 0 maps to -PI/2, which points up on screen. Example: fraction 0.25 gives 0,
            // pointing right.
            double angle = (fraction * 2 * Math.PI) - (Math.PI / 2);


            PointF[] points = new PointF[6]; // Six points: extended base, tip and back to the base

            // Calculate perpendicular width offsets
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);

            // Fixed end point, but different widths at start
            PointF endPoint = new PointF(centerX + (float)(length * Math.Cos(angle)), centerY + (float)(length * Math.Sin(angle)));

            // These give the point baseExtension px behind the centre. Adding them below moves the
            // base back past the centre, so a positive extension gives a tail.
            float dynamicBaseX = (float)(baseExtension * Math.Cos(angle + Math.PI)); // Opposite of tip direction
            float dynamicBaseY = (float)(baseExtension * Math.Sin(angle + Math.PI));

            // Base (wider end)
            points[0] = new PointF(centerX - sin * startWidth + dynamicBaseX, centerY + cos * startWidth + dynamicBaseY); // Left base
            points[1] = new PointF(centerX + sin * startWidth + dynamicBaseX, centerY - cos * startWidth + dynamicBaseY); // Right base
            // points[2] and points[5] return to the centre width, so the tail and the hand share
            // one outline. With baseExtension 0, points 0/5 and 1/2 coincide.
            points[2] = new PointF(centerX + sin * startWidth, centerY - cos * startWidth);

            // Tip (thinner at the end)
            points[3] = new PointF(endPoint.X + sin * endWidth, endPoint.Y - cos * endWidth); // Right tip
            points[4] = new PointF(endPoint.X - sin * endWidth, endPoint.Y + cos * endWidth); // Left tip
            points[5] = new PointF(centerX - sin * startWidth, centerY + cos * startWidth);

            // Draw filled polygon
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(points);
                g.FillPath(brush, path);
            }
        }
    }







}
