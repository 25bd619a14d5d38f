/*
 * Groups two enums as nested types, so callers write CommonEnum.BrigeCopyType or
 * CommonEnum.ParamterType. Both count up from 0.
 */
namespace RALMETEC.Broker.Plugin.Utils
{
    public static class CommonEnum
    {
        public enum BrigeCopyType
        {
            Normal = 0,
            WithoutSeq = 1,
            SpecialSeq = 2,
            NoBroker = 3,
        }

        public enum ParamterType
        {
            WithShortName = 0,
            WithShortNameLGB=1,
            WithResidualQuantity=2
        }
    }
}
