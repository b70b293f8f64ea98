/*
 * Paints clock-face parts from the two renderers onto a 480x480 black bitmap and checks the result
 * by sampling pixels and through Measure, which counts non-black pixels and finds the farthest
 * from the centre (240, 240). The samples show that a hand at 0.25 lies to the right along the
 * centre row.
 */
using System;
using System.Drawing;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class ClockRendererTests
    {
        private const int Size = 480;
        private const int Centre = Size / 2;

        /// <summary>
        /// Every drawing starts from a bitmap cleared to black, so any non-black pixel was painted
        /// by draw; the caller disposes the returned bitmap.
        /// </summary>
        private static Bitmap Paint(Action<Graphics> draw)
        {
            Bitmap bitmap = new Bitmap(Size, Size);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Black);
                draw(g);
            }
            return bitmap;
        }

        private static bool Painted(Bitmap bitmap, int x, int y)
        {
            // Any colour other than pure black, faint edge pixels included, counts as painted.
            return bitmap.GetPixel(x, y).ToArgb() != Color.Black.ToArgb();
        }

        /// <summary>
        /// Counts the painted pixels, and the farthest one's distance from the centre.
        /// </summary>
        private static (int count, double reach) Measure(Bitmap bitmap)
        {
            int count = 0;
            double reach = 0;
            for (int y = 0; y < Size; y++)
            {
                for (int x = 0; x < Size; x++)
                {
                    if (Painted(bitmap, x, y))
                    {
                        count++;
                        // Distance from the centre pixel; for example, a pixel at (440, 240) gives
                        // 200.
                        reach = Math.Max(reach, Math.Sqrt((x - Centre) * (x - Centre) + (y - Centre) * (y - Centre)));
                    }
                }
            }
            return (count, reach);
        }

        [Fact]
        public void HandAtThreeOClock_PaintsItsFullWidth()
        {
            // One renderer is called with a base extension of 0, the other both without that
            // argument and with 0; all three must paint the same shape.
            Action<Graphics>[] hands =
            {
                g => SyraRexClockRenderer.DrawTaperedHand(g, 0.25, 200, Brushes.White, 6, 2, Size, Size, 0),
                g => SyraRexClockRenderer2.DrawTaperedHand(g, 0.25, 200, Brushes.White, 6, 2, Size, Size),
                g => SyraRexClockRenderer2.DrawTaperedHand(g, 0.25, 200, Brushes.White, 6, 2, Size, Size, 0),
            };
            foreach (Action<Graphics> hand in hands)
            {
                using (Bitmap bitmap = Paint(hand))
                {
                    // Halfway along, the hand is about 4 px to each side of its axis.
                    Assert.True(Painted(bitmap, Centre + 100, Centre - 3));
                    Assert.True(Painted(bitmap, Centre + 100, Centre + 3));
                    // With no base extension, nothing is painted behind the centre.
                    Assert.False(Painted(bitmap, Centre - 10, Centre));
                    // 200 px long, 12 px wide at the centre and 4 at the tip: about 1600 px.
                    Assert.InRange(Measure(bitmap).count, 1500, 2000);
                }
            }
        }

        [Fact]
        public void HandWithBaseExtension_PaintsATailBehindTheCentre()
        {
            // The same hand with a base extension of 20, for both renderers.
            Action<Graphics>[] hands =
            {
                g => SyraRexClockRenderer.DrawTaperedHand(g, 0.25, 200, Brushes.White, 6, 2, Size, Size, 20),
                g => SyraRexClockRenderer2.DrawTaperedHand(g, 0.25, 200, Brushes.White, 6, 2, Size, Size, 20),
            };
            foreach (Action<Graphics> hand in hands)
            {
                using (Bitmap bitmap = Paint(hand))
                {
                    // The tail runs 20 px to the left of the centre, the blade 200 px to the right.
                    Assert.True(Painted(bitmap, Centre - 10, Centre));
                    Assert.True(Painted(bitmap, Centre - 18, Centre + 3));
                    // 25 px to the left is past the 20 px tail, so it stays black.
                    Assert.False(Painted(bitmap, Centre - 25, Centre));
                    Assert.True(Painted(bitmap, Centre + 100, Centre + 3));
                }
            }
        }

        [Fact]
        public void TicksNumbersAndCentre_PaintInsideTheFace()
        {
            using (Bitmap ticks = Paint(g => SyraRexClockRenderer.DrawClockTicks(g, 200, Brushes.White, Brushes.Gray, Size, Size)))
            using (Bitmap arabic = Paint(g => SyraRexClockRenderer.DrawNumbers(g, 170, Brushes.White, 20, Size, Size, false)))
            using (Bitmap roman = Paint(g => SyraRexClockRenderer.DrawNumbers(g, 170, Brushes.White, 20, Size, Size, true)))
            using (Bitmap centre = Paint(g => SyraRexClockRenderer.DrawCenterCircle(g, 10, Brushes.White, Size, Size)))
            {
                (int count, double reach) t = Measure(ticks);
                // Ticks at radius 200 must all lie within 202 px of the centre, allowing for line
                // width, and must reach 195 px straight up and straight to the right.
                Assert.True(t.count > 200 && t.reach <= 202);
                Assert.True(Painted(ticks, Centre, Centre - 195) && Painted(ticks, Centre + 195, Centre));

                (int count, double reach) a = Measure(arabic);
                (int count, double reach) r = Measure(roman);
                // Numbers at radius 170 and size 20 must stay inside 200 px as Arabic; Roman
                // numerals paint more pixels and may reach 210.
                Assert.True(a.count > 200 && a.reach < 200);
                Assert.True(r.count > a.count && r.reach < 210);

                (int count, double reach) c = Measure(centre);
                // A circle of radius 10 covers about 3.14 * 100, roughly 314 px, hence the 280 to
                // 360 range and a reach of at most 11.
                Assert.InRange(c.count, 280, 360);
                Assert.True(c.reach <= 11);
            }
        }
    }
}
