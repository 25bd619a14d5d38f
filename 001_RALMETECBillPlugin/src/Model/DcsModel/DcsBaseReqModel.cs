/*
 * Model with a single result string property and nothing more.
 */
namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsBaseReqModel
    {
        public string result { get; set; }

    }
}
