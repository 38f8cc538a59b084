/*
 * Runs the report queries for a manager's clients over a half-open period: registrations, orders,
 * cart additions, interface access, activations and product visits. SQLite groups and counts each
 * result before it is returned. ReportParameter.Get is the one place that converts the request's
 * date strings and bundles manager, period, Top, channel and optional customer ids, and every
 * period query binds through it. Daily series group on a yyyy/MM/dd string, so days with no rows
 * are simply absent. The interface-log queries take an explicit customer id list instead of
 * filtering by manager.
 */
using System;
using System.Collections.Generic;
using ObmeVex.Application.Entity.CustomerManage;
using ObmeVex.Application.Entity.LogData;
using ObmeVex.Application.WCF.Entity.Client;
using ObmeVex.Util;

namespace ObmeVex.Application.Busines
{
    /// <summary>
    /// 报表查询参数：经理、期间（含开始，不含结束）、条数、频道及客户
    /// </summary>
    internal static class ReportParameter
    {
        internal static object Get(ReqClientReportEntity data, List<string> customerIds = null)
        {
            // Convert.ToDateTime parses with the current culture and throws FormatException on
            // text it cannot read. A null string gives DateTime.MinValue. Start is inclusive and
            // end exclusive in every query, so a start at midnight of one day and an end at
            // midnight of the next covers exactly that day. customerIds stays null unless passed,
            // and only the interface-log queries refer to it.
            return new { data.manageId, DateStart = Convert.ToDateTime(data.DateStart), DateEnd = Convert.ToDateTime(data.DateEnd), data.Top, data.ChannelId, customerIds };
        }
    }
}

namespace ObmeVex.Application.Busines.CustomerManage
{
    /// <summary>
    /// 客户管理
    /// </summary>
    public class CustomerBLL
    {
        /// <summary>
        /// 经理的客户
        /// </summary>
        public IEnumerable<CustomerEntity> GetSonOfCustomer(ReqClientReportEntity data)
        {
            // Reads only the id column, which gives the manager's customer list.
            return DbHelper.Query<CustomerEntity>("SELECT CustomerId FROM Customer WHERE ManageId = @manageId", new { data.manageId });
        }
    }

    /// <summary>
    /// 注册客户
    /// </summary>
    public class CustomerTemBLL
    {
        /// <summary>
        /// 期间内经理的每日注册量
        /// </summary>
        public IEnumerable<ResRpRegisterCountEntity> GetRpRegisterCount(ReqClientReportEntity data)
        {
            // GROUP BY 1 and ORDER BY 1 refer to the formatted date. The zero-padded
            // year/month/day form sorts chronologically as text.
            return DbHelper.Query<ResRpRegisterCountEntity>("SELECT strftime('%Y/%m/%d', CreateDate) AS Date, COUNT(*) AS Num FROM Customer_Tem"
                + " WHERE ManageId = @manageId AND CreateDate >= @DateStart AND CreateDate < @DateEnd GROUP BY 1 ORDER BY 1", ReportParameter.Get(data));
        }
    }

    /// <summary>
    /// 订单
    /// </summary>
    public class OrderBLL
    {
        /// <summary>
        /// Shared tail for the order reports. An order counts for the manager through the customer
        /// who placed it, not through any manager column on the order.
        /// </summary>
        private const string period = " FROM Orders o JOIN Customer c ON c.CustomerId = o.CustomerId"
            + " WHERE c.ManageId = @manageId AND o.OrderDate >= @DateStart AND o.OrderDate < @DateEnd";

        /// <summary>
        /// 期间内经理客户的每日订单量
        /// </summary>
        public IEnumerable<ResRpOrderCountByDateEntity> GetRpOrderCountByDate(ReqClientReportEntity data)
        {
            return DbHelper.Query<ResRpOrderCountByDateEntity>("SELECT strftime('%Y/%m/%d', o.OrderDate) AS Date, COUNT(*) AS Num" + period + " GROUP BY 1 ORDER BY 1", ReportParameter.Get(data));
        }
        /// <summary>
        /// 期间内经理客户的各频道订单量
        /// </summary>
        public IEnumerable<ResRpOrderCountByChannelEntity> GetRpOrderCountByChannel(ReqClientReportEntity data)
        {
            // The correlated subquery looks up the channel name for each group and yields null for
            // an id missing from Channel. Groups are listed busiest first.
            return DbHelper.Query<ResRpOrderCountByChannelEntity>("SELECT o.ChannelId, (SELECT ChannelName FROM Channel WHERE ChannelId = o.ChannelId) AS ChannelName, COUNT(*) AS Num"
                + period + " GROUP BY o.ChannelId ORDER BY Num DESC", ReportParameter.Get(data));
        }
        /// <summary>
        /// 期间内经理客户的各金属订单量
        /// </summary>
        public IEnumerable<ResRpOrderCountByGoldTypeItemEntity> GetRpOrderCountByGoldTypeItem(ReqClientReportEntity data)
        {
            // Same shape as the channel report, keyed on metal, with a null name when the metal id
            // is unknown.
            return DbHelper.Query<ResRpOrderCountByGoldTypeItemEntity>("SELECT o.GoldTypeItemId, (SELECT GoldTypeItemName FROM Factory_GoldTypeItem WHERE GoldTypeItemId = o.GoldTypeItemId) AS GoldTypeItemName, COUNT(*) AS Num"
                + period + " GROUP BY o.GoldTypeItemId ORDER BY Num DESC", ReportParameter.Get(data));
        }
    }

