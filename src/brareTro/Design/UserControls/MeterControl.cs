/*
 * Draws a vertical level meter in two layers: a fixed colour gradient fills the clipped area, and
 * a mask bitmap drawn over it darkens everything above the current Level, leaving a two-row gap at
 * the peak line. Each registered property is marked AffectsRender, so changing Level, Peak or the
 * range triggers OnRender. OnRender draws the layers and then rewrites the mask pixels through
 * Update. For each row, GetColor uses GetPosition to map Level and Peak into the
 * MinimumValue..MaximumValue range, turns those fractions into row indices, and picks that row's
 * pixel colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace brareTro.Design.UserControls
{
    public class MeterControl : FrameworkElement
    {
        /// <summary>
        /// Level and Peak default to -40, the same as the default MinimumValue, so both rows land
        /// at index 111, just past the last row: the meter starts fully masked with no visible peak
        /// gap.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(double), typeof(MeterControl),
                new FrameworkPropertyMetadata(-40.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty PeakProperty =
            DependencyProperty.Register("Peak", typeof(double), typeof(MeterControl),
                new FrameworkPropertyMetadata(-40.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(double), typeof(MeterControl),
                new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue", typeof(double), typeof(MeterControl),
                new FrameworkPropertyMetadata(-40.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Shared by all instances and reassigned by each constructor. It is frozen there, so it
        /// can no longer be modified.
        /// </summary>
        static LinearGradientBrush _controlBrush;
        protected Brush SelectedBrush = Brushes.Transparent;
        /// <summary>
        /// Frozen in the constructor, so a derived class must assign a new pen rather than change
        /// this one.
        /// </summary>
        protected Pen SelectedPen = new Pen(Brushes.Transparent, 1);

        /// <summary>
        /// The bitmap is 32x111 pixels, four smaller each way than the 36x115 area it is stretched
        /// over when drawn.
        /// </summary>
        readonly WriteableBitmap mBitmap;

        Size mControlSize;

        public MeterControl()
        {
            // This fixed size is used for all drawing instead of the element's actual layout size.
            mControlSize = new Size(36, 115);

            _controlBrush = new LinearGradientBrush(
                new GradientStopCollection
                    {
                        new GradientStop(Color.FromRgb(0xFF, 0xBA, 0x01), 0),
                        new GradientStop(Color.FromRgb(0xFF, 0xEA, 0x00), .14),
                        new GradientStop(Color.FromRgb(0x00, 0xFF, 0x18), .33),
                        new GradientStop(Color.FromRgb(0x03, 0xFF, 0xEA), .44),
                        new GradientStop(Color.FromRgb(0x00, 0x1E, 0xFF), 1)
                    },
                90);
            _controlBrush.Freeze();
            SelectedPen.Freeze();

            mBitmap = new WriteableBitmap(32, 111, 72, 72, PixelFormats.Bgra32, null);
        }

        public virtual double Level
        {
            get { return (double)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        public virtual double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public virtual double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public virtual double Peak
        {
            get { return (double)GetValue(PeakProperty); }
            set { SetValue(PeakProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The gradient is inset 2 pixels on each side. The rounded clip with 3-pixel radii
            // also trims the mask image drawn next, which itself spans the full 36-pixel width.
            Rect rect = new Rect(2, 0, mControlSize.Width - 4, mControlSize.Height);
            dc.PushClip(new RectangleGeometry(rect, 3, 3));

            // draw meter
            dc.DrawRectangle(_controlBrush, null, rect);
            dc.DrawImage(mBitmap, new Rect(new Point(0, 0), mControlSize));
            dc.Pop();

            // draw selection square
            dc.DrawRectangle(SelectedBrush, SelectedPen, new Rect(new Point(0, 0), mControlSize));

            Update();
        }

        unsafe void Update()
        {
            try
            {
                // Lock gives exclusive access to the back buffer. The finally block makes sure
                // Unlock runs even if a write throws.
                mBitmap.Lock();

                uint* buffer = (uint*)mBitmap.BackBuffer.ToPointer();

                for (int y = 0; y < mBitmap.PixelHeight; y++)
                {
                    SetBitmapLine(buffer, y, GetColor(y));
                }

                // Marks the whole bitmap as changed, so WPF copies the new back buffer on Unlock.
                mBitmap.AddDirtyRect(new Int32Rect(0, 0, mBitmap.PixelWidth, mBitmap.PixelHeight));
            }
            finally
            {
                mBitmap.Unlock();
            }
        }

        uint GetColor(int line)
        {
            int controlHeight = mBitmap.PixelHeight;

            float p1 = (float)GetPosition(Level);
            float p2 = (float)GetPosition(Math.Max(Level, Peak));

            // Rows count from the top, so the fraction is inverted and rounded to the nearest row.
            // Example with the default range -40..12: Level -14 gives (-14+40)/52 = 0.5, and row
            // (0.5*111)+0.5 = 56.
            int pos1 = (int)(((1.0 - p1) * controlHeight) + 0.5);
            int pos2 = (int)(((1.0 - p2) * controlHeight) + 0.5);

            // The peak marker is two transparent rows. With Peak 0 the fraction is 40/52 ≈ 0.769,
            // so pos2 is 26 and rows 26 and 27 stay clear. A Peak below Level is lifted to Level
            // by Math.Max.
            if (line == pos2 || line == pos2 + 1)
                return 0x00000000;

            // Rows at or below the level row are fully transparent, showing the gradient. A Level
            // above MaximumValue gives a negative pos1, which clears every row; a Level below
            // MinimumValue puts pos1 past the last row, which masks every row.
            if (line >= pos1)
                return 0x00000000;

            // Rows above the level get partly opaque black (alpha 0xBB in the top byte of a Bgra32
            // pixel), which dims the gradient beneath.
            return 0xBB000000;
        }

        unsafe void SetBitmapLine(uint* buffer, int lineIndex, uint color)
        {
            // BackBufferStride is in bytes, and each Bgra32 pixel is one 4-byte uint, so dividing
            // by 4 gives the row length in pixels. This can exceed PixelWidth because of padding.
            int stride = mBitmap.BackBufferStride / 4;
            int endX = mBitmap.PixelWidth;

            for (int x = 0; x < endX; x++)
            {
                buffer[(lineIndex * stride) + x] = color;
            }
        }

        double GetPosition(double value)
        {
            double range = MaximumValue - MinimumValue;
            // Returns 0 at MinimumValue and 1 at MaximumValue. Values outside the range give
            // fractions below 0 or above 1, which are not clamped.
            return (value - MinimumValue) / range;
        }
    }
}
