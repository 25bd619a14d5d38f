/*
 * A smaller service contract covering subscription and unsubscription by string arrays and an
 * OnClear event carrying ClearPo next to a Topic_Clear name. It also has two request/reply calls,
 * for bond search and valuation, that return their reply directly rather than a Task.
 */
using Ats.Foundation.Message;
using Ats.Foundation.Net.Zmq.CEDA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ats.Wpf.Commmon.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Frame.SystemCommon.Extension;
using RALMETEC.Frame.SystemCommon.Event;
using System;
using System.Windows;
using RALMETEC.FrameExtend.Thread;
using RALMETEC.Common.Model.Base;
using RALMETEC.Broker.Plugin.Model.UnderExec;
using Ats.Foundation.Message.ServiceModel;
using RALMETEC.Broker.Plugin.Model.Quote;
using RALMETEC.Common.Utility;
using fVasco.CEDA.v3;
using fVasco.CEDAExtension;
using fVasco.CEDA;
using fVasco.CEDAExtension.api;
using fVasco.CEDAExtension.Helper;
using RALMETEC.Frame.SystemCommon;
using System.Collections.Concurrent;
using RALMETEC.Broker.Plugin.Model.SendOrderSetting;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    public interface IBaseCEDASvr
    {
        void SubScribe(string[] topics);
        void SubScribeWithImage(string[] topics);
        void UnSubScribePricing(string[] topics);
        string Topic_Clear { get; }
        event Action<ClearPo> OnClear;
        /// <summary>
        /// SearchBonds and Valuation return the reply object itself, so the caller waits until it
        /// arrives, which holds a UI thread for that time if called there.
        /// </summary>
        BondsSearchReplyPo SearchBonds(BondsSearchRequestPo request);
        ValuationReplyPo Valuation(ValuationRequestPo request);
    }
}
