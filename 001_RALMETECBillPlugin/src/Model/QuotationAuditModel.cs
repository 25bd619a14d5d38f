/*
 * Holds one quotation review row as a bindable model. Each stored property writes its private
 * field and calls the inherited NotifyPropertyChanged with its own name, but only when the new
 * value differs. The read-only Display properties derive text from those fields on every read.
 * They substitute the Consts.EmptDisplay placeholder for blank values, map the Side and Status
 * codes to labels and turn tokens in Maturitydate into Chinese period labels. BrokernameDisPlay
 * looks the broker up through CRMDataHandler on each read, and Clone gives a shallow copy. Most
 * field names mirror QuotationAuditInfo, but no copying between the two types happens here.
 */
using System;
using RALMETEC.Common.CRM;
using RALMETEC.Common.Utils;
using System.Data;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// Relies on BaseModel for NotifyPropertyChanged; ICloneable is met by the MemberwiseClone in
    /// Clone below.
    /// </summary>
    public class QuotationAuditModel : BaseModel , ICloneable
    {
        #region Model
        /// <summary>
        /// Backing fields for the stored properties. All are text except status (int) and isCanSure
        /// (bool), so a new instance reads null for text, 0 for Status and false for IsCanSure. The
        /// Display getters read some of these fields directly and others through their properties,
        /// which return the same values.
        /// </summary>
        private string reviewid;
        private string brokerid;
        private string brokername;
        private string texttopic;
        private string side;
        private string priority;
        private string acceptbank;
        private string directbank;
        private string acceptbankname;
        private string directbankname;
        private string maturitydate;
        private string qty;
        private string unit;
        private string price;
        private string bankcode;
        private string bankid;
        private string trader;
        private string traderid;
        private string remark;
        private int status;
        private string createtime;
        private string updatetime;
        private string closeby;
        private string wechatnum;
        private bool isCanSure;
        #endregion Model

        #region AttributeField

        /// <summary>
        /// Every stored property follows this setter pattern: compare with the field using string
        /// value equality, store the value, then call NotifyPropertyChanged with the property name
        /// as a literal. Assigning an equal value raises nothing. If a property is renamed, its
        /// literal must be renamed too, or the notice will carry the old name.
        /// </summary>
        public string Reviewid
        {
            set
            {
                if (this.reviewid != value)
                {
                    this.reviewid = value;
                    NotifyPropertyChanged("Reviewid");
                }
            }
            get { return this.reviewid; }
        }

        public string Brokerid
        {
            set
            {
                if (this.brokerid != value)
                {
                    this.brokerid = value;
                    NotifyPropertyChanged("Brokerid");
                }
            }
            get { return this.brokerid; }
        }


        /// <summary>
        /// Stored as given; the displayed broker name comes from BrokernameDisPlay's lookup by
        /// brokerid, not from this value.
        /// </summary>
        public string Brokername
        {
            set
            {
                if (this.brokername != value)
                {
                    this.brokername = value;
                    NotifyPropertyChanged("Brokername");
                }
            }
            get { return this.brokername; }
        }

        /// <summary>
        /// Resolves the broker's account name from brokerid on every get instead of using
        /// Brokername. A blank id yields the placeholder without any lookup. Otherwise
        /// SearchBillBrokerByKey(brokerid, 1) runs, and the first row's AccountName column is
        /// returned, or the placeholder when no rows come back. Nothing is cached, so each read
        /// repeats the lookup.
        /// </summary>
        public string BrokernameDisPlay
        {
            get
            {
                string value = string.Empty;
                if (!string.IsNullOrWhiteSpace(brokerid))
                {
                    // Uses the brokerid field directly; setting Brokerid raises a notice named
                    // 'Brokerid' only, none under this property's name.
                    DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(brokerid, 1);

                    if (dt.Rows.Count > 0)
                    {
                        // When several rows match, only the first row's AccountName is used, and a
                        // DBNull cell becomes an empty string through ToString.
                        value = dt.Rows[0]["AccountName"].ToString();
                    }
                    else
                    {
                        value = Consts.EmptDisplay;
                    }
                }
                else
                {
                    value = Consts.EmptDisplay;
                }

                return value;


            }
        }

        /// <summary>The broker's name, which the review grid's broker box shows for its row.</summary>
        public override string ToString()
        {
            // Goes through BrokernameDisPlay, so each call repeats the CRM lookup and nothing is
            // kept between calls.
            return BrokernameDisPlay;
        }

        public string Texttopic
        {
            set
            {
                if (this.texttopic != value)
                {
                    this.texttopic = value;
                    NotifyPropertyChanged("Texttopic");
                }
            }
            get { return this.texttopic; }
        }

        public string Side
        {
            set
            {
                if (this.side != value)
                {
                    this.side = value;
                    NotifyPropertyChanged("Side");
                }
            }
            get { return this.side; }
        }

        /// <summary>
        /// Maps the Side code: '1' gives 'Bid', '2' gives 'Ofr', and any other non-blank text gives
        /// the placeholder. Blank Side is returned unchanged, so null, empty or whitespace pass
        /// straight through instead of becoming the placeholder as they do in PriceDisplay or
        /// AcceptbanknameDisplay.
        /// </summary>
        public string SideDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.side))
                {
                    return this.side;
                }
                else
                {
                    // Matching is exact, so ' 1' or '01' are not '1' and fall to the placeholder.
                    if (Side == "1")
                    {
                        return "Bid";
                    }
                    else if (Side == "2")
                    {
                        return "Ofr";
                    }
                    else
                    {
                        return Consts.EmptDisplay;
                    }
                }
            }
        }

        public string Priority
        {
            set
            {
                if (this.priority != value)
                {
                    this.priority = value;
                    NotifyPropertyChanged("Priority");
                }
            }
            get { return this.priority; }
        }

        public string Acceptbank
        {
            set
            {
                if (this.acceptbank != value)
                {
                    this.acceptbank = value;
                    NotifyPropertyChanged("Acceptbank");
                }
            }
            get { return this.acceptbank; }
        }

        public string Directbank
        {
            set
            {
                if (this.directbank != value)
                {
                    this.directbank = value;
                    NotifyPropertyChanged("Directbank");
                }
            }
            get { return this.directbank; }
        }


        public string Acceptbankname
        {
            set
            {
                if (this.acceptbankname != value)
                {
                    this.acceptbankname = value;
                    NotifyPropertyChanged("Acceptbankname");
                }
            }
            get { return this.acceptbankname; }
        }

        /// <summary>
        /// Blank, empty or whitespace-only names show the Consts.EmptDisplay placeholder, and other
        /// text comes back untrimmed. The same rule drives DirectbanknameDisplay, PriceDisplay and
        /// BankcodeDisplay.
        /// </summary>
        public string AcceptbanknameDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Acceptbankname))
                {
                    return Consts.EmptDisplay;
                }
                else
                {
                    return Acceptbankname;
                }
            }
        }

        public string Directbankname
        {
            set
            {
                if (this.directbankname != value)
                {
                    this.directbankname = value;
                    NotifyPropertyChanged("Directbankname");
                }
            }
            get { return this.directbankname; }
        }

        public string DirectbanknameDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Directbankname))
                {
                    return Consts.EmptDisplay;
                }
                else
                {
                    return Directbankname;
                }

            }
        }

        /// <summary>
        /// MaturitydateDisplay scans this text for token words, so the raw value is stored as given
        /// and shown only through that mapping.
        /// </summary>
        public string Maturitydate
        {
            set
            {
                if (this.maturitydate != value)
                {
                    this.maturitydate = value;
                    NotifyPropertyChanged("Maturitydate");
                }
            }
            get { return this.maturitydate; }
        }



        /// <summary>
        /// Quantity kept as text with no numeric check; QtyDisplay appends Unit directly to it.
        /// </summary>
        public string Qty
        {
            set
            {
                if (this.qty != value)
                {
                    this.qty = value;
                    NotifyPropertyChanged("Qty");
                }
            }
            get { return this.qty; }
        }

        public string Unit
        {
            set
            {
                if (this.unit != value)
                {
                    this.unit = value;
                    NotifyPropertyChanged("Unit");
                }
            }
            get { return this.unit; }
        }

        /// <summary>
        /// Price is text as well; no parsing or number formatting happens anywhere in this model.
        /// </summary>
        public string Price
        {
            set
            {
                if (this.price != value)
                {
                    this.price = value;
                    NotifyPropertyChanged("Price");
                }
            }
            get { return this.price; }
        }

        public string PriceDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Price))
                {
                    return Consts.EmptDisplay;
                }
                else
                {
                    return Price;
                }
            }
        }

        public string Bankcode
        {
            set
            {
                if (this.bankcode != value)
                {
                    this.bankcode = value;
                    NotifyPropertyChanged("Bankcode");
                }
            }
            get { return this.bankcode; }
        }

        public string Bankid
        {
            set
            {
                if (this.bankid != value)
                {
                    this.bankid = value;
                    NotifyPropertyChanged("Bankid");
                }
            }
            get { return this.bankid; }
        }

        /// <summary>
        /// Shows Bankcode only; Bankid never becomes part of the displayed text.
        /// </summary>
        public string BankcodeDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Bankcode))
                {
                    return Consts.EmptDisplay;
                }
                else
                {
                    return Bankcode;
                }

            }
        }

        public string Trader
        {
            set
            {
                if (this.trader != value)
                {
                    this.trader = value;
                    NotifyPropertyChanged("Trader");
                }
            }
            get { return this.trader; }
        }

        public string Traderid
        {
            set
            {
                if (this.traderid != value)
                {
                    this.traderid = value;
                    NotifyPropertyChanged("Traderid");
                }
            }
            get { return this.traderid; }
        }

        public string Remark
        {
            set
            {
                if (this.remark != value)
                {
                    this.remark = value;
                    NotifyPropertyChanged("Remark");
                }
            }
            get { return this.remark; }
        }

        /// <summary>
        /// Only codes 0, 1 and 2 have labels in StatusDisplay; the int default 0 applies until a
        /// value is set.
        /// </summary>
        public int Status
        {
            set
            {
                if (this.status != value)
                {
                    this.status = value;
                    NotifyPropertyChanged("Status");
                }
            }
            get { return this.status; }
        }

        /// <summary>
        /// Maps Status to a label: 0 gives an empty string, 1 the Chinese text for ignored and 2
        /// the Chinese text for confirmed. Any other value, such as -1 or 3, falls through the
        /// default and also yields an empty string, so 0 and unknown codes look the same.
        /// </summary>
        public string StatusDisplay
        {
            get
            {
                string str = string.Empty;
                switch (Status)
                {
                    case 0:
                        str = "";
                        break;
                    case 1:
                        str = "已忽略";
                        break;
                    case 2:
                        str = "已确认";
                        break;
                    default:
                        break;
                }
                return str;
            }
        }

        public string Createtime
        {
            set
            {
                if (this.createtime != value)
                {
                    this.createtime = value;
                    NotifyPropertyChanged("Createtime");
                }
            }
            get { return this.createtime; }
        }

        public string Updatetime
        {
            set
            {
                if (this.updatetime != value)
                {
                    this.updatetime = value;
                    NotifyPropertyChanged("Updatetime");
                }
            }
            get { return this.updatetime; }
        }

        public string Closeby
        {
            set
            {
                if (this.closeby != value)
                {
                    this.closeby = value;
                    NotifyPropertyChanged("Closeby");
                }
            }
            get { return this.closeby; }
        }

        /// <summary>
        /// Feeds WechatnumDisplay and Iswechatnum; setting it raises only 'Wechatnum', with no
        /// notices for those two.
        /// </summary>
        public string Wechatnum
        {
            set
            {
                if (this.wechatnum != value)
                {
                    this.wechatnum = value;
                    NotifyPropertyChanged("Wechatnum");
                }
            }
            get { return this.wechatnum; }
        }


        public bool IsCanSure
        {
            set
            {
                if (this.isCanSure != value)
                {
                    this.isCanSure = value;
                    NotifyPropertyChanged("IsCanSure");
                }
            }
            get { return this.isCanSure; }
        }


        /// <summary>
        /// Always starts with 'wxid: ', so 'abc' shows as 'wxid: abc'. A blank Wechatnum leaves
        /// just the prefix rather than the placeholder.
        /// </summary>
        public string WechatnumDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Wechatnum))
                {
                    return "wxid: ";
                }
                else
                {
                    return "wxid: " + wechatnum;
                }
            }
        }

        /// <summary>
        /// Joins Qty and Unit with no space: Qty '5000' and Unit 'W' give '5000W'. A blank Unit
        /// gives '5000', and a blank Qty gives the placeholder even when Unit is set.
        /// </summary>
        public string QtyDisplay
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Qty))
                {
                    if (!string.IsNullOrWhiteSpace(Unit))
                    {
                        return Qty + Unit;
                    }
                    else
                    {
                        return Qty;
                    }
                }
                else
                {
                    return Consts.EmptDisplay;
                }

            }
        }

        /// <summary>
        /// Turns tokens inside Maturitydate into comma-joined Chinese period labels. The checks run
        /// independently and append in a fixed order: the twelve months, the four quarters, then
        /// Semester, Year, During and Collection. Input order does not matter, so 'Jun Mar' and
        /// 'Mar,Jun' both give the March label, a comma, then the June label. Blank input, or text
        /// with no known token, gives the placeholder.
        /// </summary>
        public string MaturitydateDisplay
        {
            get
            {
                string returnValue = string.Empty;
                if (!string.IsNullOrWhiteSpace(Maturitydate))
                {
                    // Each check is a case-sensitive substring test, so 'jan' does not match, and
                    // a token repeated in the input still adds its label only once.
                    if (Maturitydate.Contains("Jan"))
                    {
                        returnValue += "一月,";

                    }
                    if (Maturitydate.Contains("Feb"))
                    {
                        returnValue += "二月,";

                    }
                    if (Maturitydate.Contains("Mar"))
                    {
                        returnValue += "三月,";
                    }
                    if (Maturitydate.Contains("Apr"))
                    {
                        returnValue += "四月,";

                    }
                    if (Maturitydate.Contains("May"))
                    {
                        returnValue += "五月,";

                    }
                    if (Maturitydate.Contains("Jun"))
                    {
                        returnValue += "六月,";

                    }
                    if (Maturitydate.Contains("Jul"))
                    {
                        returnValue += "七月,";

                    }
                    if (Maturitydate.Contains("Aug"))
                    {
                        returnValue += "八月,";

                    }
                    if (Maturitydate.Contains("Sep"))
                    {
                        returnValue += "九月,";

                    }
                    if (Maturitydate.Contains("Oct"))
                    {
                        returnValue += "十月,";

                    }
                    if (Maturitydate.Contains("Nov"))
                    {
                        returnValue += "十一月,";

                    }
                    if (Maturitydate.Contains("Dec"))
                    {
                        returnValue += "十二月,";

                    }
                    // Quarter tokens are whole words such as 'FirstQuarter', checked after all the
                    // months, so quarter labels always follow any month labels.
                    if (Maturitydate.Contains("FirstQuarter"))
                    {
                        returnValue += "一季度,";

                    }
                    if (Maturitydate.Contains("SecondQuarter"))
                    {
                        returnValue += "二季度,";

                    }
                    if (Maturitydate.Contains("ThirdQuarter"))
                    {
                        returnValue += "三季度,";

                    }
                    if (Maturitydate.Contains("FourthQuarter"))
                    {
                        returnValue += "四季度,";

                    }
                    // Semester, Year, During and Collection come last, each adding its own label
                    // when its word appears anywhere in the text.
                    if (Maturitydate.Contains("Semester"))
                    {
                        returnValue += "半年,";
                    }
                    if (Maturitydate.Contains("Year"))
                    {
                        returnValue += "足年,";
                    }
                    if (Maturitydate.Contains("During"))
                    {
                        returnValue += "年内,";
                    }
                    if (Maturitydate.Contains("Collection"))
                    {
                        returnValue += "托收,";
                    }

                    // A non-empty result means at least one token matched, and TrimEnd drops the
                    // comma left after the last label. When nothing matched, the placeholder is
                    // returned, so unrecognised text such as 'Q1' is never shown raw.
                    if (!string.IsNullOrWhiteSpace(returnValue))
                    {
                        returnValue = returnValue.TrimEnd(',');
                    }
                    else
                    {
                        returnValue = Consts.EmptDisplay;
                    }
                }
                else
                {
                    returnValue = Consts.EmptDisplay;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// True only for a non-blank Wechatnum, the same test WechatnumDisplay uses;
        /// whitespace-only text counts as absent.
        /// </summary>
        public bool Iswechatnum
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Wechatnum))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        #endregion AttributeField

        /// <summary>
        /// MemberwiseClone copies every field shallowly, including any inherited from BaseModel.
        /// The fields declared here are strings, an int and a bool, so assigning through a setter
        /// on the copy leaves the original's values unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
