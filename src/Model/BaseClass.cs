/*
 * Base for bindable model objects: a subclass setter calls OnPropertyChanged, and CallerMemberName
 * fills in the calling property's name when no name is given.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PrepaidMini.Model
{
    public abstract class BaseClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(
                this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
