/*
 * Base for models that tell bindings about property changes.
 */
using System.ComponentModel;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers. propertyName must match the property's name
        /// for bindings to refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
