/*
 * Pairs an execId string with an int num, which default to null and zero.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class CloneRequestPo
    {
        public string execId;

        public int num;
    }
}
