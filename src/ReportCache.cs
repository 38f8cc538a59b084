/*
 * Serves client report statistics through a read-through cache. Each public method builds a string
 * key and asks CacheFactory.Cache() for a stored result. On a miss it computes the result through
 * business-layer classes, writes it back under the same key and returns it. Keys share one prefix
 * made from the flag separator and EnumCache names, then add the method's own name and request
 * fields, so each report type and scope gets its own entry. Several reports first resolve the
 * request's child customers and pass their IDs to the log queries. The product reports add channel
 * names and image URLs built from the configured OSS base address, and the daily interface report
 * fills a four-row block for each day it covers.
 */
using ObmeVex.Application.Busines.CustomerManage;
using ObmeVex.Application.Busines.LogData;
using ObmeVex.Application.Busines.ProductManage;
using ObmeVex.Application.Entity.CustomerManage;
using ObmeVex.Application.Entity.LogData;
using ObmeVex.Application.Entity.ProductManage;
using ObmeVex.Application.WCF.Entity;
using ObmeVex.Application.WCF.Entity.AliOss;
using ObmeVex.Application.WCF.Entity.Client;
using ObmeVex.Cache.Factory;
using ObmeVex.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ObmeVex.Application.Cache
{
    /// <summary>
    /// Holds no per-instance state; the two static fields are shared by all instances, and cached
    /// results live in the store returned by CacheFactory.Cache(), not in this object.
    /// </summary>
    public class ReportCache
    {
        /// <summary>
        /// Separator placed between key segments; changing it changes every key, so entries written
        /// under the old keys would no longer be found.
        /// </summary>
        private static readonly string flag = "|";
        /// <summary>
        /// Read once when the type is initialised. It is joined directly to relative image paths
        /// with nothing added between them, so any slash must come from the configured value or the
        /// stored path.
        /// </summary>
        private static string aliossUrl = Config.GetValue("aliossUrl");

        #region 获取数据
        /// <summary>
        /// 获取在注册统计
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpRegisterCountEntity> GetRpRegisterCount(ReqClientReportEntity data)
        {
            // With EnumCache's member names, the prefix reads |Client|ReportStatisticsData|,
            // because Report, Statistics and Data are joined with no separator between them.
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            // Frame 0 is this method, so its own name becomes a key segment, giving e.g.
            // |Client|ReportStatisticsData|GetRpRegisterCount|m1|<DateType>| for manageId m1.
            // DateStart and DateEnd are not in the key, so requests that differ only in those
            // fields share one cached list.
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            // A null return is the only miss signal; an empty list stored earlier is non-null and
            // is served as a hit, so empty results are cached too.
            List<ResRpRegisterCountEntity> list = CacheFactory.Cache().GetCache<List<ResRpRegisterCountEntity>>(cacheKey);
            if (list == null)
            {
                // On a miss the result is materialised with ToList, so the cache stores a concrete
                // list rather than a deferred query.
                list = new CustomerTemBLL().GetRpRegisterCount(data).ToList();
                if (list == null)
                {
                    list = new List<ResRpRegisterCountEntity>();
                }
                // Written under the same key that was read, so the next call with the same
                // manageId and DateType takes the hit branch.
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// 获取活跃度
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResRpActiveCountEntity GetRpActiveCount(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            // Same key layout as the other reports; the method-name segment keeps this entry apart
            // from the other reports even when manageId and DateType match.
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            ResRpActiveCountEntity rpActiveCountEntity = CacheFactory.Cache().GetCache<ResRpActiveCountEntity>(cacheKey);
            if (rpActiveCountEntity == null)
            {
                // The customer scope is the set GetSonOfCustomer returns for this request; its IDs
                // bound which log rows are counted.
                List<CustomerEntity> customes = new CustomerBLL().GetSonOfCustomer(data).ToList();
                List<string> CustomerIds = customes.Select(u => u.CustomerId).ToList();
                IEnumerable<InterfaceLogEntity> countlist = InterfaceLogBLL.GetRpActiveCount(data, CustomerIds);

                ResRpActiveCountEntity entity = new ResRpActiveCountEntity();
                // Each row returned by the log query adds one to ActiveNum, and AllNum is the
                // number of customers in scope.
                entity.ActiveNum = countlist.Count();
                entity.AllNum = CustomerIds.Count;
                // With no customers in scope the degree is fixed at 0.00 instead of dividing by
                // zero.
                if (entity.AllNum == 0)
                {
                    entity.ActiveDegree = 0.00M;
                }
                else
                {
                    // Decimal division rounded to two places, e.g. 1 active of 3 gives 0.3333 and
                    // then 0.33. Math.Round on decimal rounds midpoints to even by default, so 3
                    // of 8 = 0.375 gives 0.38, while 1 of 8 = 0.125 gives 0.12.
                    entity.ActiveDegree = Math.Round((decimal)entity.ActiveNum / entity.AllNum, 2);
                }
                CacheFactory.Cache().WriteCache(entity, cacheKey);
                return entity;
            }
            else
            {
                return rpActiveCountEntity;
            }
        }

        /// <summary>
        /// 获取激活量
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpActivateCountEntity> GetRpActivateCount(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpActivateCountEntity> rpActivateCountlist = CacheFactory.Cache().GetCache<List<ResRpActivateCountEntity>>(cacheKey);
            if (rpActivateCountlist == null)
            {
                // ActivateCountBLL is called statically here; the result is only materialised and
                // cached, with no reshaping.
                List<ResRpActivateCountEntity> list = ActivateCountBLL.GetRpActivateCount(data).ToList();
                if (list == null)
                {
                    list = new List<ResRpActivateCountEntity>();
                }
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return rpActivateCountlist;
            }

        }

        /// <summary>
        /// 按日统计订单  OrderBLL
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpOrderCountByDateEntity> GetRpOrderCountByDate(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpOrderCountByDateEntity> list = CacheFactory.Cache().GetCache<List<ResRpOrderCountByDateEntity>>(cacheKey);
            if (list == null)
            {
                // OrderBLL produces the per-date aggregation; this method only caches it under the
                // shared key layout.
                list = new OrderBLL().GetRpOrderCountByDate(data).ToList();
                if (list == null)
                {
                    list = new List<ResRpOrderCountByDateEntity>();
                }
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// 按频道统计订单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpOrderCountByChannelEntity> GetRpOrderCountByChannel(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpOrderCountByChannelEntity> list = CacheFactory.Cache().GetCache<List<ResRpOrderCountByChannelEntity>>(cacheKey);
            if (list == null)
            {
                // Same pattern as the per-date order report, with OrderBLL grouping by channel.
                list = new OrderBLL().GetRpOrderCountByChannel(data).ToList();
                if (list == null)
                {
                    list = new List<ResRpOrderCountByChannelEntity>();
                }
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// 按商品款式统计订单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpOrderCountByGoldTypeItemEntity> GetRpOrderCountByGoldTypeItem(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpOrderCountByGoldTypeItemEntity> list = CacheFactory.Cache().GetCache<List<ResRpOrderCountByGoldTypeItemEntity>>(cacheKey);
            if (list == null)
            {
                // Same pattern again, with OrderBLL grouping by product style item.
                list = new OrderBLL().GetRpOrderCountByGoldTypeItem(data).ToList();
                if (list == null)
                {
                    list = new List<ResRpOrderCountByGoldTypeItemEntity>();
                }
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// 统计接口总访问量接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpInterTotalCountEntity> GetRpInterTotalCount(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpInterTotalCountEntity> interTotalCountlist = CacheFactory.Cache().GetCache<List<ResRpInterTotalCountEntity>>(cacheKey);
            if (interTotalCountlist == null)
            {
                // Scoped to the same child-customer IDs as the activity report, so both count log
                // rows over the same customer set.
                List<CustomerEntity> customes = new CustomerBLL().GetSonOfCustomer(data).ToList();
                List<string> CustomerIds = customes.Select(u => u.CustomerId).ToList();
                // Rows from InterfaceLogBLL are cached as returned, without the per-day padding
                // the daily report applies.
                var list = InterfaceLogBLL.GetRpInterTotalCount(data, CustomerIds).ToList();
                if (list == null)
                {
                    list = new List<ResRpInterTotalCountEntity>();
                }
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return interTotalCountlist;
            }
        }

        /// <summary>
        /// 统计接口每天访问量
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpInterDayCountEntity> GetRpInterDayCount(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag;
            List<ResRpInterDayCountEntity> DayCountlist = CacheFactory.Cache().GetCache<List<ResRpInterDayCountEntity>>(cacheKey);
            if (DayCountlist == null)
            {
                // Same customer scoping as the total-count report, but the raw rows are only an
                // input to the padded list built below.
                List<CustomerEntity> customes = new CustomerBLL().GetSonOfCustomer(data).ToList();
                List<string> CustomerIds = customes.Select(u => u.CustomerId).ToList();
                List<ResRpInterDayCountEntity> list = InterfaceLogBLL.GetRpInterDayCount(data, CustomerIds).ToList();

                DateTime StartTime = Convert.ToDateTime(data.DateStart);
                // EndTime is the exclusive bound of the day loop; when DateEnd parses to midnight,
                // that day itself gets no rows.
                DateTime EndTime = Convert.ToDateTime(data.DateEnd);

                // The earliest AccessDate in the result, by ordering the stored values, decides
                // the first day of the loop.
                var firstentity = list.OrderBy(p => p.AccessDate).FirstOrDefault();
                // Either branch replaces the start parsed from DateStart, so the loop begins at
                // the first logged day or, with no rows, today.
                if (firstentity != null)
                {
                    StartTime = Convert.ToDateTime(firstentity.AccessDate);
                }
                else
                {
                    // ToShortDateString drops the time and the parse restores a midnight value,
                    // both using the current culture's date format.
                    StartTime = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                }

                List<ResRpInterDayCountEntity> newlist = new List<ResRpInterDayCountEntity>();
                // A do-while runs at least once, so one day of rows is produced even when EndTime
                // is not after StartTime. Example: starting at day D midnight with EndTime at D+3
                // midnight covers D, D+1 and D+2, giving 12 rows.
                do
                {
                    ResRpInterDayCountEntity entity = new ResRpInterDayCountEntity();

                    // Built as year/MM/dd, with convertNum padding month and day (month 3 and day
                    // 7 become 03 and 07). A log row matches a day only when its AccessDate equals
                    // this string exactly.
                    string strDate = StartTime.Year.ToString() + "/" + convertNum(StartTime.Month) + "/" + convertNum(StartTime.Day);
                    // Where is deferred, so each FirstOrDefault below rescans the full list for
                    // this day.
                    var entitylist = list.Where(p => p.AccessDate == strDate);
                    if (entitylist != null)
                    {
                        // The four interface names are emitted in a fixed order for every day.
                        // Each takes the AccessNum of the first matching row, or 0 when none
                        // matches, so every day always yields exactly four rows.
                        var comentity = entitylist.FirstOrDefault(p => p.InterName == "通用接口");
                        entity.InterName = "通用接口";
                        entity.AccessDate = strDate;
                        if (comentity != null)
                        {
                            entity.AccessNum = comentity.AccessNum;
                        }
                        else
                        {
                            entity.AccessNum = 0;
                        }
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        var factoryentity = entitylist.FirstOrDefault(p => p.InterName == "工厂上货");
                        entity.InterName = "工厂上货";
                        entity.AccessDate = strDate;
                        if (factoryentity != null)
                        {
                            entity.AccessNum = factoryentity.AccessNum;
                        }
                        else
                        {
                            entity.AccessNum = 0;
                        }
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        var buyentity = entitylist.FirstOrDefault(p => p.InterName == "采购下单");
                        entity.InterName = "采购下单";
                        entity.AccessDate = strDate;
                        if (buyentity != null)
                        {
                            entity.AccessNum = buyentity.AccessNum;
                        }
                        else
                        {
                            entity.AccessNum = 0;
                        }
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        var enterpriseentity = entitylist.FirstOrDefault(p => p.InterName == "企业配货");
                        entity.InterName = "企业配货";
                        entity.AccessDate = strDate;
                        if (enterpriseentity != null)
                        {
                            entity.AccessNum = enterpriseentity.AccessNum;
                        }
                        else
                        {
                            entity.AccessNum = 0;
                        }
                        newlist.Add(entity);

                    }
                    else
                    {
                        entity = new ResRpInterDayCountEntity();
                        entity.InterName = "通用接口";
                        entity.AccessDate = strDate;
                        entity.AccessNum = 0;
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        entity.InterName = "工厂上货";
                        entity.AccessDate = strDate;
                        entity.AccessNum = 0;
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        entity.InterName = "采购下单";
                        entity.AccessDate = strDate;
                        entity.AccessNum = 0;
                        newlist.Add(entity);

                        entity = new ResRpInterDayCountEntity();
                        entity.InterName = "企业配货";
                        entity.AccessDate = strDate;
                        entity.AccessNum = 0;
                        newlist.Add(entity);

                    }


                    // Adding whole days keeps StartTime's time of day, which is midnight in the
                    // no-rows case and whatever the parsed AccessDate carries otherwise.
                    StartTime = StartTime.AddDays(1);

                } while (StartTime < EndTime);

                if (newlist == null)
                {
                    newlist = new List<ResRpInterDayCountEntity>();
                }
                // The padded per-day list, not the raw query result, is what gets cached and
                // returned on later hits.
                CacheFactory.Cache().WriteCache(newlist, cacheKey);
                return newlist;
            }
            else
            {
                return DayCountlist;
            }
        }
        /// <summary>
        /// 将1位数字，前面加上0
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string convertNum(int num)
        {
            if (num < 10 && num > 0)
            {
                return "0" + num.ToString();
            }
            return num.ToString();
        }


        /// <summary>
        /// 商品访问量接口  AccessProductCountBLL
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpProductCountEntity> GetRpAccessProductCount(ReqClientReportEntity data)
        {
            // Clamps Top into 10..100 before the key is built, so 5 becomes 10 and 250 becomes
            // 100, and requests for 5 and 10 share one entry. The clamp writes into the caller's
            // data object, so AccessProductCountBLL and the caller both see the clamped value.
            if (data.Top < 10)
            {
                data.Top = 10;
            }
            else if (data.Top > 100)
            {
                data.Top = 100;
            }

            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            // This key also carries Top and ChannelId, so different top-N sizes and channel
            // filters are cached separately.
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag + data.Top.ToString() + flag + data.ChannelId + flag;
            List<ResRpProductCountEntity> list = CacheFactory.Cache().GetCache<List<ResRpProductCountEntity>>(cacheKey);
            if (list == null)
            {
                List<AccessProductCountEntity> accesslist = AccessProductCountBLL.GetRpAccessProductCount(data).ToList();

                List<ResRpProductCountEntity> newlist = new List<ResRpProductCountEntity>();
                // With no access rows the loop is skipped, and an empty list is still cached
                // below.
                if (accesslist != null && accesslist.Count > 0)
                {
                    // The BLL instances are created once and reused for every row in the loop.
                    ProductMainBLL productmainbll = new ProductMainBLL();
                    ChannelBLL channelbll = new ChannelBLL();
                    foreach (var item in accesslist)
                    {
                        // One product lookup per row, plus one channel lookup for found products;
                        // output rows keep the order of accesslist.
                        ProductMainEntity pedit = productmainbll.GetEntity(item.ProductId);
                        ResRpProductCountEntity entity = new ResRpProductCountEntity();
                        entity.ProductId = item.ProductId;
                        entity.Num = item.Num;
                        // A missing product yields only ProductId, Num and a placeholder title;
                        // channel name, goods number and image URL stay unset.
                        if (pedit == null)
                        {
                            entity.Title = "当前商品已售馨或已下架";
                        }
                        else
                        {
                            ChannelEntity chanelentity = channelbll.GetEntity(item.ChannelId);
                            if (chanelentity != null)
                            {
                                entity.ChannelName = chanelentity.ChannelName;
                            }
                            else
                            {
                                // Unknown channel IDs get a fixed fallback name instead of being
                                // left null.
                                entity.ChannelName = "其他频道";
                            }
                            entity.Title = pedit.Title;
                            entity.GoodsNo = pedit.GoodsNo;

                            // Paths without ".com" are treated as relative and prefixed with
                            // aliossUrl. Either way the device-specific suffix from
                            // OssImage.GetOssImageByDevice is appended, so a relative path p
                            // becomes aliossUrl + p + suffix.
                            if (!pedit.ImgUrl.Contains(".com"))
                            {
                                entity.ImgUrl = aliossUrl + pedit.ImgUrl + OssImage.GetOssImageByDevice(data.device);
                            }
                            else
                            {
                                entity.ImgUrl = pedit.ImgUrl + OssImage.GetOssImageByDevice(data.device);
                            }
                        }
                        newlist.Add(entity);

                    }


                }

                CacheFactory.Cache().WriteCache(newlist, cacheKey);
                return newlist;
            }
            else
            {
                return list;
            }

        }

        /// <summary>
        /// 加入购物车产品统计  CartBLL
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<ResRpProductCountEntity> GetRpCartProductCount(ReqClientReportEntity data)
        {
            string cachePrefix = flag + EnumCache.Client.ToString() + flag + EnumCache.Report.ToString() + EnumCache.Statistics.ToString() + EnumCache.Data.ToString() + flag;
            // Unlike the access-product report, Top is used here as given, without clamping, and
            // ChannelId is not part of the key.
            string cacheKey = cachePrefix + new StackTrace().GetFrame(0).GetMethod().Name + flag + data.manageId + flag + data.DateType.ToString() + flag + data.Top.ToString() + flag;
            List<ResRpProductCountEntity> list = CacheFactory.Cache().GetCache<List<ResRpProductCountEntity>>(cacheKey);
            if (list == null)
            {
                // The rows from CartBLL are edited in place before caching, so the stored objects
                // already carry channel names and full image URLs. The rewriting runs only when
                // the cache is filled, not on hits.
                list = new CartBLL().GetRpCartProductCount(data).ToList();
                if (list != null)
                {
                    ChannelBLL channelbll = new ChannelBLL();
                    foreach (var item in list)
                    {
                        // Same channel rule as the access-product report: a found channel supplies
                        // its name, otherwise the fixed fallback name is used.
                        ChannelEntity chanelentity = channelbll.GetEntity(item.ChannelId);
                        if (chanelentity != null)
                        {
                            item.ChannelName = chanelentity.ChannelName;
                        }
                        else
                        {
                            item.ChannelName = "其他频道";
                        }

                        // Same URL rule as the access-product report: relative paths get aliossUrl
                        // in front, and all paths get the device suffix.
                        if (!item.ImgUrl.Contains(".com"))
                        {
                            item.ImgUrl = aliossUrl + item.ImgUrl + OssImage.GetOssImageByDevice(data.device);
                        }
                        else
                        {
                            item.ImgUrl = item.ImgUrl + OssImage.GetOssImageByDevice(data.device);
                        }
                    }
                }
                else
                {
                    list = new List<ResRpProductCountEntity>();
                }
                // The enriched list is written under the key built above, so later calls with the
                // same manageId, DateType and Top return it unchanged.
                CacheFactory.Cache().WriteCache(list, cacheKey);
                return list;
            }
            else
            {
                return list;
            }
        }
        #endregion
    }
}
