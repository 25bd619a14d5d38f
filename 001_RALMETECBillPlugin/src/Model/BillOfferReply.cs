namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// Reply to an offer add/update/deal and to a system parameter update. Offerid is the id the
    /// server gave the offer, used to upload its bill file.
    /// </summary>
    public class BillOfferReply : BaseReplyPo
    {
        public string Offerid { get; set; }
    }
}
