/*
 * A tree-node model for a WPF tree: each node holds display text, a three-state check value that
 * starts as true, an arbitrary Tag object and a list of child nodes. Setting Text or IsChecked
 * raises PropertyChanged so bound views refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Box2FlexConverter
{
    /// <summary>
    /// A node of the results tree: a WidgetsFile (Tag) with its CodeWidgets below it.
    /// Only checked files are saved.
    /// </summary>
    public class VMWidget : INotifyPropertyChanged
    {
        private bool? isChecked = true;
        private string text;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Tag { get; set; }

        /// <summary>
        /// Created once in the constructor and never replaced, so a view bound to it keeps seeing
        /// the same collection.
        /// </summary>
        public ObservableCollection<VMWidget> Children { get; private set; }

        public VMWidget()
        {
            Children = new ObservableCollection<VMWidget>();
        }

        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged("Text"); }
        }

        public bool? IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
