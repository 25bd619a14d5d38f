/*
 * Adds row drag-and-drop to any ItemsControl. Register wires four handlers per list that share one
 * local press record. A left press remembers the row under the pointer, and a long enough move
 * starts a WPF drag that carries a DragInfo. DragOver and Drop build a DropInfo and pass it to the
 * target. CanDrop is static, so turning it off stops new drags in every registered list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Utils.wpf.Interface;

namespace RALMETEC.Broker.Plugin.Utils.wpf
{
    /// <summary>
    /// 列表行的拖放：按住一行移动超过系统拖动距离即开始拖动，经过与放下交给 IDropTarget。
    /// 行内的编辑框打开时 CanDrop 为 false，此时不开始拖动，以免选字被当作拖动
    /// </summary>
    public static class DragDrop
    {
        public static bool CanDrop { get; set; } = true;

        public static void Register(ItemsControl list, IDropTarget target)
        {
            // The handlers below capture this variable, so each registered list keeps its own
            // press state; it is null when the press missed every row.
            DragInfo pressed = null;
            list.AllowDrop = true;
            list.PreviewMouseLeftButtonDown += (s, e) =>
            {
                var item = ItemAt(list, e.OriginalSource as DependencyObject);
                pressed = item == null ? null : new DragInfo { SourceItem = item, StartPoint = e.GetPosition(list) };
            };
            list.PreviewMouseMove += (s, e) =>
            {
                if (pressed == null || !CanDrop || e.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }
                var move = e.GetPosition(list) - pressed.StartPoint;
                // Returns only when both axes are under the system minimum, so reaching the
                // minimum on either axis alone starts the drag.
                if (Math.Abs(move.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(move.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                var dragInfo = pressed;
                // Cleared before DoDragDrop, which blocks until the drop ends, so a further drag
                // needs a new press.
                pressed = null;
                System.Windows.DragDrop.DoDragDrop(list, new DataObject(typeof(DragInfo), dragInfo), DragDropEffects.Move);
            };
            list.DragOver += (s, e) =>
            {
                var dropInfo = GetDropInfo(list, e);
                if (dropInfo != null)
                {
                    target.DragOver(dropInfo);
                }
                // If the target leaves Effects unset, it stays 0, which is DragDropEffects.None,
                // so the drop is refused.
                e.Effects = dropInfo == null ? DragDropEffects.None : dropInfo.Effects;
                e.Handled = true;
            };
            list.Drop += (s, e) =>
            {
                var dropInfo = GetDropInfo(list, e);
                if (dropInfo != null)
                {
                    target.Drop(dropInfo);
                }
                e.Handled = true;
            };
        }

        /// <summary>
        /// 放在某行上时插入位置为该行，放在行外为最后一行
        /// </summary>
        private static DropInfo GetDropInfo(ItemsControl list, DragEventArgs e)
        {
            // Data that is not a DragInfo, such as text dragged in from elsewhere, yields null,
            // and the target is not called.
            if (!(e.Data.GetData(typeof(DragInfo)) is DragInfo dragInfo))
            {
                return null;
            }
            var item = ItemAt(list, e.OriginalSource as DependencyObject);
            // On an empty list the fallback index is 0 - 1 = -1.
            return new DropInfo { DragInfo = dragInfo, TargetItem = item, InsertIndex = item == null ? list.Items.Count - 1 : list.Items.IndexOf(item) };
        }

        private static object ItemAt(ItemsControl list, DependencyObject element)
        {
            var container = element == null ? null : ItemsControl.ContainerFromElement(list, element);
            return container == null ? null : list.ItemContainerGenerator.ItemFromContainer(container);
        }
    }

    /// <summary>
    /// 拖动的行及按下时的位置
    /// </summary>
    public class DragInfo
    {
        public object SourceItem { get; set; }
        public Point StartPoint { get; set; }
    }

    /// <summary>
    /// 放下的位置；DragOver 在 Effects 中答复能否放下
    /// </summary>
    public class DropInfo
    {
        public DragInfo DragInfo { get; set; }
        public object TargetItem { get; set; }
        public int InsertIndex { get; set; }
        public DragDropEffects Effects { get; set; }
    }
}
