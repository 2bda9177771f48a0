/*
 * Draws one equalizer column: a marked scale, an equalizer segment snapped to whole marks, a
 * draggable circle in edit mode, and a technology level bar that is not snapped. A size change
 * redraws the marks and the circle. Redrawing the marks re-applies the equalizer value, which also
 * reports it through EqualizationValueChanger. Values are clamped to 0..GraphicEQ.GEQMaxRange, so
 * GraphicEQ and VerticalMarks must be set before sizing or setting values. Turning the bar off
 * lets a fall storyboard lower the level through FallAnimationHelper, and those changes are
 * accepted even while off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Fentetia.DDP.Controls_Desktop.Helpers;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    public sealed partial class TechnologyBar : UserControl
    {
        // Animations
        private Storyboard SwitchToEditAnimation;
        private Storyboard SwitchToVisualAnimation;
        private Storyboard FallAnimation;

        /// <summary>
        /// Decides whether value changes also move the circle, and is read again when the bar is
        /// turned back on.
        /// </summary>
        private bool editMode;
        private double equalizationValue;
        private double technologyBarValue;

        public int VerticalMarks { get; private set; }

        /// <summary>
        /// Starts false, so TechnologyBarValue is ignored until TurnOnOff(true) is called.
        /// </summary>
        bool isOn;

        public double YellowLevel { get; set; }
        public double RedLevel { get; set; }

        public GraphicEQ GraphicEQ { get; set; }

        public TechnologyBar()
        {
            InitializeComponent();

            // Get animations
            SwitchToEditAnimation = (Storyboard)FindResource("SwitchToEditAnimationKey");
            SwitchToVisualAnimation = (Storyboard)FindResource("SwitchToVisualAnimationKey");
            FallAnimation = (Storyboard)FindResource("FallAnimationKey");

            // The marks and the circle depend on ActualHeight and ActualWidth, so both are
            // recomputed whenever the size changes.
            SizeChanged += (s, e) =>
            {
                RebuildVerticalMarks();
                RebuildEQCircle();
            };

            ManipulationCompleted += (s, e) =>
            {
                RebuildVerticalMarks();
            };

            SetFallAnimationHelperHooks();
        }

        private void SetFallAnimationHelperHooks()
        {
            // These changes pass fromAnimation, so they still apply after isOn has gone false
            // during the fall.
            FallAnimationHelper.DoublePropertyChanged += (s, e) =>
            {
                SetTechnologyBarValue(FallAnimationHelper.DoubleProperty, true);
            };
        }

        /// <summary>
        /// Rewinds the fall storyboard to its start once the bar has reached 0, and hides the bar
        /// if it is still off.
        /// </summary>
        private void FallAnimationCompleted(object sender, EventArgs e)
        {
            FallAnimation.Seek(TimeSpan.Zero);
            if (!isOn) Visibility = Visibility.Hidden;
        }

        public void SetEditMode(bool enable)
        {
            editMode = enable;
            if (enable)
            {
                // The circle is placed at the current value before it is animated in, because
                // value changes made outside edit mode do not move it.
                ResyncEQCircle();
                SwitchToEditAnimation.Begin();
            }
            else
            {
                SwitchToVisualAnimation.Begin();
            }
        }

        /// <summary>
        /// Only stores the count; the marks and segment heights follow on the next size change,
        /// manipulation completion or value set.
        /// </summary>
        public void SetVerticalMarks(int verticalMarks)
        {
            VerticalMarks = verticalMarks;
        }

        private void RebuildVerticalMarks()
        {
            // Old marks are removed first so repeated resizes don't stack paths. After drawing,
            // the value is assigned to itself so the segment and circle follow the new mark
            // height, which also fires EqualizationValueChanger.
            MarksGrid.Children.Clear();

            // Each rectangle starts at the top-left and is one mark taller than the last, so the
            // bottom edges form the mark lines. Height 240 with 24 marks draws rectangles 10, 20,
            // up to 240 high, truncated to whole pixels.
            double markHeight = ActualHeight / VerticalMarks;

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

            // repaint eq bar and slider
            EqualizationValue = EqualizationValue;
        }

        // -------- EQ Circle ----------

        private void RebuildEQCircle()
        {
            // The circle is 80% of the width and centred, and the track is inset by half as much.
            // With width 50 the circle is 40 wide and high, side is 5, and the track margin is 2.5
            // on each side.
            double sliderHeight = ActualWidth * 0.8;
            double side = (ActualWidth - sliderHeight)/2.0;
            EqTrack.Margin = new Thickness(side / 2.0, 0, side / 2.0, 0);
            // The bottom margin centres the circle on the middle of the one-mark equalizer segment
            // at the current value.
            EqCircle.Margin = new Thickness(side, 0, side, ValueToHeight(equalizationValue) + EqualizerBarGraph.Height/2 - sliderHeight/2);
            EqCircle.Height = ActualWidth*0.8;
        }

        /// <summary>
        /// Same circle placement as RebuildEQCircle, without touching the track or the circle
        /// height.
        /// </summary>
        private void ResyncEQCircle()
        {
            double sliderHeight = ActualWidth * 0.8;
            double side = (ActualWidth - sliderHeight) / 2.0;
            EqCircle.Margin = new Thickness(side, 0, side, ValueToHeight(equalizationValue) + EqualizerBarGraph.Height / 2 - sliderHeight / 2);
        }

        private double ValueToHeight(double value)
        {
            // Snaps down to whole marks by truncation. Height 240 with 24 marks of 10, GEQMaxRange
            // 12 and value 5.2 gives 104, which is cut to 10 marks, so 100.
            return ((int)(ActualHeight * value / GraphicEQ.GEQMaxRange / (ActualHeight / VerticalMarks))) * (ActualHeight / VerticalMarks);
        }


        private double ValueToHeightNotFixed(double value)
        {
            // Unsnapped pixel height, truncated to an integer: the same inputs give 104.
            return (int) (ActualHeight*value/GraphicEQ.GEQMaxRange);
        }

        public double EqualizationValue
        {
            get { return equalizationValue; }
            set
            {
                SetEqualizationValue(value, true);
            }
        }

        public double TechnologyBarValue
        {
            get { return technologyBarValue; }
            set
            {
                SetTechnologyBarValue(value);
            }
        }

        /// <summary>
        /// Clamps into 0..GEQMaxRange, makes the segment one mark high and raises it by the snapped
        /// height. The public setter passes internalCall, so EqualizationValueChanger receives the
        /// clamped value; a caller using the default false updates the display without reporting.
        /// </summary>
        internal void SetEqualizationValue(double value, bool internalCall = false)
        {
            if (value < 0) value = 0;
            if (value > GraphicEQ.GEQMaxRange) value = GraphicEQ.GEQMaxRange;

            if(value >= 0 && value <= GraphicEQ.GEQMaxRange)
            {
                equalizationValue = value;
                EqualizerBarGraph.Height = ActualHeight / VerticalMarks;
                EqualizerBarGraph.Margin = new Thickness(0, 0, 0, ValueToHeight(equalizationValue));

                // The circle tracks the value only in edit mode; otherwise ResyncEQCircle places
                // it when edit mode or power is turned on.
                if (editMode)
                {
                    double sliderHeight = ActualWidth * 0.8;
                    double side = (ActualWidth - sliderHeight) / 2.0;
                    EqCircle.Margin = new Thickness(side, 0, side, ValueToHeight(equalizationValue) + EqualizerBarGraph.Height / 2 - sliderHeight / 2);
                }
            }

            // was an internal call, so invoke change for remote
            if (internalCall && EqualizationValueChanger != null)
                EqualizationValueChanger(equalizationValue);
        }

        public void AnimateShowEditVisuals(bool show)
        {
            if (show) SwitchToEditAnimation.Begin();
            else SwitchToVisualAnimation.Begin();
        }


        internal void SetTechnologyBarValue(double value, bool fromAnimation = false)
        {
            // While off, only values coming from the fall animation are accepted.
            if (!isOn && fromAnimation == false) return;

            if (value < 0) value = 0;
            if (value > GraphicEQ.GEQMaxRange) value = GraphicEQ.GEQMaxRange;

            if (value >= 0 && value <= GraphicEQ.GEQMaxRange)
            {
                technologyBarValue = value;
                TechnologyBarGraph.Height = ActualHeight / VerticalMarks;
                // Uses the unsnapped height, so the technology level moves smoothly between marks.
                TechnologyBarGraph.Margin = new Thickness(0, 0, 0, ValueToHeightNotFixed(technologyBarValue));
            }
        }


        // triggered by a change in value
        public Action<double> EqualizationValueChanger { get; set; }

        /// <summary>
        /// Turning off starts the fall from the current value; once it ends, the control is hidden
        /// while keeping its layout space. Turning on resyncs the circle and restores the edit
        /// layer opacity for the current mode.
        /// </summary>
        internal void TurnOnOff(bool p)
        {
            isOn = p;

            if (p == false)
            {
                // Seeding the helper before Begin makes the fall start from the level currently
                // shown.
                FallAnimationHelper.DoubleProperty = technologyBarValue;
                FallAnimation.Begin();
                return;
            }
            // Needed because FallAnimationCompleted hides the control when a fall ends while it is
            // off.
            Visibility = Visibility.Visible;
            ResyncEQCircle();
            AnimateShowEditVisuals(editMode);
        }
    }
}
