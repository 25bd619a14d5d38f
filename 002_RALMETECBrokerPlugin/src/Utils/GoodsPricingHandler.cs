/*
 * Keeps the latest price per goods code and tracks which quotes the user has clicked. Prices come
 * in through the BrokerCEDAServer.OnGoodsPrice subscription, replace the stored entry for their
 * code and are passed on to OnNewPrice listeners. In manual mode each quote's isCheck and
 * isFwdCheck flags are reloaded from ClickPriceCacheImpl, and both are reset when a quote's price
 * or settlement changes. Clicks raised through RALMETECHandler mark the clicked quote in that same
 * cache. GetNewPrice reads the store and queues a server subscription for a code it does not hold
 * yet.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.UI;
using RALMETEC.Broker.Plugin.UI.Floating;
using RALMETEC.Broker.Plugin.UI.Manual.Cache;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace RALMETEC.Broker.Plugin.Utils
{
    public class GoodsPricingHandler
    {
        /// <summary>
        /// Created by the static initializer, so the constructor, and with it the two event
        /// subscriptions, runs once.
        /// </summary>
        private static GoodsPricingHandler instance = new GoodsPricingHandler();

        /// <summary>
        /// Latest GoodsPricePo per goodscode; each incoming price replaces the whole stored object
        /// for its code.
        /// </summary>
        ConcurrentDictionary<string, GoodsPricePo> dic = new ConcurrentDictionary<string, GoodsPricePo>();

        public event Action<GoodsPricePo> OnNewPrice;

        public static GoodsPricingHandler Instance
        {
            get { return instance; }
        }

        private GoodsPricingHandler()
        {
            // Prices and clicks both arrive as events, so this object must exist before either
            // event fires for it to catch them.
            BrokerCEDAServer.Instance.OnGoodsPrice += Instance_OnGoodsPrice;
            RALMETECHandler.Instance.OnPriceCheck += Instance_OnPriceCheck;
        }

        /// <summary>
        /// A click on a quote marks it clicked, a spot quote by id and a forward quote by FwdId. A
        /// click with no quote marks nothing.
        /// </summary>
        private void Instance_OnPriceCheck(Model.Manual.ClickPriceType clickPriceType, object e, bool isMouseDrag)
        {
            GoodsVolumePo quote = e as GoodsVolumePo;
            if (quote == null)
            {
                return;
            }
            if (clickPriceType == Model.Manual.ClickPriceType.Fwd)
            {
                quote.isFwdCheck = true;
                ClickPriceCacheImpl.Instance.AddOrUpdateStatus(quote.goodCode, quote.FwdId, true);
            }
            else
            {
                quote.isCheck = true;
                ClickPriceCacheImpl.Instance.AddOrUpdateStatus(quote.goodCode, quote.id, true);
            }
        }

        private void Instance_OnGoodsPrice(GoodsPricePo po)
        {
            // In both modes the stored entry is replaced and OnNewPrice fires. Manual mode also
            // reloads click flags for a code seen for the first time.
            if (SystemParamHandler.IsManualMode())
            {
                bool isNew = false;
                if (dic.ContainsKey(po.goodscode))
                {
                    // isNew ends up true when the code is already stored, so the SetGoodCode pass
                    // below runs only on the first price for a code.
                    isNew = true;
                }

                // The update delegate runs only when an entry already exists. It moves click state
                // from the old price to the new one before the new price takes its place.
                GoodsPricePo newPrice = dic.AddOrUpdate(po.goodscode, po, (key, value) =>
                {
                    UpdatePriceCheckStatus(po, value);
                    return po;
                });

                if (!isNew)
                {
                    // A first price has no older entry to take flags from, so all six quote lists
                    // get their goodCode and cached click flags here.
                    SetGoodCode(dic[newPrice.goodscode].bid, newPrice.goodscode);
                    SetGoodCode(dic[newPrice.goodscode].ofr, newPrice.goodscode);
                    SetGoodCode(dic[newPrice.goodscode].bidSpot, newPrice.goodscode);
                    SetGoodCode(dic[newPrice.goodscode].bidFwd, newPrice.goodscode);
                    SetGoodCode(dic[newPrice.goodscode].ofrFwd, newPrice.goodscode);
                    SetGoodCode(dic[newPrice.goodscode].ofrSpot, newPrice.goodscode);
                }

                OnNewPrice?.Invoke(newPrice);
            }
            else
            {
                GoodsPricePo newPrice = dic.AddOrUpdate(po.goodscode, po, (key, value) =>
                {
                    UpdatePriceCheckStatus(po, value);
                    return po;
                });
                OnNewPrice?.Invoke(newPrice);
            }
        }

        /// <summary>
        /// Bid and ofr ids go into one list, so the cache call receives every id and FwdId still
        /// quoted on either side of this code.
        /// </summary>
        private void UpdatePriceCheckStatus(GoodsPricePo newPrice, GoodsPricePo oldPrice)
        {

            if (SystemParamHandler.IsManualMode())
            {
                List<string> idList = new List<string>();
                SetPriceCheckStatus(newPrice, oldPrice, idList, true);
                SetPriceCheckStatus(newPrice, oldPrice, idList, false);
                ClickPriceCacheImpl.Instance.ClearNotExitId(newPrice.goodscode, idList);
            }
        }

        /// <summary>
        /// Every entry in the list gets the quote's goodCode. Only entries with the same id take
        /// over its two click flags.
        /// </summary>
        private void SetFwdPriceCheckStatus(List<GoodsVolumePo> fwdGoodsVolumePo, GoodsVolumePo oldPrice)
        {
            if (fwdGoodsVolumePo == null) return;
            foreach (GoodsVolumePo goodsVolume in fwdGoodsVolumePo)
            {
                goodsVolume.goodCode = oldPrice.goodCode;
                if (goodsVolume.id.Equals(oldPrice.id))
                {
                    goodsVolume.isFwdCheck = oldPrice.isFwdCheck;
                    goodsVolume.isCheck = oldPrice.isCheck;
                }
            }
        }

        private void SetPriceCheckStatus(GoodsPricePo newPrice, GoodsPricePo oldPrice, List<string> idList,
            bool isGvn)
        {
            // isGvn true means the bid side and false the ofr side. The same flag picks the side
            // GetGoodsVolumePoById searches in the old price.
            List<GoodsVolumePo> newlyGoodsVolumePo = null;
            if (isGvn)
            {
                newlyGoodsVolumePo = newPrice.bid;
            }
            else
            {
                newlyGoodsVolumePo = newPrice.ofr;
            }

            foreach (GoodsVolumePo goodsVolume in newlyGoodsVolumePo)
            {
                goodsVolume.goodCode = newPrice.goodscode;

                //设置价格点击状态
                goodsVolume.isFwdCheck =
                    ClickPriceCacheImpl.Instance.GetStatusById(newPrice.goodscode, goodsVolume.FwdId);
                goodsVolume.isCheck = ClickPriceCacheImpl.Instance.GetStatusById(newPrice.goodscode, goodsVolume.id);

                //如果旧价格与新价格的结算方式或价格变化了，则需重新允许点击报价
                GoodsVolumePo oldNowGoodsVolumePo = GetGoodsVolumePoById(goodsVolume.id, oldPrice, isGvn);
                // A quote id that was not in the old price keeps the flags just read from the
                // cache.
                if (oldNowGoodsVolumePo != null)
                {
                    if (oldNowGoodsVolumePo.price != goodsVolume.price ||
                        !oldNowGoodsVolumePo.SettlementDisplay.Equals(goodsVolume.SettlementDisplay))
                    {
                        // Clearing both the flags and the two cache entries makes a changed quote
                        // clickable again. For example, a quote going from 100.10 to 100.15 at the
                        // same id loses its clicked mark.
                        goodsVolume.isFwdCheck = goodsVolume.isCheck = false;
                        ClickPriceCacheImpl.Instance.AddOrUpdateStatus(newPrice.goodscode,
                            goodsVolume.FwdId,false);
                        ClickPriceCacheImpl.Instance.AddOrUpdateStatus(newPrice.goodscode,
                            goodsVolume.id,false);
                    }
                }

                // The new flags are copied onto the same-id entries in the matching spot and
                // forward lists, so those views show the same state as bid or ofr.
                if (isGvn)
                {
                    SetFwdPriceCheckStatus(newPrice.bidFwd, goodsVolume);
                    SetFwdPriceCheckStatus(newPrice.bidSpot, goodsVolume);
                }
                else
                {
                    SetFwdPriceCheckStatus(newPrice.ofrSpot, goodsVolume);
                    SetFwdPriceCheckStatus(newPrice.ofrFwd, goodsVolume);
                }

                //添加到idList集合，用来清除缓存
                idList.Add(goodsVolume.id);
                idList.Add(goodsVolume.FwdId);
            }
        }

        /// <summary>
        /// Linear search of one side of the old price; the first entry with a matching id wins, and
        /// null means there is no match.
        /// </summary>
        private GoodsVolumePo GetGoodsVolumePoById(string id, GoodsPricePo oldPrice, bool isGvn)
        {
            if (isGvn)
            {
                foreach (GoodsVolumePo goodsVolume in oldPrice.bid)
                {
                    if (goodsVolume.id.Equals(id))
                    {
                        return goodsVolume;
                    }
                }
            }
            else
            {
                foreach (GoodsVolumePo goodsVolume in oldPrice.ofr)
                {
                    if (goodsVolume.id.Equals(id))
                    {
                        return goodsVolume;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null list is skipped. Each entry is stamped with the code and its two flags are
        /// reloaded from the cache by FwdId and id.
        /// </summary>
        private void SetGoodCode(List<GoodsVolumePo> goodPrices, string goodCode)
        {
            if (goodPrices != null)
            {
                foreach (GoodsVolumePo goodsVolume in goodPrices)
                {
                    goodsVolume.goodCode = goodCode;
                    goodsVolume.isFwdCheck =
                        ClickPriceCacheImpl.Instance.GetStatusById(goodsVolume.goodCode, goodsVolume.FwdId);
                    goodsVolume.isCheck =
                        ClickPriceCacheImpl.Instance.GetStatusById(goodsVolume.goodCode, goodsVolume.id);
                }
            }
        }

        public GoodsPricePo GetNewPrice(string code)
        {
            if (dic.ContainsKey(code))
            {
                // Stored prices are refreshed from the click cache before they are returned, so
                // clicks made since the price arrived are shown.
                if (SystemParamHandler.IsManualMode())
                {
                    SetGoodCode(dic[code].bid, code);
                    SetGoodCode(dic[code].ofr, code);
                    SetGoodCode(dic[code].bidSpot, code);
                    SetGoodCode(dic[code].bidFwd, code);
                    SetGoodCode(dic[code].ofrFwd, code);
                    SetGoodCode(dic[code].ofrSpot, code);
                }

                return dic[code];
            }

            // The subscription runs on a pool thread and the caller gets null now. A price for
            // this code enters the store only when OnGoodsPrice later delivers one.
            ThreadPool.QueueUserWorkItem(o =>
            {
                string topic = BrokerCEDAServer.Instance.Topic_Prefix_BorkerPrice + code;
                BrokerCEDAServer.Instance.SubScribeWithImage(new string[] { topic });
            });
            return null;
        }

        public void ShowGoodsPrice(GoodsPo goodsPo)
        {
            // Each panel is taken as the first child of its container on the cached form.
            FindGoodsGUI frm = Cache.FwdFormCacheImpl.Instance.get();

            PricingDetail gDetail = frm.gDetail.Children[0] as PricingDetail;
            FindFwdGoodsUI fwdDetail = frm.fwdDetail.Children[0] as FindFwdGoodsUI;
            BondQuotePanel bondQuotePanel = frm.dp_bondQuotation.Children[0] as BondQuotePanel;

            bondQuotePanel.GoodsPo = goodsPo;
            gDetail.GoodsPo = goodsPo;
            gDetail.ISFwdWind = true;
            gDetail.OnlyShowSpot = true;
            fwdDetail.GoodsPo = goodsPo;
            frm.Title = goodsPo.GoodsCode;
            frm.tbTitle.Text = goodsPo.GoodsCode;

            // The null argument makes Instance_OnPriceCheck mark nothing, but every other
            // OnPriceCheck and AfterOnPriceCheck subscriber still sees a forward click.
            RALMETECHandler.Instance.OnClickPrice(Model.Manual.ClickPriceType.Fwd, null, false);

            gDetail.reset();
            fwdDetail.reset();
            bondQuotePanel.reset();
            // Setting Topmost around Show brings the window to the front without keeping it above
            // other windows afterwards.
            frm.Topmost = true;
            frm.Show();
            frm.Topmost = false;
        }
    }
}
