/*
 * Static GDI+ helpers that draw an analog clock face centred on an image of LCDWidth by LCDHeight
 * pixels: ticks, numerals, a centre disc and hands for the current local time. Each position is a
 * polar point around (width / 2, height / 2), and because screen y grows downward, rising angles
 * turn clockwise. DrawClockHands reads the clock and builds each hand as a filled polygon through
 * DrawTaperedHand. The caller owns the Graphics and brushes, while fonts, pens and paths live only
 * within one call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GallaRo
{
    /// <summary>
    /// Same drawing helpers as SyraRexClockRenderer, without the PageUnit and PageScale reset in
    /// DrawNumbers.
    /// </summary>
    public class SyraRexClockRenderer2
    {
        /// <summary>
        /// Returns a new brush that the caller disposes. Each component must be 0 to 255, or
        /// Color.FromArgb throws ArgumentException.
        /// </summary>
        public static System.Drawing.Brush CreateSolidBrushFromRGB(int r, int g, int b)
        {
            return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(r, g, b));
        }

        /// <summary>
        /// Each decimal digit picks a table entry, so 12 gives "X" plus "II". Only 1 to 3999 work,
        /// because negative numbers or 4000 and up index outside a table and throw.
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
        /// Passing useRoman selects this overload. A call with exactly six arguments binds to the
        /// one below, because C# prefers the candidate that needs no default argument.
        /// </summary>
        public static void DrawNumbers(Graphics g, int clockRadius, Brush brush, int fontSize, int LCDWidth = 480, int LCDHeight = 480, bool useRoman = false)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            using Font font = new System.Drawing.Font("Poppins", fontSize, System.Drawing.FontStyle.Regular); // Custom font

            for (int i = 1; i <= 12; i++)
            {
                // Subtracting 3 puts numeral 3 at angle 0, on the right. Numeral 12 lands at 3π/2,
                // where sin is -1, straight above the centre.
                double angle = Math.PI / 6 * (i - 3);
                double radius = clockRadius;
                string number = useRoman ? ToRoman(i) : i.ToString();
                SizeF textSize = g.MeasureString(number, font);
                // Subtracting half the measured text size centres the string on the circle point.
                // width / 2 is integer division, so a width of 481 still centres at 240.
                double x = width / 2 + radius * Math.Cos(angle) - textSize.Width / 2;
                double y = height / 2 + radius * Math.Sin(angle) - textSize.Height / 2;
                g.DrawString(number, font, brush, (float)x, (float)y);
            }
        }


        public static void DrawNumbers(Graphics g, int clockRadius, Brush brush, int fontSize, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            using Font font = new System.Drawing.Font("Poppins", fontSize, System.Drawing.FontStyle.Regular); // Custom font

            for (int i = 1; i <= 12; i++)
            {
                double angle = Math.PI / 6 * (i - 3);
                double radius = clockRadius;
                string number = i.ToString();
                SizeF textSize = g.MeasureString(number, font);
                double x = width / 2 + radius * Math.Cos(angle) - textSize.Width / 2;
                double y = height / 2 + radius * Math.Sin(angle) - textSize.Height / 2;
                g.DrawString(number, font, brush, (float)x, (float)y);
            }
        }

        /// <summary>
        /// Twelve 3 px hour ticks run 10 px inward from clockRadius. Thin 5 px minute ticks,
        /// skipping every fifth position, fill the remaining 48.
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
        /// The Pen is made for this tick and disposed after it.
        /// </summary>
        public static void DrawTick(Graphics g, double angle, double startRadius, double endRadius, float thickness, Brush brush, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            double xStart = width / 2 + startRadius * Math.Cos(angle);
            double yStart = height / 2 + startRadius * Math.Sin(angle);
            double xEnd = width / 2 + endRadius * Math.Cos(angle);
            double yEnd = height / 2 + endRadius * Math.Sin(angle);
            using Pen pen = new Pen(brush, thickness);
            g.DrawLine(pen, (float)xStart, (float)yStart, (float)xEnd, (float)yEnd);
        }

        public static void DrawCenterCircle(Graphics g, int radius, Brush brush, int LCDWidth = 480, int LCDHeight = 480)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            // Example: radius 8 on a 480 image gives a 16 by 16 bounding box at (232, 232).
            g.FillEllipse(brush, width / 2 - radius, height / 2 - radius, radius * 2, radius * 2);
        }

        public static void DrawClockHands(Graphics g, int lenH, Brush brushH, int lenM, Brush brushM, int lenS, Brush brushS, int LCDWidth = 480, int LCDHeight = 480, int baseExtension = 0, int nERP = 0)
        {
            int width = LCDWidth;
            int height = LCDHeight;

            DateTime now = DateTime.Now;
            // Hours use a 12-hour dial and include minutes and seconds, so 15:30:00 gives (3 +
            // 0.5) / 12, about 0.29, halfway between 3 and 4.
            double hourFraction = ((now.Hour % 12) + now.Minute / 60.0 + now.Second / 3600.0) / 12;

            // Images narrower than 480 get half-width hand bases: 3 instead of 6 for hours, 2
            // instead of 4 for minutes.
            if (width < 480)
            {
                // Nine arguments select the six-point DrawTaperedHand overload below, so
                // baseExtension applies to every hand.
                DrawTaperedHand(g, hourFraction, lenH, brushH, 3, 1, width, height, baseExtension);
            }
            else
            {
                DrawTaperedHand(g, hourFraction, lenH, brushH, 6, 1, width, height, baseExtension);
            }
            // Only whole minutes count, so the minute hand moves in one-minute steps.
            double minuteFraction = now.Minute / 60.0;
            if (width < 480)
            {
                DrawTaperedHand(g, minuteFraction, lenM, brushM, 2, 1, width, height, baseExtension);
            }
            else
            {
                DrawTaperedHand(g, minuteFraction, lenM, brushM, 4, 1, width, height, baseExtension);
            }

            // Any nERP other than 0 leaves out the second hand.
            if (nERP == 0)
            {
                double secondFraction = now.Second / 60.0;
                DrawTaperedHand(g, secondFraction, lenS, brushS, 3, 1, width, height, baseExtension);
            }

        }

        /// <summary>
        /// Four-point hand: the base corners lie startWidth either side of the centre, and the tip
        /// corners lie endWidth either side of the end point. A call with exactly eight arguments
        /// binds here, not to the overload with baseExtension.
        /// </summary>
        public static void DrawTaperedHand(Graphics g, double fraction, int length, Brush brush, int startWidth, int endWidth, int LCDWidth = 480, int LCDHeight = 480 )
        {
            int centerX = LCDWidth / 2;
            int centerY = LCDHeight / 2;

            // Fraction 0 gives -π/2, pointing up to 12. Fraction 0.25 gives 0, pointing right to
            // 3.
            double angle = (fraction * 2 * Math.PI) - (Math.PI / 2);

            PointF endPoint = new PointF(centerX + (float)(length * Math.Cos(angle)), centerY + (float)(length * Math.Sin(angle)));
            PointF[] points = new PointF[4]; // Four points: base left, base right, tip right, tip left

            // Calculate perpendicular width offsets
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);

            // Base (wider end)
            points[0] = new PointF(centerX - sin * startWidth, centerY + cos * startWidth); // Left base
            // (-sin, cos) is perpendicular to the hand. Example: fraction 0, centre (240, 240) and
            // startWidth 6 give base corners (246, 240) and (234, 240), and length 100 with
            // endWidth 1 gives tip corners (239, 140) and (241, 140).
            points[1] = new PointF(centerX + sin * startWidth, centerY - cos * startWidth); // Right base

            // Tip (thinner at the end)
            points[2] = new PointF(endPoint.X + sin * endWidth, endPoint.Y - cos * endWidth); // Right tip
            points[3] = new PointF(endPoint.X - sin * endWidth, endPoint.Y + cos * endWidth); // Left tip

            // Draw filled polygon
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(points);
                g.FillPath(brush, path);
            }
        }


        /// <summary>
        /// Corners 0 and 1 are the base corners moved baseExtension px behind the centre, and
        /// corners 2 and 5 are the same corners at the centre. A positive extension therefore adds
        /// a tail of base width behind the tapered blade, and with 0 the shape matches the
        /// four-point hand.
        /// </summary>
        public static void DrawTaperedHand(Graphics g, double fraction, int length, Brush brush, int startWidth, int endWidth, int LCDWidth = 480, int LCDHeight=480, int baseExtension = 0)
        {
            int centerX = LCDWidth / 2;
            int centerY = LCDHeight / 2;

            double angle = (fraction * 2 * Math.PI) - (Math.PI / 2);


            PointF[] points = new PointF[6]; // Six points: extended base, tip and back to the base

            // Calculate perpendicular width offsets
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);

            // Fixed end point, but different widths at start
            PointF endPoint = new PointF(centerX + (float)(length * Math.Cos(angle)), centerY + (float)(length * Math.Sin(angle)));

            // Adding this offset to the base moves it backward past the centre by baseExtension px.
            float dynamicBaseX = (float)(baseExtension * Math.Cos(angle + Math.PI)); // Opposite of tip direction
            // Example: fraction 0 and extension 20 give an offset of (0, 20), putting the tail end
            // 20 px below the centre.
            float dynamicBaseY = (float)(baseExtension * Math.Sin(angle + Math.PI));

            // Base (wider end)
            points[0] = new PointF(centerX - sin * startWidth + dynamicBaseX, centerY + cos * startWidth + dynamicBaseY); // Left base
            points[1] = new PointF(centerX + sin * startWidth + dynamicBaseX, centerY - cos * startWidth + dynamicBaseY); // Right base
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
