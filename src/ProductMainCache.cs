/*
 * Builds pipe-delimited cache keys from a client product request and uses them to serve search
 * filter data and paged product lists through CacheFactory, falling back to ProductMainBLL
 * queries. GetSearchByCache and GetListByCache each compose a key from a fixed prefix, the two
 * manage ids, a channel label from GetChannelAsName and any id lists. Both then null that key when
 * tags or a search string are present, so those results are computed but not written back. Results
 * are chosen per channel: Inlay2Id, RingId (grouped stock ring rows) or a default branch.
 * GetNewSearch repeats the filter branching with no cache at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Util.WebControl;
using ObmeVex.Application.Busines.ProductManage;
using ObmeVex.Application.Entity.ProductManage;
using ObmeVex.Cache.Factory;
using ObmeVex.Application.WCF.Entity.ClientUser;
using ObmeVex.Util;
using ObmeVex.Application.WCF.Entity;
using ZBS.ConvertObject;
using ObmeVex.Application.Entity.BaseManage;
using ObmeVex.Application.Entity.CustomerManage;

namespace ObmeVex.Application.Cache
{
    public class ProductMainCache
    {
        /// <summary>
        /// Business layer behind every query here; the field initializer gives each
        /// ProductMainCache instance its own ProductMainBLL.
        /// </summary>
        private ProductMainBLL bll = new ProductMainBLL();

        /// <summary>
        /// Separator placed between key segments; the clearing loops match segments wrapped in it,
        /// such as |ZBSLevel1ClientProduct|.
        /// </summary>
        private static readonly string flag = "|";  //标识符

        /// <summary>
        /// 获取通道名称
        /// </summary>
        /// <param name="ChannelId"></param>
        /// <returns></returns>
        private string GetChannelAsName(string ChannelId) {

            // Compares the id against each EnumChannel id in turn and returns that id's fixed
            // label for the cache key; any id matching none, including null, keeps this default,
            // so all unrecognised channels share one key segment.
            string result = "UnKnown";

            if (EnumChannel.GoldId == ChannelId)
            {
                result = "GoldId";
            }
            else if (EnumChannel.BookId == ChannelId)
            {
                result = "BookId";
            }
            else if (EnumChannel.InlayId == ChannelId)
            {
                result = "InlayId";
            }
            else if (EnumChannel.Inlay2Id == ChannelId)
            {
                result = "Inlay2Id";
            }
            else if (EnumChannel.StoneId == ChannelId)
            {
                result = "StoneId";
            }
            else if (EnumChannel.RingId==ChannelId)
            {
                result = "RingId";
            }

            return result;
        }
        /// <summary>
        /// 获取标签库中的工厂
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResClientBaseEntity GetSearchByCache(ReqClientGetProductListEntity data) {
           

            //首先 判断是否存在缓存  是否更新了缓存  如果更新则返回数据 没有更新则返回缓存
            string cacheKey = flag + EnumCache.ZBSLevel1ClientProduct.ToString() + flag + EnumCache.ZblClient.ToString() + EnumCache.ProductSearch.ToString()+EnumCache.FindCondition.ToString() + flag;

            // Example: ManageIdA "A1", manageId "M2" and the gold channel give prefix +
            // "A1|M2|GoldId|"; each non-empty id list below then appends its comma-joined ids and
            // a separator.
            string currentKey = cacheKey + data.ManageIdA + flag + data.manageId + flag + GetChannelAsName(data.ChannelId) + flag;

            //判断是否有数据权限
            if (data.FactoryId != null && data.FactoryId.Count > 0)
            {
                // Ids are joined in the order given, so the same ids in another order give a
                // different key and a separate entry; a null list and an empty list add nothing
                // and so give the same key.
                currentKey = currentKey + string.Join(",", data.FactoryId) + flag; //工厂Id
            }
            if (data.CategoryId != null && data.CategoryId.Count > 0)
            {
                currentKey = currentKey + string.Join(",", data.CategoryId) + flag; //款式Id
            }
            if (data.GoldTypeItemId != null && data.GoldTypeItemId.Count > 0)
            {
                currentKey = currentKey + string.Join(",", data.GoldTypeItemId) + flag; //金属Id
            }

            // A tag filter turns off caching for this call, because a null key is skipped by the
            // write below.
            if (data.Tag != null && data.Tag.Count > 0) {
                currentKey = null;
            }

            //判断是否有搜索条件：搜索条件一旦有数据则直接 返回
            if (!string.IsNullOrWhiteSpace(data.SearchString)) {
                // Any non-blank search string also turns off caching, so free-text results are
                // never stored.
                currentKey = null;
               

                // This exact search string also clears the cache: each stored key containing
                // either product segment is removed. The request then continues as a normal
                // uncached search with the same text.
                if (data.SearchString == "清理缓存") {
                    // Reads every key in the cache; a null or empty list means nothing is removed.
                    List<string> AllKey = CacheFactory.Cache().GetAllKeys();

                    if (AllKey != null && AllKey.Count > 0)
                    {
                        foreach (string ck in AllKey)
                        {
                            if (ck.Contains("|ZBSLevel1ClientProduct|") || ck.Contains("|ZBSLevel1ClientProductSearch|"))
                            {
                                CacheFactory.Cache().RemoveCache(ck);
                            }
                        }
                    }
                }
            }

            //获取缓存结果
            ResClientBaseEntity rCache =  CacheFactory.Cache().GetCache<ResClientBaseEntity>(currentKey);
            // When no cached entity comes back, the filter data is rebuilt: TempData from
            // GetCommonData is the shared base that the later GetCondition calls take along with
            // the request.
            if (rCache == null) {
                //如果没有缓存
                IEnumerable<TempProduct> TempData = bll.GetCommonData(data);
                // Factories are computed before branching because all three channel branches pass
                // them to the converter.
                IEnumerable<FactoryContactEntity> factorys = bll.GetConditionFactoryByClient(data, TempData);
                // Starts as an empty entity; each branch below replaces it with the converter's
                // result.
                ResClientBaseEntity resClientEntity = new ResClientBaseEntity();

                // Inlay2Id always fetches tags and also fills Classification from a separate query
                // that takes only the request, not TempData.
                if (data.ChannelId == EnumChannel.Inlay2Id)
                {
                    //集石
                    IEnumerable<FactoryProductGoldTypeItemEntity> goldTypeItems = bll.GetConditionGoldTypeItemByClient(data, TempData);
                    IEnumerable<FactoryProductCategoryEntity> categorys = bll.GetConditionCategoryByClient(data, TempData);
                    IEnumerable<FlyFactoryProductTagEntity> tags = bll.GetConditionTagItemByClient(data, TempData);
                    resClientEntity = ClientConvert.ResToGetBaseData(factorys, null, goldTypeItems, categorys, tags, null, true);
                    resClientEntity.Classification =  bll.GetClassifications(data).ToList();
                }
                else if (data.ChannelId == EnumChannel.RingId) {
                    //戒指
                    IEnumerable<TempStockRing> ringData = bll.GetCommonDataRing(data);
                    // Ring filters come from stock ring rows instead of TempData. Each list groups
                    // rows by one field and sorts the groups by key, e.g. gold types B, A, B give
                    // groups A (1 row) and B (2 rows).
                    List<IGrouping<string, TempStockRing>> goldList = ringData.GroupBy(x => x.GoldTypeName).OrderBy(x => x.Key).ToList();
                    List<IGrouping<string, TempStockRing>> categoryList =  ringData.GroupBy(x => x.CategoryName).OrderBy(x => x.Key).ToList();
                    List<IGrouping<string, TempStockRing>> sizeList = ringData.GroupBy(x => x.Size).OrderBy(x => x.Key).ToList();
                    List<IGrouping<string, TempStockRing>> mainstonesizeList = ringData.GroupBy(x => x.MainStoneSize).OrderBy(x => x.Key).ToList();

                    // The ring converter takes only factories and the four grouping lists; no gold
                    // type, category or tag entities are built for this channel.
                    resClientEntity = ClientConvert.ResToSearchStockRing(factorys, goldList, categoryList, sizeList, mainstonesizeList);
                }
                else
                {
                    //镶嵌、成品基础包
                    IEnumerable<FactoryProductGoldTypeItemEntity> goldTypeItems = bll.GetConditionGoldTypeItemByClient(data, TempData);
                    IEnumerable<FactoryProductCategoryEntity> categorys = bll.GetConditionCategoryByClient(data, TempData);
                    IEnumerable<FlyFactoryProductTagEntity> tags = null;
                    // Because && binds tighter than ||, tags are fetched for BookId, or for any
                    // channel reaching here with a non-empty category list; otherwise tags stays
                    // null when passed to the converter.
                    if (data.ChannelId == EnumChannel.BookId || data.CategoryId != null && data.CategoryId.Count > 0)
                    {
                        tags = bll.GetConditionTagItemByClient(data, TempData);
                    }
                    // Same converter call and argument positions as the Inlay2Id branch, with tags
                    // possibly null.
                    resClientEntity = ClientConvert.ResToGetBaseData(factorys, null, goldTypeItems, categorys, tags, null, true);
                }
                //返回的数据可缓存至对应 查询框里
                if (!string.IsNullOrWhiteSpace(currentKey)) {
                    CacheFactory.Cache().WriteCache<ResClientBaseEntity>(resClientEntity, currentKey);
                }
                // The freshly built entity is returned whether or not it was written to the cache.
                return resClientEntity;

            }

            // Cache hit: the stored entity is returned as is, and no business-layer query runs.
            return rCache;

        }

        /// <summary>
        /// Mirrors the branching of GetSearchByCache but builds no key and never reads or writes
        /// the cache, so each call queries the business layer. For Inlay2Id it additionally
        /// attaches CategoryItem from a query that takes only the request.
        /// </summary>
        public ResClientBaseEntity GetNewSearch(ReqClientGetProductListEntity data) {

            IEnumerable<TempProduct> TempData = bll.GetCommonData(data);
            IEnumerable<FactoryContactEntity> factorys = bll.GetConditionFactoryByClient(data, TempData);
            ResClientBaseEntity resClientEntity = new ResClientBaseEntity();

            if (data.ChannelId == EnumChannel.Inlay2Id)
            {
                //集石
                IEnumerable<FactoryProductGoldTypeItemEntity> goldTypeItems = bll.GetConditionGoldTypeItemByClient(data, TempData);
                IEnumerable<FactoryProductCategoryEntity> categorys = bll.GetConditionCategoryByClient(data, TempData);

                IEnumerable<CategoryItem> categoryItems = bll.GetConditionCategoryItemByClient(data);
                
                IEnumerable<FlyFactoryProductTagEntity> tags = bll.GetConditionTagItemByClient(data, TempData);
                resClientEntity = ClientConvert.ResToGetBaseData(factorys, null, goldTypeItems, categorys, tags, null, true);
                resClientEntity.Classification = bll.GetClassifications(data).ToList();
                // Materialised with ToList so the entity holds a concrete list rather than a
                // query.
                resClientEntity.CategoryItem = categoryItems.ToList();
            }
            else if (data.ChannelId == EnumChannel.RingId)
            {
                //戒指
                IEnumerable<TempStockRing> ringData = bll.GetCommonDataRing(data);
                // Same grouping and key ordering as the ring branch of GetSearchByCache.
                List<IGrouping<string, TempStockRing>> goldList = ringData.GroupBy(x => x.GoldTypeName).OrderBy(x => x.Key).ToList();
                List<IGrouping<string, TempStockRing>> categoryList = ringData.GroupBy(x => x.CategoryName).OrderBy(x => x.Key).ToList();
                List<IGrouping<string, TempStockRing>> sizeList = ringData.GroupBy(x => x.Size).OrderBy(x => x.Key).ToList();
                List<IGrouping<string, TempStockRing>> mainstonesizeList = ringData.GroupBy(x => x.MainStoneSize).OrderBy(x => x.Key).ToList();

                resClientEntity = ClientConvert.ResToSearchStockRing(factorys, goldList, categoryList, sizeList, mainstonesizeList);
            }
            else
            {
                //镶嵌、成品基础包
                IEnumerable<FactoryProductGoldTypeItemEntity> goldTypeItems = bll.GetConditionGoldTypeItemByClient(data, TempData);
                IEnumerable<FactoryProductCategoryEntity> categorys = bll.GetConditionCategoryByClient(data, TempData);
                IEnumerable<FlyFactoryProductTagEntity> tags = null;
                if (data.ChannelId == EnumChannel.BookId || data.CategoryId != null && data.CategoryId.Count > 0)
                {
                    tags = bll.GetConditionTagItemByClient(data, TempData);
                }
                resClientEntity = ClientConvert.ResToGetBaseData(factorys, null, goldTypeItems, categorys, tags, null, true);
            }

            return resClientEntity;

        }

        /// <summary>
        /// 获取镶嵌一下一体化包
        /// </summary>
        /// <returns></returns>
        public ResGetNewGoldTypeAndCategory GetNewInlay2IdProductSearch(ReqClientGetNewProductListEntity data) {
            return new ResGetNewGoldTypeAndCategory();
        }

        /// <summary>
        /// 客户端显示数据专用
        /// 根据条件显示搜索出来的产品
        /// </summary>
        /// <param name="pag"></param>
        /// <param name="data"></param> 
        public IEnumerable<ProductMainEntity> GetListByCache(Pagination pag, ReqClientGetProductListEntity data, out int records) {

            // records is assigned at the start because an out parameter must be set on every path
            // before returning.
            records = 0;   
          
            //首先 判断是否存在缓存  是否更新了缓存  如果更新则返回数据 没有更新则返回缓存
            string cacheKey =flag+EnumCache.ZBSLevel1ClientProduct.ToString()+flag+EnumCache.ZblClient.ToString()+EnumCache.ProductSearch.ToString()+EnumCache.All.ToString()+ flag;

            // Uses the same segment layout as the filter search, but with a different prefix, so
            // list entries and filter entries never share a key.
            string currentKey = cacheKey + data.ManageIdA + flag + data.manageId + flag + GetChannelAsName(data.ChannelId) + flag;

            //新品
            if (data.NewMark == 0)
            {
                // Each mark becomes "0" or "1", and any non-zero value counts as 1. Example:
                // NewMark 1, FineMark 0, SpecialMark 0 append "1|0|0|", and NewMark 2 produces the
                // same key as NewMark 1.
                currentKey = currentKey + "0" + flag;
            }
            else
            {
                currentKey = currentKey + "1" + flag;
            }
            //精品
            if (data.FineMark == 0)
            {
                currentKey = currentKey + "0" + flag;
            }
            else
            { 
                currentKey = currentKey + "1" + flag; 
            }
            //特价
            if (data.SpecialMark == 0)
            {
                currentKey = currentKey + "0" + flag;
            }
            else
            {
                currentKey = currentKey + "1" + flag;
            }

            //判断是否有数据权限
            if (data.FactoryId != null && data.FactoryId.Count > 0)
            {
                // Unlabelled comma-joined ids, as in the filter search, so order and
                // empty-versus-null behave the same way.
                currentKey = currentKey + string.Join(",", data.FactoryId) + flag; //工厂Id
            }
            if (data.CategoryId != null && data.CategoryId.Count > 0)
            { 
                currentKey = currentKey + string.Join(",", data.CategoryId) + flag; //款式Id
            }
            if (data.GoldTypeItemId != null && data.GoldTypeItemId.Count > 0)
            {
                currentKey = currentKey + string.Join(",", data.GoldTypeItemId) + flag; //金属Id
            }

            // Stock filters go into the key only for their own channel, as JSON: StockInlay for
            // Inlay2Id and StockRing for RingId. Other channels ignore both objects even when set.
            if (data.ChannelId == EnumChannel.Inlay2Id)
            {
                //库存查询
                if (data.StockInlay != null)
                {
                    currentKey = currentKey + Json.EntityToJson(data.StockInlay) + flag;
                }
            }
            else if (data.ChannelId == EnumChannel.RingId)
            {
                if (data.StockRing != null)
                {
                    currentKey = currentKey + Json.EntityToJson(data.StockRing) + flag;
                }
            }
            //如果有查询条件：有分页条件：获取直接缓存结果，集成进去查询结果
            if (pag.page < 11)
            {
                // The whole Pagination object is serialized into the key, so any difference in its
                // fields gives a separate entry. Only pages below 11 get a key; from page 11 on
                // the key is null and results are not stored.
                currentKey = currentKey + Json.EntityToJson(pag) + flag;
            }
            else
            {
                currentKey = null;
            }


            if (data.Tag != null && data.Tag.Count > 0)
            {
                // Tags turn off caching here too, overriding the page check above.
                currentKey = null;
            }
            //判断是否有搜索条件：搜索条件一旦有数据则直接 返回
            if (!string.IsNullOrWhiteSpace(data.SearchString))
            {
                // A non-blank search string turns off caching regardless of page or filters.
                currentKey = null;
                

                if (data.SearchString == "清理缓存")
                {
                    List<string> AllKey = CacheFactory.Cache().GetAllKeys();

                    if (AllKey != null && AllKey.Count > 0)
                    {
                        foreach (string ck in AllKey)
                        {
                            // Unlike the filter search, this clearing pass matches only the first
                            // product segment.
                            if (ck.Contains("|ZBSLevel1ClientProduct|"))
                            {
                                CacheFactory.Cache().RemoveCache(ck);
                            }
                        }
                    }
                }
            }

            ProductMainEntityCache rCache = null;
            if (rCache == null || rCache.ProductMainEntity == null)
            {
                //如果没有缓存
                IEnumerable<ProductMainEntity> data2 = null;
                // Inlay2Id and RingId read paged stock through GetPageListByClientStock; every
                // other channel uses GetPageListByClient.
                if (data.ChannelId == EnumChannel.Inlay2Id || data.ChannelId == EnumChannel.RingId)
                {
                    data2 = bll.GetPageListByClientStock(pag, data);
                }
                else
                {
                    data2 = bll.GetPageListByClient(pag, data);
                }
                // The total is read from pag after the query, so it is whatever the business call
                // leaves in pag.records.
                records = pag.records;

                //写入缓存
                ProductMainEntityCache nCache = new ProductMainEntityCache();
                nCache.ProductMainEntity = data2;
                nCache.Records = records;
                
                //返回的数据可缓存至对应 查询框里
                if (!string.IsNullOrWhiteSpace(currentKey) && data2.Count() > 0)
                {
                    // BookId and InlayId entries expire 20 minutes after writing, using local
                    // DateTime.Now. Other channels use the write without an expiry argument.
                    if (data.ChannelId == EnumChannel.BookId || data.ChannelId == EnumChannel.InlayId)
                    {
                        //镶嵌-成品-缓存20分钟
                        CacheFactory.Cache().WriteCache<ProductMainEntityCache>(nCache, currentKey, DateTime.Now.AddMinutes(20));
                    }
                    else {
                        //其他模块
                        CacheFactory.Cache().WriteCache<ProductMainEntityCache>(nCache, currentKey);
                    }
                  
                }
                return data2;

            }

            records = rCache.Records;
            return rCache.ProductMainEntity;
        }

        /// <summary>
        /// 二级查询条件
        /// </summary>
        /// <param name="pag"></param>
        /// <param name="data"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        public IEnumerable<ProductMainEntity> GetLevel2Cache(Pagination pag, ReqClientGetProductListEntity data, out int records)
        {

            records = 0;
            string cacheKey = flag + EnumCache.ZBSLevel2ClientProduct.ToString() + flag + EnumCache.Level2.ToString() + EnumCache.ProductSearch.ToString() + EnumCache.All.ToString() + flag;

            string currentKey = cacheKey + data.manageId + flag + data.ChannelId + flag;

            return null;
        }
    }
}
