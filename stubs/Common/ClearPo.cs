// Stand-in for the host's common bus model (RALMETEC.Common.Model.Base.ClearPo): the server's daily
// clear notice; IsClear "Y" means the day's data was cleared.
namespace RALMETEC.Common.Model.Base
{
    public class ClearPo
    {
        public string IsClear { get; set; }
    }
}
