/*
 * Holds a key string, a display string and an integer OrderBy, without logic.
 */
namespace RALMETEC.Bill.Plugin.Utils
{
    public class comboxModel
    {
        public string KeyValue { get; set; }
        public string DisplayValue { get; set; }

        public int OrderBy { get; set; }
    }
}
