/*
 * Gives a storyboard a double dependency property to animate and turns each change of its value
 * into the plain DoublePropertyChanged event, so code can follow every animation step without a
 * binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    /// <summary>
    /// Gives a storyboard a double to animate, and tells each step through DoublePropertyChanged.
    /// </summary>
    public class AnimationsHelperControl : Control
    {
        /// <summary>
        /// The callback runs on each change of the effective value, whether it comes from code or
        /// from an animation; the value starts at 0.
        /// </summary>
        public static readonly DependencyProperty DoublePropertyProperty =
            DependencyProperty.Register("DoubleProperty", typeof(double), typeof(AnimationsHelperControl),
                                        new PropertyMetadata(0.0, (d, e) => ((AnimationsHelperControl)d).OnDoublePropertyChanged()));

        public double DoubleProperty
        {
            get { return (double)GetValue(DoublePropertyProperty); }
            set { SetValue(DoublePropertyProperty, value); }
        }

        public event EventHandler DoublePropertyChanged;

        private void OnDoublePropertyChanged()
        {
            if (DoublePropertyChanged != null) DoublePropertyChanged(this, EventArgs.Empty);
        }
    }
}
