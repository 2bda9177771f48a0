using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    /// <summary>
    /// The equalizer. Each band is one column of a 48-row grid, holding a VisualizerBar in the rows
    /// and a VisualizationBar under a TechnologyBar, both spanning all rows.
    /// </summary>
    public sealed partial class GraphicEQ : UserControl
    {
        private const int BandCount = 20;
        private const int RowCount = 48;
        private const int VerticalMarks = 12;

        private readonly VisualizerBar[] visualizerBars = new VisualizerBar[BandCount];
        private readonly VisualizationBar[] visualizationBars = new VisualizationBar[BandCount];
        private readonly TechnologyBar[] technologyBars = new TechnologyBar[BandCount];

        private bool editMode;
        private bool isSalesDemo;

        public GraphicEQ()
        {
            InitializeComponent();

            for (int i = 0; i < RowCount; i++)
            {
                BarsGrid.RowDefinitions.Add(new RowDefinition());
            }

            for (int band = 0; band < BandCount; band++)
            {
                BarsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                visualizerBars[band] = new VisualizerBar(this, band, BarsGrid) { YellowMark = 50, RedMark = 75 };
                visualizationBars[band] = new VisualizationBar { GraphicEQ = this, YellowLevel = GEQMaxRange / 2, RedLevel = GEQMaxRange * 3 / 4 };
                technologyBars[band] = new TechnologyBar { GraphicEQ = this };
                visualizationBars[band].SetVerticalMarks(VerticalMarks);
                technologyBars[band].SetVerticalMarks(VerticalMarks);

                // The band is copied so that each bar reports its own.
                var index = band;
                technologyBars[band].EqualizationValueChanger = value =>
                {
                    if (EqualizationValueChanger != null) EqualizationValueChanger(index, value);
                };
                technologyBars[band].MouseLeftButtonDown += EditBand;
                technologyBars[band].MouseMove += EditBand;

                foreach (UIElement bar in new UIElement[] { visualizationBars[band], technologyBars[band] })
                {
                    bar.SetValue(Grid.ColumnProperty, band);
                    bar.SetValue(Grid.RowSpanProperty, RowCount);
                    BarsGrid.Children.Add(bar);
                }
            }
        }

        /// <summary>
        /// The range of every bar's values, from 0.
        /// </summary>
        public double GEQMaxRange
        {
            get { return 48; }
        }

        public Brush YellowBrush
        {
            get { return Brushes.Yellow; }
        }

        public Brush RedBrush
        {
            get { return Brushes.Red; }
        }

        /// <summary>
        /// A new brush on each read, since each bar moves its own StartPoint.
        /// </summary>
        public Brush BlueBrush
        {
            get
            {
                var stops = new GradientStopCollection { new GradientStop(Color.FromRgb(0x8F, 0xD3, 0xFF), 0), new GradientStop(Color.FromRgb(0x1A, 0x5F, 0xA8), 1) };
                return new LinearGradientBrush(stops, new Point(0, 0), new Point(0, 1));
            }
        }

        /// <summary>
        /// Shows the spectrum as ticks on every VisualizerBar.
        /// </summary>
        public bool IsSalesDemo
        {
            get { return isSalesDemo; }
            set
            {
                isSalesDemo = value;
                foreach (var bar in visualizerBars) bar.IsSalesDemo = value;
            }
        }

        /// <summary>
        /// A user's edit of a band: the band and its new equalizer value.
        /// </summary>
        public Action<int, double> EqualizationValueChanger { get; set; }

        public void TurnOnOff(bool isOn)
        {
            for (int band = 0; band < BandCount; band++)
            {
                visualizerBars[band].TurnOnOff(isOn);
                visualizationBars[band].TurnOnOff(isOn);
                technologyBars[band].TurnOnOff(isOn);
            }
        }

        /// <summary>
        /// One spectrum level a band, from 0 to GEQMaxRange; the VisualizerBar takes it as a percent.
        /// </summary>
        public void SetVisualizationValues(double[] values)
        {
            for (int band = 0; band < BandCount; band++)
            {
                visualizationBars[band].SetVisualizationValue(values[band]);
                visualizerBars[band].SetVisualizationValue(values[band] * 100 / GEQMaxRange);
            }
        }

        public void SetTechnologyBarValues(double[] values)
        {
            for (int band = 0; band < BandCount; band++)
            {
                technologyBars[band].SetTechnologyBarValue(values[band]);
            }
        }

        /// <summary>
        /// Moves the equalizer marks without reporting them through EqualizationValueChanger.
        /// </summary>
        public void SetEqualizationValues(double[] values)
        {
            for (int band = 0; band < BandCount; band++)
            {
                technologyBars[band].SetEqualizationValue(values[band]);
            }
        }

        public void SetEditMode(bool enable)
        {
            editMode = enable;
            foreach (var bar in technologyBars) bar.SetEditMode(enable);
        }

        /// <summary>
        /// In edit mode, pressing or dragging on a band sets its equalizer value at the pointer's height.
        /// </summary>
        private void EditBand(object sender, MouseEventArgs e)
        {
            var bar = (TechnologyBar)sender;
            if (editMode && e.LeftButton == MouseButtonState.Pressed)
            {
                bar.EqualizationValue = (1 - e.GetPosition(bar).Y / bar.ActualHeight) * GEQMaxRange;
            }
        }
    }
}
