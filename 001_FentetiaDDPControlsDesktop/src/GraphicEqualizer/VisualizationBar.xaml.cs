/*
 * Draws one spectrum column with a marked scale and a level split into blue, yellow and red
 * segments at YellowLevel and RedLevel, each snapped down to whole marks. Marks are redrawn on
 * size changes and whenever the mark count is set. GraphicEQ and VerticalMarks must be set before
 * values arrive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    public sealed partial class VisualizationBar : UserControl
    {
        public int VerticalMarks { get; private set; }

        public double YellowLevel { get; set; }
        public double RedLevel { get; set; }

        public GraphicEQ GraphicEQ { get; set; }

        public VisualizationBar()
        {
            InitializeComponent();

            SizeChanged += (s, e) =>
            {
                RebuildVerticalMarks();
            };

            ManipulationCompleted += (s, e) =>
            {
                RebuildVerticalMarks();
            };
        }

        /// <summary>
        /// Unlike TechnologyBar, setting the count redraws the marks at once.
        /// </summary>
        public void SetVerticalMarks(int verticalMarks)
        {
            VerticalMarks = verticalMarks;
            RebuildVerticalMarks();
        }

        private void RebuildVerticalMarks()
        {
            MarksGrid.Children.Clear();

            double markHeight = ActualHeight/VerticalMarks;

            double offset = 0.0;
            for (int i = 0; i < VerticalMarks; i++)
            {
                offset += markHeight;

                var myPath2 = new System.Windows.Shapes.Path();

                RectangleGeometry myRectangle = new RectangleGeometry();
                myRectangle.Rect = new Rect(0.0, 0.0, ActualWidth, (int)offset);
                myPath2.Data = myRectangle;
                myPath2.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                MarksGrid.Children.Add(myPath2);
            }
        }


        private double barValue;

        public double BarValue
        {
            get { return barValue; }
            set
            {
                SetVisualizationValue(value);
            }
        }

        private double ValueToHeight(double redValue)
        {
            return ((int)(ActualHeight * redValue / GraphicEQ.GEQMaxRange /
                         (ActualHeight / VerticalMarks)))*(ActualHeight/VerticalMarks);
        }

        internal void SetVisualizationValue(double value)
        {
            if (value < 0) value = 0;

            // Negative values become 0, but values above GEQMaxRange are not clamped and leave the
            // bar unchanged.
            if (value >= 0 && value <= GraphicEQ.GEQMaxRange)
            {
                barValue = value;

                double blueValue = barValue;
                double redValue = 0;
                double yellowValue = 0;

                // With YellowLevel 6, RedLevel 9 and value 11, red gets 2, yellow gets 3 and blue
                // gets 6.
                if (barValue > RedLevel)
                {
                    redValue = barValue - RedLevel;
                    yellowValue = RedLevel - YellowLevel;
                    blueValue = YellowLevel;
                }
                else if (barValue > YellowLevel)
                {
                    yellowValue = barValue - YellowLevel;
                    blueValue = YellowLevel;
                }

                Top.Height = ValueToHeight(redValue);
                Mid.Height = ValueToHeight(yellowValue);
                double spectrumBarHeight = ValueToHeight(blueValue);
                // The gradient start moves up as the blue segment gets shorter than the full
                // height; with ActualHeight 240 and a 120-high segment its y is -1.
                LowerBrush.StartPoint = new Point(0, 1 - ActualHeight / ((double)spectrumBarHeight));
                Low.Height = spectrumBarHeight;
            }
        }

        internal void TurnOnOff(bool isOn)
        {
            // Collapsed removes the bars from layout, unlike the Hidden state that TechnologyBar
            // uses.
            BarGrid.Visibility = isOn ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
