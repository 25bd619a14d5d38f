// Stand-in for the host framework's layout switch (RALMETEC.Frame.Handler.DesignHandler): a plug-in
// sets the layout, and every listener of OnSet hears it.
using System;

namespace RALMETEC.Frame.Model
{
    public enum DisplayModel
    {
        DESIGN_ONE_COL,
        DESIGN_TWO_COL,
        DESIGN_FOUR_COL
    }
}

namespace RALMETEC.Frame.Handler
{
    public class DesignHandler
    {
        public static DesignHandler Instance { get; } = new DesignHandler();

        public event Action<object> OnSet;

        public void setDesign(object design)
        {
            OnSet?.Invoke(design);
        }
    }
}
