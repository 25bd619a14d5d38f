// Stand-in for the host's common constants (RALMETEC.Common.Utils.Consts).
namespace RALMETEC.Common.Utils
{
    public static class Consts
    {
        /// <summary>Shown in place of a value that is empty.</summary>
        public const string EmptDisplay = "--";
    }
}
