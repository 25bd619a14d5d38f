/*
 * Empty class with no members, so an instance carries only its type.
 */
namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsDeletReqModel
    {
    }
}
