/*
 * Offer is 0, so default(EDirection) and any unassigned field read as Offer.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public enum EDirection
    {
        Offer=0,
        Bid =1,
    }
}
