namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// A window that shows the progress of an Excel import (InputUI): the maximum first, then the
    /// rows read.
    /// </summary>
    public interface IProcessUI
    {
        void SetMaxProcess(double v);
        void SetProcess(double v);
    }
}
