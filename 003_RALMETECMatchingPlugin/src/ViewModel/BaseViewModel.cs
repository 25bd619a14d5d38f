/*
 * Base for the view models. Set stores a property's new value and raises PropertyChanged only when
 * the value really differs, taking the property name from a lambda such as () => IsOpen, so
 * bindings refresh only on actual changes. IsOpen is the one property here that uses this path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    /// <summary>
    /// 视图模型基类：属性变更通知
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool isOpen;

        /// <summary>
        /// 设置弹出框是否打开（宿主的设置事件打开它）
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            set { Set(() => IsOpen, ref isOpen, value); }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged with the property's name, only when it changed.
        /// </summary>
        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            // Uses default equality, so for a class without its own Equals a new object counts as
            // a change even when its contents match.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            // The lambda has to be a plain property or field access. Any other body, such as a
            // method call, makes this cast throw InvalidCastException.
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
