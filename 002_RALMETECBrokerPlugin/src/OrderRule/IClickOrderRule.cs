/*
 * Single-method contract: a rule runs through DoOrder, which takes no input and returns nothing.
 */
namespace RALMETEC.Broker.Plugin.OrderRule
{
    public interface IClickOrderRule
    {
        void DoOrder();
    }
}
