/*
 * Declares the CRM lookups the bill screens rely on. The six list queries take a resultNum
 * argument and return either DataTable rows or DataGridDataPo lists. The four single lookups each
 * return one model: an institution by key, a trader by id or by institution and name, and a broker
 * by id.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common.Model.CRM;
using System.Collections.Generic;
using System.Data;

namespace RALMETEC.Bill.Plugin.CRM
{
    /// <summary>
    /// 票据的 CRM 查询 (institutions, traders and brokers of the bill business).
    /// </summary>
    public interface ICRMService
    {
        DataTable GetContactByIn(string instkeys, int resultNum);
        DataTable GetBrokerBykey(string instkeys, int resultNum);
        DataTable GetAllBroker(int resultNum);
        DataTable GetBrokerWithFilters(string brokerName, string filterName, int resultNum);
        List<DataGridDataPo> GetContactByCondition(string instkeys, string nameKey, int resultNum);
        List<DataGridDataPo> GetContactByInst(string instkeys, int resultNum);
        CrmInst GetInstBykey(string instkeys);
        DataGridDataPo GetTraderBykey(string traderid);
        DataGridDataPo GetTraderByName(string instId, string traderName);
        BrokerInfoPo GetBrokerInfoById(string brokerId);
    }
}
