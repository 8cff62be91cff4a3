/*
 * Defines a user control whose constructor only loads its markup, plus a bindable model holding a
 * title, host and port. Each property setter stores the new value and then raises PropertyChanged
 * with that property's name, so bound controls refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Dicom.Network;
using System.Windows.Controls.Primitives;
using Dicom.Collections;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for ApplicationEntryTitleView.xaml
    /// </summary>
    public partial class ApplicationEntryTitleView : UserControl
    {
        public ApplicationEntryTitleView()
        {
            InitializeComponent();
        }
    }

    class ApplicationEntryTitle : INotifyPropertyChanged
    {
        private string _title = string.Empty;
        /// <summary>
        /// Defaults are an empty title, host "localhost" and port 104; the setters store any value
        /// as given, including null or a negative port.
        /// </summary>
        private string _host = "localhost";
        private int _port = 104;

        public string Title
        {
            get { return _title; }
            set 
            { 
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public string Host
        {
            get { return _host; }
            set 
            { 
                _host = value;
                NotifyPropertyChanged("Host");
            }
        }
        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                NotifyPropertyChanged("Port");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when a handler is attached, and the name passed must match the
        /// property name exactly for bindings to update.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
