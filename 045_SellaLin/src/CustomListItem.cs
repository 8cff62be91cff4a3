using System.ComponentModel;
using TeldaVik.TCP.Clients;

namespace SellaLin
{
    /// <summary>
    /// One row of the lvTests list: a test title and its result (null while not yet run). Status is
    /// set from the background test task; the change is announced for the bound list.
    /// </summary>
    public class CustomListItem : INotifyPropertyChanged
    {
        private string _title;
        private AsyncConnectionResult? _status;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        public AsyncConnectionResult? Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
