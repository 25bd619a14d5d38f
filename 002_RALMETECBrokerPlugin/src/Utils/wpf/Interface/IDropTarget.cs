namespace RALMETEC.Broker.Plugin.Utils.wpf.Interface
{
    /// <summary>
    /// Provides functionality to a class so that it can act as a drop target.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Defines whether or not a drop can be performed on the drop target for the specified data.
        /// </summary>
        /// <param name="dropInfo">Information about the state of the drag/ drop operation.</param>
        void DragOver(DropInfo dropInfo);

        /// <summary>
        /// Performs the drop operation on the drop target for the specified data.
        /// </summary>
        /// <param name="dropInfo">Information about the state of the drag/ drop operation.</param>
        void Drop(DropInfo dropInfo);
    }
}
