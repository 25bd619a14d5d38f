/*
 * Builds shared tables of numbered bank names. Four tables (Bank6Dic, Bank9Dic, Bank3Dic,
 * Bank5Dic) are filled with constant names. Four more are built from
 * InstBankHandler.Instance.dtBank: each row's category code in column 5 picks the table, and its
 * name is taken from column 1. The tables are filled in the constructor, which runs when the
 * static handler field is initialized. So dtBank must already hold its rows by then, and later
 * changes to dtBank do not show up. Keys are the strings "1", "2", and so on, in insertion order.
 */
using RALMETEC.Frame.Utils;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Utils
{
    public class BankType
    {
        #region 实例
        /// <summary>
        /// Created during static initialization. Because the constructor is public, any other new
        /// BankType rebuilds its own tables from scratch.
        /// </summary>
        private static BankType handler = new BankType();

        public static BankType Instance
        {
            get { return handler; }
        }
        #endregion

        #region 字段
        /// <summary>
        /// In each table, keys run from "1" up to the table's size, following the order in which
        /// the names are added in the constructor.
        /// </summary>
        public Dictionary<string, string> Bank6Dic = new Dictionary<string, string>();
        public Dictionary<string, string> Bank9Dic = new Dictionary<string, string>();
        public Dictionary<string, string> Bank3Dic = new Dictionary<string, string>();
        public Dictionary<string, string> Bank5Dic = new Dictionary<string, string>();
        public Dictionary<string, string> BankCityDic = new Dictionary<string, string>();
        public Dictionary<string, string> BankFarmerDic = new Dictionary<string, string>();
        public Dictionary<string, string> BankOtherDic = new Dictionary<string, string>();
        public Dictionary<string, string> BankStateDic = new Dictionary<string, string>();
        public Dictionary<string, string> BankBigDic = new Dictionary<string, string>();
        #endregion

        //无参构造方法
        public BankType()
        {
            Bank6Dic.Clear();
            Bank6Dic.Add("1", "中国工商银行股份有限公司");
            Bank6Dic.Add("2", "中国农业银行股份有限公司");
            Bank6Dic.Add("3", "中国银行股份有限公司");
            Bank6Dic.Add("4", "中国建设银行股份有限公司");
            Bank6Dic.Add("5", "交通银行股份有限公司");
            Bank6Dic.Add("6", "中国邮政储蓄银行股份有限公司");

            Bank9Dic.Clear();
            Bank9Dic.Add("1", "兴业银行股份有限公司");
            Bank9Dic.Add("2", "上海浦东发展银行股份有限公司");
            Bank9Dic.Add("3", "中信银行股份有限公司");
            Bank9Dic.Add("4", "中国光大银行股份有限公司");
            Bank9Dic.Add("5", "中国民生银行股份有限公司");
            Bank9Dic.Add("6", "招商银行股份有限公司");
            Bank9Dic.Add("7", "平安银行股份有限公司");
            Bank9Dic.Add("8", "广发银行股份有限公司");
            Bank9Dic.Add("9", "华夏银行股份有限公司");

            Bank3Dic.Clear();
            Bank3Dic.Add("1", "恒丰银行股份有限公司");
            Bank3Dic.Add("2", "浙商银行股份有限公司");
            Bank3Dic.Add("3", "渤海银行股份有限公司");

            Bank5Dic.Clear();
            Bank5Dic.Add("1", "北京银行股份有限公司");
            Bank5Dic.Add("2", "上海银行股份有限公司");
            Bank5Dic.Add("3", "江苏银行股份有限公司");
            Bank5Dic.Add("4", "南京银行股份有限公司");
            Bank5Dic.Add("5", "宁波银行股份有限公司");

            BankCityDic.Clear();
            BankFarmerDic.Clear();
            BankStateDic.Clear();
            BankBigDic.Clear();
            // Each counter numbers only its own table, so keys stay consecutive within a table
            // however rows with different codes interleave.
            int cityNum = 1;
            int farmerNum = 1;
            int stateNum = 1;
            int bigNum = 1;
            // Example: rows whose column 5 reads "2", "18", "2" give BankCityDic {"1": first row's
            // name, "2": third row's name} and BankFarmerDic {"1": second row's name}. A row with
            // any other code, or a DBNull cell (which converts to an empty string), goes into none
            // of the tables.
            for (int i = 0; i < InstBankHandler.Instance.dtBank.Rows.Count; i++)
            {
                // The cell is compared as text, so a numeric value 2 matches because ToString
                // gives "2". The four codes differ, so a row goes into at most one table.
                if (InstBankHandler.Instance.dtBank.Rows[i][5].ToString().Equals("2"))
                {
                    BankCityDic.Add(cityNum.ToString(), InstBankHandler.Instance.dtBank.Rows[i][1].ToString());
                    cityNum++;
                }
                if (InstBankHandler.Instance.dtBank.Rows[i][5].ToString().Equals("18"))
                {
                    BankFarmerDic.Add(farmerNum.ToString(), InstBankHandler.Instance.dtBank.Rows[i][1].ToString());
                    farmerNum++;
                }
                if (InstBankHandler.Instance.dtBank.Rows[i][5].ToString().Equals("22"))
                {
                    BankStateDic.Add(stateNum.ToString(), InstBankHandler.Instance.dtBank.Rows[i][1].ToString());
                    stateNum++;
                }
                if (InstBankHandler.Instance.dtBank.Rows[i][5].ToString().Equals("21"))
                {
                    BankBigDic.Add(bigNum.ToString(), InstBankHandler.Instance.dtBank.Rows[i][1].ToString());
                    bigNum++;
                }
            }
        }
    }
}
