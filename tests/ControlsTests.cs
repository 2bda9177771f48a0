/*
 * Tests two control helpers without any WPF type. GraphicEqLevelsSmoother keeps control values
 * that relate gains to equalizer values, and the test pins how an edit spreads to neighbouring
 * bands and how repeated normalizing brings it back to the gains. DelegateCommand is checked for
 * running its action and for raising CanExecuteChanged.
 */
namespace Fentetia.Tests
{
    using System.Collections.ObjectModel;
    using System.Linq;

    using Fentetia.DDP.Controls_Desktop.GraphicEqualizer;
    using Fentetia.DDP.Controls_Desktop.Helpers;
    using Xunit;

    /// <summary>
    /// The controls' helpers that use no WPF type.
    /// </summary>
    public class ControlsTests
    {
        /// <summary>
        /// Twenty observable items, one for each band, all starting at the same value.
        /// </summary>
        private static ObservableCollection<ObservableItem<double>> Bands(double value)
        {
            return new ObservableCollection<ObservableItem<double>>(Enumerable.Range(0, 20).Select(i => new ObservableItem<double>(value)));
        }

        [Fact]
        public void SmootherMovesNeighboursAndNormalizesBackToTheGains()
        {
            var gains = Bands(0);
            var eqValues = Bands(0);
            // The last argument supplies the range: 24 for this smoother, 12 for the second one.
            var smoother = new GraphicEqLevelsSmoother(gains, eqValues, () => 24);

            smoother.ControlValues[5].Value = 9;

            // With all gains at 0, the edit lands unchanged in eqValues[5].
            Assert.Equal(9, eqValues[5].Value);
            // Bands 2 to 8 are expected to read 0.5, 1.5, 4.5, 9, 4.5, 1.5, 0.5, so an edit also
            // moves up to three neighbours on each side.
            Assert.Equal(new[] { 0.5, 1.5, 4.5, 9, 4.5, 1.5, 0.5 }, smoother.ControlValues.Skip(2).Take(7).Select(v => v.Value));

            gains[5].Value = 2;
            // When gain 5 goes from 0 to 2, control value 5 goes from 9 to 11, which is gain 2
            // plus eq value 9.
            Assert.Equal(11, smoother.ControlValues[5].Value);

            for (int i = 0; i < 30; i++)
            {
                smoother.TryToNormalizeDeltas();
            }

            // After thirty calls the control values must equal the gains exactly.
            Assert.Equal(gains.Select(g => g.Value), smoother.ControlValues.Select(v => v.Value));

            var alternating = new ObservableCollection<ObservableItem<double>>(Enumerable.Range(0, 20).Select(i => new ObservableItem<double>(i % 2 == 0 ? 6 : -6)));
            var eqValuesInRange = Bands(0);
            smoother = new GraphicEqLevelsSmoother(alternating, eqValuesInRange, () => 12);
            // Gains that alternate between 6 and -6, inside a range of 12, must come through as
            // the control values unchanged.
            Assert.Equal(alternating.Select(g => g.Value), smoother.ControlValues.Select(v => v.Value));

            smoother.ControlValues[10].Value = 20;
            // Band 10 has gain 6, and writing 20 into its control value must leave an eq value of
            // 7.
            Assert.Equal(7, eqValuesInRange[10].Value);
        }

        [Fact]
        public void DelegateCommandRunsItsDelegates()
        {
            object executed = null;
            bool canExecute = false;
            int changes = 0;
            // CanExecute reads the second delegate on every call, so changing canExecute takes
            // effect on the same command.
            var command = new DelegateCommand(p => executed = p, () => canExecute);
            command.CanExecuteChanged += (s, e) => changes++;

            Assert.False(command.CanExecute(null));
            canExecute = true;
            command.RaiseCanExecuteChanged();
            Assert.True(command.CanExecute(null));
            command.Execute("band");

            Assert.Equal("band", executed);
            // The single RaiseCanExecuteChanged call is the only change the handler should count.
            Assert.Equal(1, changes);
            // A command built from the action alone reports that it can execute.
            Assert.True(new DelegateCommand(p => { }).CanExecute(null));
        }
    }
}
