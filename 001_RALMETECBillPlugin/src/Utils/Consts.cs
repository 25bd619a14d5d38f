using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// All fields are public statics, so an assignment anywhere is seen by every caller in the
    /// process.
    /// </summary>
    public  class Consts
    {
        //单位换算因子
        public static int unit = 0;

        /// <summary>
        /// 做市员的用户名：做市员在票仓看到全市场的票据；为空时没有做市员
        /// </summary>
        public static string M_USER = "";

        //储存图片的路径
        public static string path = "";

        //拆分验票时，每个汇票的最大拆分金额
        public static Dictionary<string, decimal> draweeMoreThanSumDic = new Dictionary<string, decimal>();

        /// <summary>
        /// 背书转让选择背书人
        /// </summary>
        public static Dictionary<string, decimal> TransdraweeMoreThanSumDic = new Dictionary<string, decimal>();

        /// <summary>
        /// 票据删除选择
        /// </summary>
        public static Dictionary<string, decimal> DeletedraweeMoreThanSumDic = new Dictionary<string, decimal>();
        /// <summary>
        /// 储存文件保留路径
        /// </summary>
        public static string Xmlpath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"control\\{LocalEnv.UserInfo.UserId}filereservation.config");

    }
}
