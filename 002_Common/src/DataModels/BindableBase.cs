using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Common.DataModels
{
    /// <summary>
    /// Raises PropertyChanged for the properties a subclass reports through OnPropertyChanged;
    /// other properties change silently.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
