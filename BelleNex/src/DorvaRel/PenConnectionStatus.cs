/*
 * Holds a pen's connection flags and raises PropertyChanged with the property's name on every set,
 * even when the value stays the same.
 */
using System.ComponentModel;

namespace DorvaRel
{
    public class PenConnectionStatus : INotifyPropertyChanged
    {         
        #region Properties
        public void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler  PropertyChanged;

	    public bool PenConnected
	    {
		    get { return penConnected;}
		    set { penConnected = value; FirePropertyChanged("PenConnected");}
	    }
        private bool penConnected;
        /// <summary>
        /// Public fields: assigning them directly skips the setters, so no change notification is
        /// raised.
        /// </summary>
        public bool btConnected;
        public bool usbConnected;

        public bool BtConnected
        {
            get { return btConnected; }
            set { btConnected = value; FirePropertyChanged("BtConnected"); }
        }

        public bool UsbConnected
        {
            get { return usbConnected; }
            set { usbConnected = value; FirePropertyChanged("UsbConnected"); }
        }

        #endregion
    }
}
