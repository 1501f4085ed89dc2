using System.ComponentModel;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Holds a value and raises PropertyChanged("Value") on every set, even when the new value
    /// equals the old one.
    /// </summary>
    public class Changeable<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private T _value;

        public Changeable(T initialValue)
        {
            // No handler can be attached yet, so this first set raises nothing.
            Value = initialValue;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value; 
                OnPropertyChanged("Value");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
