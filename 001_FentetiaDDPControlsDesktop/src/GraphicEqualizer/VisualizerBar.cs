/*
 * Draws one level column as blue, yellow and red rectangles in a column of a Grid supplied by the
 * caller, where the code expects 48 rows counted from the top. Incoming values and the yellow and
 * red marks are percentages scaled to 0..48 rows, and each segment is placed by row and row span.
 * In sales-demo mode it shows 48 single-row ticks instead. Nothing shows until TurnOnOff(true),
 * and turning off hides the three rectangles at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    public class VisualizerBar
    {
        private double yellowMark;
        private double redMark;
        private double barValue;

        public Rectangle[] ticks;

        public Rectangle BlueBar { get; set; }

        public Rectangle YellowBar { get; set; }

        public Rectangle RedBar { get; set; }

        public double YellowMark
        {
            get { return yellowMark; }
            set
            {
                // Stored in rows, so a percentage of 50 becomes 24.
                yellowMark = value * 48 / 100;
            }
        }

        public double RedMark
        {
            get { return redMark; }
            set
            {
                redMark = value * 48 / 100;
            }
        }


        public bool IsSalesDemo { get; set; }

        public VisualizerBar(GraphicEQ graphicEQ, int columnIndex, Grid grid)
        {
            Column = columnIndex;
            Grid = grid;

            GraphicEQ = graphicEQ;

            // All three rectangles start hidden and stay hidden until a value arrives while on.
            BlueBar = new Rectangle { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Visibility = Visibility.Hidden };
            YellowBar = new Rectangle() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Visibility = Visibility.Hidden };
            RedBar = new Rectangle() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Visibility = Visibility.Hidden };

            YellowBar.Fill = GraphicEQ.YellowBrush;
            RedBar.Fill = GraphicEQ.RedBrush;

            BlueBar.SetValue(Grid.ColumnProperty, columnIndex);
            YellowBar.SetValue(Grid.ColumnProperty, columnIndex);
            RedBar.SetValue(Grid.ColumnProperty, columnIndex);

            Grid.Children.Add(BlueBar);
            Grid.Children.Add(YellowBar);
            Grid.Children.Add(RedBar);

            // BlueBrush is the same brush object as BlueBar's fill, so changing its gradient
            // restyles the bar.
            BlueBrush = GraphicEQ.BlueBrush;
            BlueBar.Fill = BlueBrush;

            BlueBar.Opacity = 0.8;
            YellowBar.Opacity = 0.8;
            RedBar.Opacity = 0.8;
        }

        public Brush BlueBrush { get; set; }

        internal void SetVisualizationValue(double value)
        {
            // Converts percent to rows, then clamps: 150 becomes 72 and is cut to 48.
            value = value*48/100;

            if (value < 0) value = 0;
            if (value > 48) value = 48;

            if (IsSalesDemo) SetVisualizationValueOnTicks((int) value);
            else
            {
                barValue = value;

                int blueValue = 0;
                int redValue = 0;
                int yellowValue = 0;
                // Segment sizes are truncated to whole rows. With marks at 24 and 36 and value
                // 40.5, red is 4, yellow is 12 and blue is 24.
                blueValue = (int)value;

                if (barValue > RedMark)
                {
                    redValue = (int)(barValue - RedMark);
                    yellowValue = (int)(RedMark - YellowMark);
                    blueValue = (int)YellowMark;
                }
                else if (barValue > YellowMark)
                {
                    yellowValue = (int)(barValue - YellowMark);
                    blueValue = (int)YellowMark;
                }
                
                if (BlueBrush is LinearGradientBrush)
                    (BlueBrush as LinearGradientBrush).StartPoint = new Point(0, 1 - 48.0 / ((double)blueValue));

                // Red sits on the red mark, yellow on the yellow mark, and blue grows from the
                // bottom.
                SetSpans(RedBar, (int)RedMark, redValue);
                SetSpans(YellowBar, (int)YellowMark, yellowValue);
                SetSpans(BlueBar, 0, blueValue);
            }
        }

        /// <summary>
        /// Shows the ticks whose row index is at least 48 - value. Value 10 shows rows 38 to 47.
        /// Ticks are created on first use.
        /// </summary>
        private void SetVisualizationValueOnTicks(int value)
        {
            if (ticks == null) InitializeTicks();

            for (int i = 0; i < 48; i++)
            {
                // Ticks outside the range, and every tick while off, are collapsed.
                ticks[i].Visibility = (48 - value <= i && isOn)
                                          ? ((i < YellowMark) ? Visibility.Visible : ((i < RedMark) ? Visibility.Visible : Visibility.Visible))
                                          : Visibility.Collapsed;
            }
        }

        private void InitializeTicks()
        {
            ticks = new Rectangle[48];
            for (int i = 0; i < 48; i++)
            {
                ticks[i] = new Rectangle {HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch};
                ticks[i].SetValue(Grid.RowProperty, i);
                ticks[i].SetValue(Grid.ColumnProperty, Column);
                ticks[i].Margin = new Thickness(1,1,1,1);
                ticks[i].Fill = GraphicEQ.BlueBrush;
                Grid.Children.Add(ticks[i]);
            }
        }

        /// <summary>
        /// Rows count from the top, so the segment's top row is 48 minus its upper edge: bottom 36
        /// with span 4 gives row 8, covering rows 8 to 11. An empty span or the off state hides it.
        /// </summary>
        private void SetSpans(Rectangle rectangle, int bottom, int span)
        {
            if (span > 0 && isOn)
            {
                rectangle.SetValue(Grid.RowProperty, 48 - (bottom + span));
                rectangle.SetValue(Grid.RowSpanProperty, span);
                rectangle.Visibility = Visibility.Visible;
            }
            else rectangle.Visibility = Visibility.Hidden;
        }

        bool isOn;

        public GraphicEQ GraphicEQ { get; set; }

        public int Column { get; set; }

        public Grid Grid { get; set; }

        /// <summary>
        /// Turning on does not show anything by itself, and ticks are left as they are; everything
        /// updates on the next value.
        /// </summary>
        public void TurnOnOff(bool p)
        {
            isOn = p;

            if (p == false)
            {
                BlueBar.Visibility = Visibility.Hidden;
                YellowBar.Visibility = Visibility.Hidden;
                RedBar.Visibility = Visibility.Hidden;
            }
        }
    }
}
