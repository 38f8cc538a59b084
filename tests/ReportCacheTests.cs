/*
 * Tests for ReportCache's per-manager statistics over a seeded period from 2026-12-01 to
 * 2026-12-04. The seed places rows just outside the period, at 2026-11-30 and 2026-12-04 00:00:00,
 * and the register, activate and order reports leave them out. Most tests also check caching: they
 * insert a matching row after the first call and expect the same answer again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Application.WCF.Entity.Client;
using Xunit;

namespace ObmeVex.Application.Cache.Tests
{
    public class ReportCacheTests : TestDb
    {
        private readonly ReportCache cache = new ReportCache();

        public ReportCacheTests()
        {
            // Customers c1 to c8 belong to m1 and c9 to m2. Activate_Log is a copy of
            // Customer_Tem, so registrations and activations give the same daily counts.
            // Access_Product_Count rows each carry a count, so p1 totals 2 + 3 = 5 in the period,
            // and p0 has no Product_Main row.
            Exec(@"INSERT INTO Customer VALUES ('c1', 'm1'), ('c2', 'm1'), ('c3', 'm1'), ('c4', 'm1'), ('c5', 'm1'), ('c6', 'm1'), ('c7', 'm1'), ('c8', 'm1'), ('c9', 'm2');
                   INSERT INTO Customer_Tem VALUES ('m1', '2026-12-01 09:00:00'), ('m1', '2026-12-01 18:00:00'), ('m1', '2026-12-03 23:59:59'),
                       ('m1', '2026-11-30 23:00:00'), ('m1', '2026-12-04 00:00:00'), ('m2', '2026-12-02 10:00:00');
                   INSERT INTO Activate_Log SELECT * FROM Customer_Tem;
                   INSERT INTO Factory_GoldTypeItem VALUES ('g1', '足金'), ('g2', '18K');
                   INSERT INTO Orders VALUES ('c1', 'gold', 'g1', '2026-12-01 10:00:00'), ('c2', 'gold', 'g2', '2026-12-01 11:00:00'), ('c2', 'ring', 'g2', '2026-12-03 11:00:00'),
                       ('c9', 'gold', 'g1', '2026-12-02 10:00:00'), ('c1', 'ring', 'g1', '2026-12-04 00:00:00');
                   INSERT INTO Interface_Log VALUES ('c1', '通用接口', '2026-12-01 08:00:00'), ('c1', '通用接口', '2026-12-01 09:00:00'), ('c2', '通用接口', '2026-12-03 10:00:00'),
                       ('c2', '采购下单', '2026-12-03 11:00:00'), ('c3', '采购下单', '2026-12-02 10:00:00'), ('c3', '工厂上货', '2026-12-02 11:00:00'),
                       ('c4', '通用接口', '2026-11-30 10:00:00'), ('c9', '通用接口', '2026-12-02 10:00:00');
                   INSERT INTO Product_Main (ProductId, ChannelId, Title, GoodsNo, ImgUrl) VALUES ('p1', 'gold', '足金戒指', 'A001', 'img/a.jpg'),
                       ('p2', 'gold', '足金手镯', 'A002', 'https://cdn.example.com/b.jpg'), ('p3', 'x', '其他', 'X001', 'x.jpg');
                   INSERT INTO Access_Product_Count VALUES ('m1', 'p1', 'gold', '2026-12-01 10:00:00', 2), ('m1', 'p1', 'gold', '2026-12-02 10:00:00', 3),
                       ('m1', 'p2', 'gold', '2026-12-02 10:00:00', 4), ('m1', 'p0', 'gold', '2026-12-03 10:00:00', 1), ('m1', 'p3', 'x', '2026-12-03 10:00:00', 9),
                       ('m2', 'p2', 'gold', '2026-12-02 10:00:00', 50), ('m1', 'p2', 'gold', '2026-12-05 10:00:00', 50);
                   INSERT INTO Cart VALUES ('c1', 'p1', '2026-12-01 10:00:00'), ('c2', 'p1', '2026-12-02 10:00:00'), ('c3', 'p1', '2026-12-03 10:00:00'),
                       ('c2', 'p2', '2026-12-02 10:00:00'), ('c3', 'p2', '2026-12-02 10:00:00'), ('c3', 'p3', '2026-12-03 10:00:00'), ('c9', 'p2', '2026-12-02 10:00:00'), ('c1', 'p2', '2026-11-30 10:00:00');");
        }

        private static ReqClientReportEntity Request()
        {
            // Top and ChannelId are read by the product reports; the call may rewrite Top on this
            // object.
            return new ReqClientReportEntity { manageId = "m1", DateType = 1, DateStart = "2026-12-01", DateEnd = "2026-12-04", Top = 5, ChannelId = "gold", device = "pc" };
        }

        /// <summary>
        /// 期间内该经理的统计，且同一 manageId 与 DateType 的第二次调用取自缓存（之后写入的行不可见）
        /// </summary>
        private static void AssertCountsThenCached<T>(Func<ReqClientReportEntity, List<T>> report, Func<T, string> row, string expected, string laterRows)
        {
            Assert.Equal(expected, string.Join(",", report(Request()).Select(row)));
            Exec(laterRows);
            Assert.Equal(expected, string.Join(",", report(Request()).Select(row)));
        }

        [Fact]
        public void GetRpRegisterCount_PerDayOfThePeriod()
        {
            // Only days with rows appear: 12/01 twice, and 12/03 once at 23:59:59.
            AssertCountsThenCached(cache.GetRpRegisterCount, t => t.Date + ":" + t.Num, "2026/12/01:2,2026/12/03:1", "INSERT INTO Customer_Tem VALUES ('m1', '2026-12-02 10:00:00')");
        }

        [Fact]
        public void GetRpActivateCount_PerDayOfThePeriod()
        {
            AssertCountsThenCached(cache.GetRpActivateCount, t => t.Date + ":" + t.Num, "2026/12/01:2,2026/12/03:1", "INSERT INTO Activate_Log VALUES ('m1', '2026-12-02 10:00:00')");
        }

        [Fact]
        public void GetRpOrderCount_PerDayChannelAndGoldTypeItem()
        {
            // The three order reports are joined into one list so a single cache check covers them
            // all. Channel ids come back as names and gold type ids as their names; c9's order
            // belongs to m2, and the 12-04 order lies past the period.
            AssertCountsThenCached(data => new List<string>
            {
                string.Join(",", cache.GetRpOrderCountByDate(data).Select(t => t.Date + ":" + t.Num)),
                string.Join(",", cache.GetRpOrderCountByChannel(data).Select(t => t.ChannelName + ":" + t.Num)),
                string.Join(",", cache.GetRpOrderCountByGoldTypeItem(data).Select(t => t.GoldTypeItemName + ":" + t.Num))
            }, t => t, "2026/12/01:2,2026/12/03:1,黄金:2,戒指:1,18K:2,足金:1", "INSERT INTO Orders VALUES ('c3', 'book', 'g1', '2026-12-02 10:00:00')");
        }

        [Fact]
        public void GetRpInterTotalCount_PerInterfaceOfTheManagersCustomers()
        {
            // c1 called 通用接口 twice and c2 once in the period; c4's call on 11-30 and c9's call
            // under m2 are left out.
            AssertCountsThenCached(cache.GetRpInterTotalCount, t => t.InterName + ":" + t.AccessNum, "通用接口:3,采购下单:2,工厂上货:1", "INSERT INTO Interface_Log VALUES ('c5', '工厂上货', '2026-12-02 10:00:00')");
        }

        [Fact]
        public void GetRpActiveCount_RateOfActiveCustomersOrZeroWithoutCustomers()
        {
            ResRpActiveCountEntity active = cache.GetRpActiveCount(Request());
            // ActiveNum counts the distinct customers c1, c2 and c3 with interface calls in the
            // period, AllNum counts all eight m1 customers, and 3 / 8 = 0.375 comes back as 0.38.
            Assert.Equal(new decimal[] { 3, 8, 0.38M }, new[] { active.ActiveNum, active.AllNum, active.ActiveDegree });
            Exec("INSERT INTO Interface_Log VALUES ('c5', '通用接口', '2026-12-02 10:00:00')");
            // c5's new call does not raise the count, so this report is cached too.
            Assert.Equal(3, cache.GetRpActiveCount(Request()).ActiveNum);
            var none = Request();
            none.manageId = "m3";
            // A manager with no customers gets a rate of 0 instead of dividing by zero.
            Assert.Equal(0, cache.GetRpActiveCount(none).ActiveDegree);
        }

        [Fact]
        public void GetRpInterDayCount_FourRowsADayFromTheFirstLoggedDay()
        {
            // Three days times four interfaces give twelve rows, zeros included. Traced against
            // the seed, each day's order is 通用接口, 工厂上货, 采购下单, 企业配货, so 12/02 reads 0,1,1,0.
            AssertCountsThenCached(cache.GetRpInterDayCount, t => t.AccessNum.ToString(), "2,0,0,0,0,1,1,0,1,0,1,0", "INSERT INTO Interface_Log VALUES ('c5', '企业配货', '2026-12-02 10:00:00')");
            List<ResRpInterDayCountEntity> days = cache.GetRpInterDayCount(Request());
            Assert.Equal("2026/12/01 通用接口", days[0].AccessDate + " " + days[0].InterName);
            Assert.Equal("2026/12/03 企业配货", days[11].AccessDate + " " + days[11].InterName);
        }

        [Fact]
        public void GetRpAccessProductCount_TopProductsWithChannelAndImage()
        {
            var data = Request();
            Dictionary<string, ResRpProductCountEntity> rows = cache.GetRpAccessProductCount(data).ToDictionary(t => t.ProductId);
            // The call rewrote Top from 5 to 10 on the request itself.
            Assert.Equal(10, data.Top);
            // A relative image path gets a host prefix and a resize suffix; p2's absolute address
            // only gets the suffix.
            Assert.Equal("5 黄金 足金戒指 A001 https://img.example/img/a.jpg?x-oss-process=image/resize,w_400",
                string.Join(" ", rows["p1"].Num, rows["p1"].ChannelName, rows["p1"].Title, rows["p1"].GoodsNo, rows["p1"].ImgUrl));
            Assert.Equal("https://cdn.example.com/b.jpg?x-oss-process=image/resize,w_400", rows["p2"].ImgUrl);
            // p0 has counts but no product row, so it gets a fixed title.
            Assert.Equal("当前商品已售馨或已下架", rows["p0"].Title);
            // Only p1, p2 and p0 remain: p3 is of channel x, m2's row belongs to another manager,
            // and the 12-05 row lies past the period.
            Assert.Equal(3, rows.Count);
            Exec("INSERT INTO Access_Product_Count VALUES ('m1', 'p3', 'gold', '2026-12-02 10:00:00', 1)");
            // The new gold row for p3 is not seen, so the result is cached.
            Assert.Equal(3, cache.GetRpAccessProductCount(Request()).Count);
            var other = Request();
            other.ChannelId = "x";
            other.Top = 250;
            Assert.Equal("其他频道", Assert.Single(cache.GetRpAccessProductCount(other)).ChannelName);
            // Top 250 was lowered to 100 on the request, and the channel id x, which has no known
            // name, shows as 其他频道.
            Assert.Equal(100, other.Top);
        }

        [Fact]
        public void GetRpCartProductCount_CartProductsWithChannelAndImage()
        {
            // Carts are counted per product over m1's customers without regard to ChannelId, so p3
            // of channel x appears as 其他频道. c9's cart under m2 and c1's cart from 11-30 are left
            // out.
            AssertCountsThenCached(cache.GetRpCartProductCount, t => t.ProductId + ":" + t.Num + " " + t.ChannelName + " " + t.ImgUrl,
                "p1:3 黄金 https://img.example/img/a.jpg?x-oss-process=image/resize,w_400,p2:2 黄金 https://cdn.example.com/b.jpg?x-oss-process=image/resize,w_400,"
                + "p3:1 其他频道 https://img.example/x.jpg?x-oss-process=image/resize,w_400", "INSERT INTO Cart VALUES ('c4', 'p3', '2026-12-02 10:00:00')");
        }

        [Fact]
        public void Example_RunsTheInterfaceAndProductReports()
        {
            string request = "{\"manageId\": \"m1\", \"DateType\": 2, \"DateStart\": \"2026-12-01\", \"DateEnd\": \"2026-12-04\", \"ChannelId\": \"gold\", \"device\": \"pc\"}";
            // Runs two reports through the example program, with DateType 2 instead of the tests'
            // 1.
            Assert.Contains("\"AccessDate\": \"2026/12/03\"", RunExample("ReportCache", "GetRpInterDayCount", request));
            Assert.Contains("\"Title\": \"足金戒指\"", RunExample("ReportCache", "GetRpAccessProductCount", request));
        }
    }
}
