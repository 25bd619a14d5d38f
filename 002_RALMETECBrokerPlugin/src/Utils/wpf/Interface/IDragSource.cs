namespace RALMETEC.Broker.Plugin.Utils.wpf.Interface
{
    /// <summary>
    /// Provides functionality to a class so that it can act as a drag source.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>
        /// Starts a drag operation.
        /// </summary>
        /// <param name="dragInfo">Information about the data that is being dragged.</param>
        void StartDrag(DragInfo dragInfo);
    }
}
