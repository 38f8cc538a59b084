/*
 * Tests for ProductMainCache over a small seeded product table. GetSearchByCache builds the filter
 * conditions for a manager's channel, GetNewSearch builds the same conditions without caching, and
 * GetListByCache pages and filters products. Each test starts from the fresh database and empty
 * cache that TestDb prepares, then seeds products of managers m1 and m2. Caching is detected by
 * inserting a row after the first call and checking whether a second call sees it.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Application.Entity.ProductManage;
using ObmeVex.Application.WCF.Entity.ClientUser;
using ObmeVex.Cache.Factory;
using ObmeVex.Util.WebControl;
using Xunit;

namespace ObmeVex.Application.Cache.Tests
{
    public class ProductMainCacheTests : TestDb
    {
        public ProductMainCacheTests()
        {
            // Product_Main columns run id, channel, manager, factory, category, gold type, title,
            // goods number, image, then three flags; the first flag is what NewMark selects (p1).
            // p3 belongs to m2, so m1 never sees factory f3 among gold products until p8 is added.
            // Stock_Inlay and Stock_Ring give several stock lines per product, and the condition
            // lists count those lines by value.
            Exec(@"INSERT INTO Factory_Contact VALUES ('f1', '一厂'), ('f2', '二厂'), ('f3', '三厂');
                   INSERT INTO Factory_Category VALUES ('c1', '戒指'), ('c2', '手镯');
                   INSERT INTO Factory_GoldTypeItem VALUES ('g1', '足金'), ('g2', '18K');
                   INSERT INTO Factory_Tag VALUES ('t1', '婚庆');
                   INSERT INTO Product_Main VALUES ('p1', 'gold', 'm1', 'f1', 'c1', 'g1', '足金戒指', 'A001', 'a.jpg', 1, 0, 0),
                       ('p2', 'gold', 'm1', 'f2', 'c2', 'g2', '足金手镯', 'A002', 'b.jpg', 0, 1, 0),
                       ('p3', 'gold', 'm2', 'f3', 'c1', 'g1', '他人产品', 'A003', 'c.jpg', 0, 0, 0),
                       ('p4', 'book', 'm1', 'f1', 'c1', 'g1', '成品戒指', 'B001', 'd.jpg', 0, 0, 0),
                       ('p5', 'inlay2', 'm1', 'f1', 'c1', 'g2', '集石戒托', 'S001', 'e.jpg', 0, 0, 0),
                       ('p6', 'ring', 'm1', 'f2', 'c1', 'g2', '钻戒', 'R001', 'f.jpg', 0, 0, 0),
                       ('p7', 'ring', 'm1', 'f2', 'c1', 'g2', '对戒', 'R002', 'g.jpg', 0, 0, 0);
                   INSERT INTO Product_Tag VALUES ('p1', 't1'), ('p4', 't1'), ('p5', 't1');
                   INSERT INTO Stock_Inlay VALUES ('p5', '圆形', '单钻'), ('p5', '圆形', '群镶'), ('p5', '方形', '单钻');
                   INSERT INTO Stock_Ring VALUES ('p6', '18K', '女戒', '12', '0.5'), ('p6', 'PT950', '女戒', '13', '0.3'), ('p7', '18K', '男戒', '16', '0.3');");
        }

        private static ReqClientGetProductListEntity Request(string channelId)
        {
            // Every request asks as manager m1, so only p1, p2 and p4 to p7 are in scope; each
            // test adds its filters after this call.
            return new ReqClientGetProductListEntity { ManageIdA = "a1", manageId = "m1", ChannelId = channelId };
        }

        private static void AddGoldProductOfFactory3()
        {
            // Adds a gold product of factory f3 for m1 that only a fresh read can see, so it tells
            // cached results from uncached ones.
            Exec("INSERT INTO Product_Main VALUES ('p8', 'gold', 'm1', 'f3', 'c2', 'g1', '足金项链', 'A008', 'h.jpg', 0, 0, 0)");
        }

        private static string Items(List<CategoryItem> items)
        {
            // Renders condition items as Name:Count joined by commas, for example "圆形:2,方形:1".
            return string.Join(",", items.Select(t => t.Name + ":" + t.Count));
        }

        [Fact]
        public void GetSearchByCache_ConditionsOfTheManagersProductsAreCached()
        {
            var cache = new ProductMainCache();
            ResClientBaseEntity result = cache.GetSearchByCache(Request("gold"));
            // f3 is missing because its only gold product, p3, belongs to m2.
            Assert.Equal(new[] { "一厂", "二厂" }, result.Factory.Select(t => t.FactoryName));
            Assert.Equal(new[] { "18K", "足金" }, result.GoldTypeItem.Select(t => t.GoldTypeItemName));
            Assert.Equal(new[] { "c1", "c2" }, result.Category.Select(t => t.CategoryId));
            // A gold request without a chosen category gets no tag list.
            Assert.Null(result.Tag);
            AddGoldProductOfFactory3();
            // Still two factories after p8 was inserted, so the first result was served from the
            // cache.
            Assert.Equal(2, cache.GetSearchByCache(Request("gold")).Factory.Count);
            var one = Request("gold");
            one.FactoryId = new List<string> { "f1" };
            var two = Request("gold");
            two.FactoryId = new List<string> { "f1", "f2" };
            // A factory filter narrows the factory list to the chosen factories; p8's f3 stays out
            // because neither filter names it.
            Assert.Single(cache.GetSearchByCache(one).Factory);
            Assert.Equal(2, cache.GetSearchByCache(two).Factory.Count);
        }

        [Fact]
        public void GetSearchByCache_TagsOnlyForBookOrAChosenCategory()
        {
            var cache = new ProductMainCache();
            // For the book channel the tags come from its product p4, which carries t1.
            Assert.Equal("婚庆", Assert.Single(cache.GetSearchByCache(Request("book")).Tag).TagName);
            var data = Request("gold");
            data.CategoryId = new List<string> { "c1" };
            ResClientBaseEntity result = cache.GetSearchByCache(data);
            // Choosing category c1 keeps only p1 among m1's gold products, so one factory and p1's
            // tag remain.
            Assert.Equal("f1", Assert.Single(result.Factory).FactoryId);
            Assert.Equal("t1", Assert.Single(result.Tag).TagId);
        }

        [Fact]
        public void GetSearchByCache_NotCachedWithSearchStringOrTag()
        {
            var cache = new ProductMainCache();
            var search = Request("gold");
            search.SearchString = "足金";
            var tagged = Request("gold");
            tagged.Tag = new List<string> { "t1" };
            // "足金" matches the titles of p1 and p2, from f1 and f2; among gold products the tag t1
            // is only on p1.
            Assert.Equal(2, cache.GetSearchByCache(search).Factory.Count);
            Assert.Equal("f1", Assert.Single(cache.GetSearchByCache(tagged).Factory).FactoryId);
            AddGoldProductOfFactory3();
            Exec("INSERT INTO Product_Tag VALUES ('p8', 't1')");
            // Both requests see p8 and its new tag, so neither a search string nor a tag filter is
            // answered from the cache.
            Assert.Equal(3, cache.GetSearchByCache(search).Factory.Count);
            Assert.Equal(2, cache.GetSearchByCache(tagged).Factory.Count);
        }

        [Fact]
        public void GetSearchByCache_StockChannels()
        {
            var cache = new ProductMainCache();
            ResClientBaseEntity inlay = cache.GetSearchByCache(Request("inlay2"));
            Assert.Equal("t1", Assert.Single(inlay.Tag).TagId);
            // Classification counts the Stock_Inlay lines of p5 by shape: two 圆形 lines and one 方形
            // line.
            Assert.Equal("圆形:2,方形:1", Items(inlay.Classification));
            ResClientBaseEntity ring = cache.GetSearchByCache(Request("ring"));
            // Both ring products come from f2; the four lists count the three Stock_Ring lines of
            // p6 and p7 by gold type, style, size and main stone size.
            Assert.Equal("f2", Assert.Single(ring.Factory).FactoryId);
            Assert.Equal("18K:2,PT950:1", Items(ring.GoldTypeName));
            Assert.Equal("女戒:2,男戒:1", Items(ring.CategoryName));
            Assert.Equal("12:1,13:1,16:1", Items(ring.Size));
            Assert.Equal("0.3:2,0.5:1", Items(ring.MainStoneSize));
        }

        [Fact]
        public void GetSearchByCache_ClearCacheRemovesTheProductEntriesOnly()
        {
            var cache = new ProductMainCache();
            cache.GetSearchByCache(Request("gold"));
            new RoleCache().GetList();
            var clear = Request("gold");
            // This search string clears the cached product conditions and still returns a normal
            // result.
            clear.SearchString = "清理缓存";
            Assert.NotNull(cache.GetSearchByCache(clear).Factory);
            List<string> keys = CacheFactory.Cache().GetAllKeys();
            Assert.DoesNotContain(keys, t => t.Contains("|ZBSLevel1ClientProduct|"));
            // Only the role list cached just before remains, so entries of other caches survive
            // the clearing.
            Assert.Single(keys);
        }

        [Fact]
        public void GetNewSearch_NeverCachedAndInlay2CategoryItems()
        {
            var cache = new ProductMainCache();
            // Two factories, then three: p8 is seen at once, so this path reads fresh data on each
            // call.
            Assert.Equal(2, cache.GetNewSearch(Request("gold")).Factory.Count);
            AddGoldProductOfFactory3();
            Assert.Equal(3, cache.GetNewSearch(Request("gold")).Factory.Count);
            ResClientBaseEntity inlay = cache.GetNewSearch(Request("inlay2"));
            // For inlay2 it also counts style items, 单钻 on two lines and 群镶 on one, besides the
            // shapes.
            Assert.Equal("单钻:2,群镶:1", Items(inlay.CategoryItem));
            Assert.Equal("圆形:2,方形:1", Items(inlay.Classification));
        }

        [Fact]
        public void GetListByCache_PageOrderMarksAndFilters()
        {
            var cache = new ProductMainCache();
            int records;
            var page = new Pagination { rows = 1, page = 1, sidx = "Title", sord = "desc" };
            // m1 has two gold products; sorted by title descending, the first one-row page holds
            // p2, and records still reports both.
            Assert.Equal("p2", Assert.Single(cache.GetListByCache(page, Request("gold"), out records)).ProductId);
            Assert.Equal(2, records);
            // Page 3 of one-row pages lies past the two records and comes back empty.
            Assert.Empty(cache.GetListByCache(new Pagination { rows = 1, page = 3 }, Request("gold"), out records));
            var marked = Request("gold");
            marked.NewMark = 1;
            // NewMark 1 keeps only p1, the product whose first flag is set.
            Assert.Equal("p1", Assert.Single(cache.GetListByCache(new Pagination { rows = 10, page = 1 }, marked, out records)).ProductId);
            var filtered = Request("gold");
            filtered.FactoryId = new List<string> { "f2" };
            Assert.Equal("p2", Assert.Single(cache.GetListByCache(new Pagination { rows = 10, page = 1 }, filtered, out records)).ProductId);
            // records counts the filtered rows, here only f2's p2.
            Assert.Equal(1, records);
        }

        [Fact]
        public void GetListByCache_StockChannelsFilterTheirStock()
        {
            var cache = new ProductMainCache();
            int records;
            var page = new Pagination { rows = 10, page = 1 };
            var inlay = Request("inlay2");
            inlay.StockInlay = new TempStockInlay { Classification = "方形" };
            // p5 has a stock line of shape 方形, so it matches.
            Assert.Equal("p5", Assert.Single(cache.GetListByCache(page, inlay, out records)).ProductId);
            inlay.StockInlay.CategoryItem = "群镶";
            // No single p5 line is both 方形 and 群镶, so adding the style filter removes p5: both
            // conditions must hold on the same stock line.
            Assert.Empty(cache.GetListByCache(page, inlay, out records));
            var ring = Request("ring");
            Assert.Equal(2, cache.GetListByCache(page, ring, out records).Count());
            ring.StockRing = new TempStockRing { Size = "16" };
            // Only p7 has a size-16 line; without a stock filter both ring products were listed.
            Assert.Equal("p7", Assert.Single(cache.GetListByCache(page, ring, out records)).ProductId);
            Assert.Equal(1, records);
        }

        [Fact]
        public void Example_SearchesAndListsProducts()
        {
            string request = "{\"manageId\": \"m1\", \"ChannelId\": \"gold\"}";
            // The example program takes a class name, a method name and JSON arguments; for
            // GetListByCache the paging JSON comes before the request, and the output prints the
            // record count.
            Assert.Contains("\"FactoryName\": \"二厂\"", RunExample("ProductMainCache", "GetSearchByCache", request));
            string output = RunExample("ProductMainCache", "GetListByCache", "{\"rows\": 10, \"page\": 1}", request);
            Assert.Contains("\"GoodsNo\": \"A002\"", output);
            Assert.Contains("records: 2", output);
        }
    }
}
