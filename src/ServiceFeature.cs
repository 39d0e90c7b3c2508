/*
 * Bindable row model with a service name and values for VIP and regular users; setting any of
 * those three raises PropertyChanged so bound WPF controls refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BraroVel
{
    public class ServiceFeature : INotifyPropertyChanged
    {
        private string _serviceName;
        public string ServiceName
        {
            get { return _serviceName; }
            set
            {
                _serviceName = value;
                OnPropertyChanged();
            }
        }

        private string _VIPUserValue;
        public string VIPUserValue
        {
            get{ return _VIPUserValue; }
            set
            {
                _VIPUserValue = value;
                OnPropertyChanged();
            }
        }

        private string _RegularUserValue;
        public string RegularUserValue
        {
            get{ return _RegularUserValue; }
            set
            {
                _RegularUserValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification, so bindings do not see later
        /// updates.
        /// </summary>
        public string vip2 {get;set;}

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so each setter passes its
        /// own name without a string literal.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
