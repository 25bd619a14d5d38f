/*
 * Holds an upload response: a data string and an integer resCode.
 */
namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsUploadFileModel
    {
        public string data { get; set; }
        public int resCode { get; set; }
    }
}
