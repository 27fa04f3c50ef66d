using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PrepaidMini.Model
{
    /// <inheritdoc />
    /// <summary>
    /// Contains the basic code for classes that implement INotifyPropertyChanged interface.
    /// </summary>
    /// <seealso cref="T:System.ComponentModel.INotifyPropertyChanged" />
    public abstract class BaseClass : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires on event PropertyChanged when a property value has changed. Receives the propertyName as a parameter.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when there are no subscribers. With no argument, propertyName is
            // filled in with the calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
