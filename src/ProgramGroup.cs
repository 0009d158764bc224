/*
 * Holds a named, bindable group of ActionInfo entries used by the action lists.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Gesture2Launch
{
    public class ProgramGroup : INotifyPropertyChanged
    {

        private string _groupName;
        private ObservableCollection<ActionInfo> _group;
        public string GroupName { get { return _groupName; } }
        /// <summary>
        /// Replacing Group raises PropertyChanged. Items added to the existing collection raise
        /// their own collection-change events.
        /// </summary>
        public ObservableCollection<ActionInfo> Group
        { get { return _group; } set { _group = value; OnPropertyChanged("Group"); } }

        public ProgramGroup(string groupName)
        {
            _groupName = groupName;
            _group = new ObservableCollection<ActionInfo>();
        }
        #region Inotify接口的定义
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion
    }
}
