using System.Collections.Generic;
using System.ComponentModel;

namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
    /// <summary>
    /// One value that tells its observers when it changes.
    /// </summary>
    public class ObservableItem<T> : INotifyPropertyChanged
    {
        private T value;

        public ObservableItem(T value)
        {
            this.value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting the value it already holds raises nothing.
        /// </summary>
        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;

                this.value = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
