/*
 * Draws a fixed 14-by-14 round indicator whose color follows the State dependency property. State
 * is registered with AffectsRender, so changing it re-runs OnRender. OnRender picks a color from
 * State and paints a faint dark backdrop and a dark slate core. It then overlays three translucent
 * halo rings and a solid center in that color. MeasureOverride always reports the stored size, so
 * layout never stretches the control.
 */
using System.Windows;
using System.Windows.Media;
using brareTro.Model;

namespace brareTro.Design.UserControls
{
    public class LedControl : FrameworkElement
    {



        /// <summary>
        /// AffectsRender is what makes a new State value redraw the LED; without it the color would
        /// only change on the next unrelated render.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State",
                                        typeof (TriStateEnum),
                                        typeof(LedControl),
                                        new FrameworkPropertyMetadata(TriStateEnum.Off,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Static, so every instance draws its backdrop with one shared brush; each constructor
        /// replaces it with an identical frozen brush.
        /// </summary>
        private static SolidColorBrush _controlBrush;

        private Size mControlSize;


        protected Brush SelectedBrush = Brushes.Transparent;

        protected Pen SelectedPen = new Pen(Brushes.Transparent, 1);


        public LedControl()
        {
            mControlSize = new Size(14, 14);

            _controlBrush = new SolidColorBrush(Color.FromArgb(0x20, 0, 0, 0));
            _controlBrush.Freeze();

            SelectedPen.Freeze();
        }

        public TriStateEnum State
        {
            get { return (TriStateEnum) GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }


        //Draw the control always the same size.
        protected override Size MeasureOverride(Size availableSize)
        {
            return mControlSize;
        }


        protected override void OnRender(DrawingContext dc)
        {
            Color col;

            // Off and any value outside the three lit states fall to default, a fully transparent
            // color, so only the dark core stays visible.
            switch (State)
            {
                case TriStateEnum.Green:
                    col = Color.FromRgb(0, 0xFF, 0);
                    break;
                case TriStateEnum.Yellow:
                    col = Color.FromRgb(0xFF, 0xFF, 0);
                    break;
                case TriStateEnum.Red:
                    col = Color.FromRgb(0xFF, 0, 0);
                    break;
                default:
                    col = Color.FromArgb(0, 0, 0xFF, 0);
                    break;
            }

            double w; //dot width
            double h; //dot height
            w = mControlSize.Width;
            h = mControlSize.Height;

            Point p;
            p = new Point(w/2, h/2);

            dc.DrawEllipse(_controlBrush,
                           null,
                           p,
                           w/2 - 1,
                           h/2 - 1);
            dc.DrawEllipse(Brushes.DarkSlateGray, null, p, w/2 - 3, h/2 - 3);

            Brush br;

            // The halo alpha is one eighth of the color's alpha: a lit state built by FromRgb has
            // alpha 255, giving 31, while Off has alpha 0 and draws nothing.
            br = new SolidColorBrush(Color.FromArgb((byte) (col.A/8), col.R, col.G, col.B));
            br.Freeze();

            // With the 14-pixel size these rings have radii 6, 7 and 8, so the translucent fills
            // stack and the glow gets denser toward the center; the last ring reaches one pixel
            // past the measured size.
            dc.DrawEllipse(br, null, p, w/2 - 1, h/2 - 1);
            dc.DrawEllipse(br, null, p, w/2, h/2);
            dc.DrawEllipse(br, null, p, w/2 + 1, h/2 + 1);

            // The center uses the same radius as the dark slate disk (4 for 14 pixels), so a lit
            // color fully covers the core.
            dc.DrawEllipse(new SolidColorBrush(col), SelectedPen, p, w/2 - 3, h/2 - 3);
        }
    }
}
