/*
 * Paged offer search request: pageSize starts at 200 and pageNum at 0.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class SearchOfferReq
    {
        public string dealTimeBegin;
        public string dealTimeEnd;
        public string updatetime;
        public int pageSize = 200;
        public int pageNum;
    }

}
