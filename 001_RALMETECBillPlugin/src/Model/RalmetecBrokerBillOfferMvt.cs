/*
 * Plain record of one offer entry. Every property is a hand-written get and set over its own
 * private field, with no checks, conversions or change notices, so values pass through exactly as
 * assigned. Apart from Seq, which is a nullable int, every value is a string, including Status,
 * the times and numeric-looking fields such as Qty and Price.
 */
using System;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// Marks the type for field-based serialization with the platform's formatters. These write the
    /// private underscore fields, so renaming a field changes the serialized form even when its
    /// property keeps its name.
    /// </summary>
    [Serializable]
    public class RalmetecBrokerBillOfferMvt
    {
        /// <summary>
        /// Reads and writes _id, which starts as an empty string rather than null.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Nullable, so an unset sequence reads as null rather than 0; check HasValue before using
        /// it as a number.
        /// </summary>
        public int? Seq
        {
            get { return _seq; }
            set { _seq = value; }
        }
        public string Side
        {
            get { return _side; }
            set { _side = value; }
        }
        public string Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        public string Acceptbank
        {
            get { return _acceptbank; }
            set { _acceptbank = value; }
        }
        public string Directbank
        {
            get { return _directbank; }
            set { _directbank = value; }
        }
        public string Maturitydate
        {
            get { return _maturitydate; }
            set { _maturitydate = value; }
        }
        public string Maturitydate2
        {
            get { return _maturitydate2; }
            set { _maturitydate2 = value; }
        }
        public string Qty
        {
            get { return _qty; }
            set { _qty = value; }
        }
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        public string Price
        {
            get { return _price; }
            set { _price = value; }
        }
        public string Bankid
        {
            get { return _bankid; }
            set { _bankid = value; }
        }
        public string Bankcode
        {
            get { return _bankcode; }
            set { _bankcode = value; }
        }
        public string Brokerid
        {
            get { return _brokerid; }
            set { _brokerid = value; }
        }
        public string Brokername
        {
            get { return _brokername; }
            set { _brokername = value; }
        }
        /// <summary>
        /// Text here, unlike the int Status of QuotationAuditModel, so no code mapping applies to
        /// it.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
        public string Detailsflag
        {
            get { return _detailsflag; }
            set { _detailsflag = value; }
        }
        public string Companyid
        {
            get { return _companyid; }
            set { _companyid = value; }
        }
        public string Terminal
        {
            get { return _terminal; }
            set { _terminal = value; }
        }
        public string Createtime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }
        public string Updatetime
        {
            get { return _updatetime; }
            set { _updatetime = value; }
        }
        public string Closeby
        {
            get { return _closeby; }
            set { _closeby = value; }
        }
        public string Brokerip
        {
            get { return _brokerip; }
            set { _brokerip = value; }
        }
        /// <summary>
        /// Only _id has an initializer; every other field starts null, _seq included, until its
        /// property is assigned.
        /// </summary>
        private string _id = "";
        private int? _seq;
        private string _side;
        private string _priority;
        private string _acceptbank;
        private string _directbank;
        private string _maturitydate;
        private string _maturitydate2;
        private string _qty;
        private string _unit;
        private string _price;
        private string _bankid;
        private string _bankcode;
        private string _brokerid;
        private string _brokername;
        private string _status;
        private string _detailsflag;
        private string _companyid;
        private string _terminal;
        private string _createtime;
        private string _updatetime;
        private string _closeby;
        private string _brokerip;
    }
}
