// Stand-in for the host framework's observer contract (RALMETEC.Frame.Utils.Cfg.IObserver<T>): what
// SysEventManage hands each published value to.
namespace RALMETEC.Frame.Utils.Cfg
{
    public interface IObserver<T>
    {
        void Action(T value);
    }
}
