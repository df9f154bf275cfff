using System.ComponentModel;

namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// Base of the notifying domain objects. A parent raises its own PropertyChanged with a child's
    /// name when that child's Value changes; StringValue and Enable changes stay with the child.
    /// </summary>
    public abstract class Notifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Raise(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected T Child<T>(T child) where T : Property
        {
            child.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Value")
                    Raise(child.Name);
            };
            return child;
        }
    }
}
