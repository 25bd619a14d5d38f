using Newtonsoft.Json;
using RALMETEC.Bill.Plugin.Model.DcsModel;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;

namespace RALMETEC.Bill.Plugin.Utils.DcsConsts
{
    /// <summary>
    /// The deal slip's requests to the DCS server, over HTTP at the address of the dcsHttpUrl system
    /// parameter (BillSystemParasManage.DcsHttpUrl): query, save, delete and the bill-list upload.
    /// A save or delete is accepted when the reply's result reads "success", else the result is the
    /// reason; the deals they change come back as pushes (BillOfferHandler.OnDcsOrderUpdate).
    /// </summary>
    public static class DcsDealHelper
    {
        private const int PageSize = 200;
        private static readonly HttpClient client = new HttpClient();

        private static string Url
        {
            get { return BillSystemParasManage.Instance().DcsHttpUrl.TrimEnd('/'); }
        }

        private static string Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            HttpResponseMessage response = client.PostAsync(Url + path, content).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The deals dealt from start to end (one order number, when given) of the user and of the
        /// people the 成交查询 permission names for the user, page by page until the reply's length
        /// is reached. Null, with the reason in msg, when the server can't be had.
        /// </summary>
        public static List<DcsOrderModel> Query(DateTime start, DateTime end, string orderNo, out string msg)
        {
            msg = string.Empty;
            DcsQueryDetailsModel details = new DcsQueryDetailsModel
            {
                startDate = new List<string> { start.ToString("yyyy-MM-dd") },
                endDate = new List<string> { end.ToString("yyyy-MM-dd") },
                orderNo = string.IsNullOrWhiteSpace(orderNo) ? null : new List<string> { orderNo.Trim() },
                billBrokerId = BillSystemParasManage.Instance().PermittedUserIds(BillSystemParasManage.Instance().QueryDcsDealList)
            };
            List<DcsOrderModel> deals = new List<DcsOrderModel>();
            try
            {
                for (int page = 1; ; page++)
                {
                    DcsQueryModel req = new DcsQueryModel { Params = JsonConvert.SerializeObject(details), pageNum = page.ToString(), pageSize = PageSize.ToString(), sortedField = "dealTime", strategy = "desc" };
                    DcsQueryResponseModel reply = JsonConvert.DeserializeObject<DcsQueryResponseModel>(Post("/query", req));
                    if (reply == null || reply.result == null || reply.result.Count == 0)
                    {
                        return deals;
                    }
                    deals.AddRange(reply.result);
                    int length;
                    if (!int.TryParse(reply.length, out length) || deals.Count >= length)
                    {
                        return deals;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("dcs query", ex);
                msg = "查询失败:" + ex.Message;
                return null;
            }
        }

        /// <summary>A deal entered or confirmed on the slip, sent whole.</summary>
        public static bool Save(DcsOrderModel order, out string msg)
        {
            return Send("/save", order, out msg);
        }

        /// <summary>Deletes the deal with the order's contractId.</summary>
        public static bool Delete(DcsOrderModel order, out string msg)
        {
            return Send("/delete/" + Uri.EscapeDataString(order.contractId ?? ""), new DcsDeletReqModel(), out msg);
        }

        private static bool Send(string path, object body, out string msg)
        {
            try
            {
                DcsBaseReqModel reply = JsonConvert.DeserializeObject<DcsBaseReqModel>(Post(path, body));
                msg = reply == null ? string.Empty : reply.result;
                return "success".Equals(msg, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                LogHelper.Error("dcs " + path, ex);
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Uploads a deal's bill-list file; the attachment id the server gives it (resCode 0), or
        /// null with the reason in msg.
        /// </summary>
        public static string Upload(string file, out string msg)
        {
            msg = "清单上传失败";
            string text = null;
            try
            {
                text = FileHelper.HttpUploadFile(Url + "/upload", file, string.Empty, LocalEnv.UserInfo.SessionID);
                DcsUploadFileModel reply = text == null ? null : JsonConvert.DeserializeObject<DcsUploadFileModel>(text);
                if (reply != null && reply.resCode == 0 && !string.IsNullOrEmpty(reply.data))
                {
                    msg = string.Empty;
                    return reply.data;
                }
                if (reply != null)
                {
                    msg = msg + "(" + reply.resCode + ")";
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("dcs upload " + text, ex);
            }
            return null;
        }

        /// <summary>
        /// A deal's volume (亿) and days weighted by face value, from the bill list DcsDataHelper read
        /// (Qty in 元, Pdays the days from the trade date to each bill's maturity).
        /// </summary>
        public static void SumBills(DataTable bills, DcsOrderModel order)
        {
            decimal qty = 0;
            decimal weighted = 0;
            foreach (DataRow row in bills.Rows)
            {
                decimal q = decimal.Parse(row["Qty"].ToString());
                qty += q;
                weighted += q * Convert.ToDecimal(row["Pdays"]);
            }
            order.volume = (qty / 100000000m).ToString("0.########");
            order.days = qty == 0 ? "0" : (weighted / qty).ToString("0.###");
        }

        /// <summary>
        /// Puts pushed deals into the shown list: a deal shown already (same contractId) is replaced
        /// where it stands, a new one goes first.
        /// </summary>
        public static void Merge(IList<DcsOrderModel> shown, IEnumerable<DcsOrderModel> pushed)
        {
            foreach (DcsOrderModel deal in pushed)
            {
                int index = -1;
                for (int i = 0; i < shown.Count && index < 0; i++)
                {
                    if (shown[i].contractId == deal.contractId)
                    {
                        index = i;
                    }
                }
                if (index >= 0)
                {
                    shown[index] = deal;
                }
                else
                {
                    shown.Insert(0, deal);
                }
            }
        }
    }
}
