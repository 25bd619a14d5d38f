/*
 * Request holding a single texttopic string, as a public field rather than a property.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class OriginalAnalysisReq
    {
        public string texttopic;
    }
}
