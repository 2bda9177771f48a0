using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fentetia.DDP.Controls_Desktop.GraphicEqualizer;
using System.Linq;

namespace Fentetia.DDP.Controls_Desktop.Helpers
{
    /// <summary>
    /// Each band's control value is its gain plus a delta. A user edit to one band moves the deltas
    /// of its neighbours, fading with distance.
    /// </summary>
    public class GraphicEqLevelsSmoother
    {
        // 20 deltas, add the delta to the eq value in order to get the control value
        // starts off as 0
        private List<double> Deltas;

        // contains 20 values in the range of -48...48, the CV
        public ObservableCollection<ObservableItem<double>> ControlValues { get; set; }

        // contains 20 values in the range of -48...48, the "G"
        public ObservableCollection<ObservableItem<double>> Gains { get; set; }

        // contains 20 values in the range of -48...48, the EQ values
        public ObservableCollection<ObservableItem<double>> EqValues { get; set; }

        public GraphicEqLevelsSmoother(ObservableCollection<ObservableItem<double>> gains, ObservableCollection<ObservableItem<double>> gEqValues, Func<double> maxRangeGetter)
        {
            Deltas = new List<double>();
            Gains = gains; // ref to the EQ bars used for visualization only
            EqValues = gEqValues; // ref to the sliders that let you change the eq values pointed by the EQ bars in raw mode
            ControlValues = new ObservableCollection<ObservableItem<double>>(); // the control values provided by the technology ( if raw mode, then the same as Gains, otherwise different)

            // Exactly 20 bands, so gains and gEqValues need at least 20 items.
            for (int i = 0; i < 20; i++)
            {
                Deltas.Add(0);
                // The index is copied so that each handler keeps its own band.
                var index = i;
                ControlValues.Add(new ObservableItem<double>(Gains[i].Value));
                Gains[i].PropertyChanged += (s, e) =>
                {
                    CalculateValue(index);
                };

                ControlValues[i].PropertyChanged += (s, e) =>
                {
                    // CalculateValue raises this same event. The flag keeps its writes from being
                    // taken as user input.
                    if (internalChange == false)
                    {
                        // user input
                        Deltas[index] = ControlValues[index].Value - Gains[index].Value;
                        CalculateValue(index);

                        double val = System.Math.Min( 100, EqValues[index].Value + Deltas[index] * (maxRangeGetter() * 2) / 48);
                        val = System.Math.Max(-100, val);

                        // The EQ value moves by the delta, scaled to the equalizer's range.
                        EqValues[index].Value = val;
                        StartFixingDelta(index);
                    }
                };    
            }
        }

        /// <summary>
        /// Neighbours move toward the edited delta by 1/2, then 1/6, 1/18 and so on, outward from
        /// the edited band. With an edited delta of 9 and neighbours at 0, they become 4.5, 1.5 and
        /// 0.5.
        /// </summary>
        private void StartFixingDelta(int index)
        {
            double factor = 2;
            for (int i = index-1; i >= 0; i--)
            {
                Deltas[i] = Deltas[i] + (Deltas[index]-Deltas[i])/factor;
                factor *= 3;
                CalculateValue(i);
            }

            factor = 2;
            for (int i = index+1; i < Deltas.Count(); i++)
            {
                Deltas[i] = Deltas[i] + (Deltas[index] - Deltas[i]) / factor;
                factor *= 3;
                CalculateValue(i);
            }
        }

        /// <summary>
        /// Each call shrinks every delta by 10%, and deltas between -1 and 1 become 0. Repeated
        /// calls bring the control values back to the gains.
        /// </summary>
        public void TryToNormalizeDeltas()
        {
            if (Deltas != null)
            {
                for (int i = 0; i < Deltas.Count(); i++)
                {
                    Deltas[i] = Deltas[i]*0.9;
                    if (Deltas[i] < 1 && Deltas[i] > -1) Deltas[i] = 0;
                    CalculateValue(i);
                }
            }
        }

        bool internalChange;

        /// <summary>
        /// The flag is set around the write so that the ControlValues handler ignores this change.
        /// </summary>
        private void CalculateValue(int index)
        {
            internalChange = true;
            ControlValues[index].Value = Gains[index].Value + Deltas[index];
            internalChange = false;
        }
    }
}