    /// <summary>
    /// 购物车
    /// </summary>
    public class CartBLL
    {
        /// <summary>
        /// 期间内经理客户加入购物车的产品，按次数从多到少取前 Top 条
        /// </summary>
        public IEnumerable<ResRpProductCountEntity> GetRpCartProductCount(ReqClientReportEntity data)
        {
            // Title, goods number, image and channel are not aggregated. SQLite allows this, and
            // because they come from the grouped product itself they are the same across the
            // group. A Top of 0 returns no rows, and SQLite treats a negative limit as no limit.
            return DbHelper.Query<ResRpProductCountEntity>("SELECT p.ProductId, COUNT(*) AS Num, p.Title, p.GoodsNo, p.ImgUrl, p.ChannelId FROM Cart ca"
                + " JOIN Customer c ON c.CustomerId = ca.CustomerId JOIN Product_Main p ON p.ProductId = ca.ProductId"
                + " WHERE c.ManageId = @manageId AND ca.CreateDate >= @DateStart AND ca.CreateDate < @DateEnd GROUP BY p.ProductId ORDER BY Num DESC LIMIT @Top", ReportParameter.Get(data));
        }
    }
}

namespace ObmeVex.Application.Busines.LogData
{
    /// <summary>
    /// 接口日志
    /// </summary>
    public static class InterfaceLogBLL
    {
        /// <summary>
        /// Customers come in as an id list through Dapper's IN expansion, not through a manager
        /// filter, so the caller decides whose logs count.
        /// </summary>
        private const string period = " FROM Interface_Log l WHERE l.CustomerId IN @customerIds AND l.AccessDate >= @DateStart AND l.AccessDate < @DateEnd";

        /// <summary>
        /// 期间内有接口访问的客户，每客户一行
        /// </summary>
        public static IEnumerable<InterfaceLogEntity> GetRpActiveCount(ReqClientReportEntity data, List<string> customerIds)
        {
            // DISTINCT gives one row per customer with any access in the period, so the row count
            // is the number of active customers.
            return DbHelper.Query<InterfaceLogEntity>("SELECT DISTINCT l.CustomerId" + period, ReportParameter.Get(data, customerIds));
        }
        /// <summary>
        /// 期间内客户的各接口访问量
        /// </summary>
        public static IEnumerable<ResRpInterTotalCountEntity> GetRpInterTotalCount(ReqClientReportEntity data, List<string> customerIds)
        {
            // Counts every log row for each interface name, most-used first.
            return DbHelper.Query<ResRpInterTotalCountEntity>("SELECT l.InterName, COUNT(*) AS AccessNum" + period + " GROUP BY l.InterName ORDER BY AccessNum DESC", ReportParameter.Get(data, customerIds));
        }
        /// <summary>
        /// 期间内客户的每日各接口访问量，日期为 yyyy/MM/dd
        /// </summary>
        public static IEnumerable<ResRpInterDayCountEntity> GetRpInterDayCount(ReqClientReportEntity data, List<string> customerIds)
        {
            // Groups by day and interface name. There is no ORDER BY, so the row order is whatever
            // SQLite returns.
            return DbHelper.Query<ResRpInterDayCountEntity>("SELECT strftime('%Y/%m/%d', l.AccessDate) AS AccessDate, l.InterName, COUNT(*) AS AccessNum" + period + " GROUP BY 1, 2", ReportParameter.Get(data, customerIds));
        }
    }

    /// <summary>
    /// 激活量
    /// </summary>
    public static class ActivateCountBLL
    {
        /// <summary>
        /// 期间内经理的每日激活量
        /// </summary>
        public static IEnumerable<ResRpActivateCountEntity> GetRpActivateCount(ReqClientReportEntity data)
        {
            // Mirrors the registration report on Activate_Log, counting activations per day for
            // the manager.
            return DbHelper.Query<ResRpActivateCountEntity>("SELECT strftime('%Y/%m/%d', ActivateDate) AS Date, COUNT(*) AS Num FROM Activate_Log"
                + " WHERE ManageId = @manageId AND ActivateDate >= @DateStart AND ActivateDate < @DateEnd GROUP BY 1 ORDER BY 1", ReportParameter.Get(data));
        }
    }

    /// <summary>
    /// 商品访问量
    /// </summary>
    public static class AccessProductCountBLL
    {
        /// <summary>
        /// 期间内经理在该频道的商品访问量，按产品合计，从多到少取前 Top 条
        /// </summary>
        public static IEnumerable<AccessProductCountEntity> GetRpAccessProductCount(ReqClientReportEntity data)
        {
            // Access_Product_Count already holds counts, so they are summed rather than counted.
            // Because the query filters on one ChannelId, also grouping by ChannelId never splits
            // a product.
            return DbHelper.Query<AccessProductCountEntity>("SELECT ProductId, SUM(Num) AS Num, ChannelId FROM Access_Product_Count"
                + " WHERE ManageId = @manageId AND ChannelId = @ChannelId AND AccessDate >= @DateStart AND AccessDate < @DateEnd GROUP BY ProductId, ChannelId ORDER BY Num DESC LIMIT @Top", ReportParameter.Get(data));
        }
    }
}
