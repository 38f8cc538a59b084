/*
 * Builds and runs SQLite queries over a client's products. A shared WHERE fragment limits rows to
 * the request's channel and manager and adds optional filters, and the product and stock queries
 * append it. GetCommonData returns a slim row for each matching product, and the
 * GetCondition…ByClient methods turn those rows into the distinct factories, metals, categories
 * and tags to offer as filters. The paging methods use the same fragment for both a total count,
 * written into the Pagination object, and one ordered page. ChannelBLL looks up a single channel
 * by id.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using ObmeVex.Application.Entity.ProductManage;
using ObmeVex.Application.WCF.Entity;
using ObmeVex.Application.WCF.Entity.ClientUser;
using ObmeVex.Util;
using ObmeVex.Util.WebControl;

namespace ObmeVex.Application.Busines.ProductManage
{
    /// <summary>
    /// 产品管理
    /// </summary>
    public class ProductMainBLL
    {
        /// <summary>
        /// 请求的频道、经理及筛选条件（p 为 Product_Main）
        /// </summary>
        private static string Where(ReqClientGetProductListEntity data)
        {
            // Channel and manager are always required. Each later clause is added only for a
            // non-null, non-empty list or a non-blank search, so an empty list means no
            // restriction, not no match.
            string where = " WHERE p.ChannelId = @ChannelId AND p.ManageId = @manageId";
            // Dapper expands IN @FactoryId into one parameter per list element, so with two
            // factory ids the clause accepts products from either factory.
            if (data.FactoryId != null && data.FactoryId.Count > 0)
            {
                where += " AND p.FactoryId IN @FactoryId";
            }
            if (data.CategoryId != null && data.CategoryId.Count > 0)
            {
                where += " AND p.CategoryId IN @CategoryId";
            }
            if (data.GoldTypeItemId != null && data.GoldTypeItemId.Count > 0)
            {
                where += " AND p.GoldTypeItemId IN @GoldTypeItemId";
            }
            // Tags match through the Product_Tag link table, so a product passes if it carries any
            // one of the requested tags.
            if (data.Tag != null && data.Tag.Count > 0)
            {
                where += " AND p.ProductId IN (SELECT ProductId FROM Product_Tag WHERE TagId IN @Tag)";
            }
            // Whitespace-only text adds no clause. SQLite's || operator wraps the bound term in
            // wildcards, so "ab" matches any title or goods number that contains ab.
            if (!string.IsNullOrWhiteSpace(data.SearchString))
            {
                where += " AND (p.Title LIKE '%' || @SearchString || '%' OR p.GoodsNo LIKE '%' || @SearchString || '%')";
            }
            return where;
        }

        /// <summary>
        /// 按请求条件查询的产品（查询条件用）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IEnumerable<TempProduct> GetCommonData(ReqClientGetProductListEntity data)
        {
            // Passing data as the parameter object supplies every @name that Where uses.
            return DbHelper.Query<TempProduct>("SELECT p.ProductId, p.FactoryId, p.CategoryId, p.GoldTypeItemId FROM Product_Main p" + Where(data), data);
        }
        /// <summary>
        /// 产品中的工厂
        /// </summary>
        public IEnumerable<FactoryContactEntity> GetConditionFactoryByClient(ReqClientGetProductListEntity data, IEnumerable<TempProduct> TempData)
        {
            // Distinct ids from the matched products limit the lookup to factories that actually
            // appear among them, sorted by name.
            return DbHelper.Query<FactoryContactEntity>("SELECT FactoryId, FactoryName FROM Factory_Contact WHERE FactoryId IN @ids ORDER BY FactoryName", new { ids = TempData.Select(t => t.FactoryId).Distinct() });
        }
        /// <summary>
        /// 产品中的金属
        /// </summary>
        public IEnumerable<FactoryProductGoldTypeItemEntity> GetConditionGoldTypeItemByClient(ReqClientGetProductListEntity data, IEnumerable<TempProduct> TempData)
        {
            // Same pattern as the factory lookup, keyed on metal ids.
            return DbHelper.Query<FactoryProductGoldTypeItemEntity>("SELECT GoldTypeItemId, GoldTypeItemName FROM Factory_GoldTypeItem WHERE GoldTypeItemId IN @ids ORDER BY GoldTypeItemName", new { ids = TempData.Select(t => t.GoldTypeItemId).Distinct() });
        }
        /// <summary>
        /// 产品中的款式
        /// </summary>
        public IEnumerable<FactoryProductCategoryEntity> GetConditionCategoryByClient(ReqClientGetProductListEntity data, IEnumerable<TempProduct> TempData)
        {
            // Same pattern again, keyed on category ids.
            return DbHelper.Query<FactoryProductCategoryEntity>("SELECT CategoryId, CategoryName FROM Factory_Category WHERE CategoryId IN @ids ORDER BY CategoryName", new { ids = TempData.Select(t => t.CategoryId).Distinct() });
        }
        /// <summary>
        /// 产品中的标签
        /// </summary>
        public IEnumerable<FlyFactoryProductTagEntity> GetConditionTagItemByClient(ReqClientGetProductListEntity data, IEnumerable<TempProduct> TempData)
        {
            // Tags are not a column of the product row, so they are found by joining Product_Tag
            // on the product ids. DISTINCT collapses a tag shared by several products into one
            // row.
            return DbHelper.Query<FlyFactoryProductTagEntity>("SELECT DISTINCT t.TagId, t.TagName FROM Factory_Tag t JOIN Product_Tag pt ON pt.TagId = t.TagId WHERE pt.ProductId IN @ids ORDER BY t.TagName", new { ids = TempData.Select(t => t.ProductId) });
        }

        /// <summary>
        /// 集石库存的分类
        /// </summary>
        public IEnumerable<CategoryItem> GetClassifications(ReqClientGetProductListEntity data)
        {
            return GetStockInlayItems("Classification", data);
        }
        /// <summary>
        /// 集石库存的款式项
        /// </summary>
        public IEnumerable<CategoryItem> GetConditionCategoryItemByClient(ReqClientGetProductListEntity data)
        {
            return GetStockInlayItems("CategoryItem", data);
        }
        private static IEnumerable<CategoryItem> GetStockInlayItems(string column, ReqClientGetProductListEntity data)
        {
            // Groups the stock rows of matching products by the named column and counts them, so a
            // product with three inlay rows adds 3 to its value's count. The column name is
            // concatenated into the SQL text, and both callers pass a fixed name.
            return DbHelper.Query<CategoryItem>("SELECT s." + column + " AS Name, COUNT(*) AS Count FROM Stock_Inlay s JOIN Product_Main p ON p.ProductId = s.ProductId" + Where(data) + " GROUP BY s." + column + " ORDER BY Name", data);
        }
        /// <summary>
        /// 戒指库存
        /// </summary>
        public IEnumerable<TempStockRing> GetCommonDataRing(ReqClientGetProductListEntity data)
        {
            // Returns one ungrouped row for each ring stock row of a matching product.
            // ClientConvert.ResToSearchStockRing takes these rows grouped by each of the four
            // fields.
            return DbHelper.Query<TempStockRing>("SELECT s.GoldTypeName, s.CategoryName, s.Size, s.MainStoneSize FROM Stock_Ring s JOIN Product_Main p ON p.ProductId = s.ProductId" + Where(data), data);
        }

        /// <summary>
        /// 客户端产品分页，pag.records 为总数
        /// </summary>
        public IEnumerable<ProductMainEntity> GetPageListByClient(Pagination pag, ReqClientGetProductListEntity data)
        {
            // The extra filter is empty, so this pages like the stock variant but without any
            // stock restriction.
            return GetPage(pag, data, "", new DynamicParameters(data));
        }
        /// <summary>
        /// 客户端库存产品分页（集石按 StockInlay、戒指按 StockRing 筛选库存），pag.records 为总数
        /// </summary>
        public IEnumerable<ProductMainEntity> GetPageListByClientStock(Pagination pag, ReqClientGetProductListEntity data)
        {
            // DynamicParameters starts from the request so the stock filter values can be added
            // alongside the base parameters.
            var param = new DynamicParameters(data);
            string stock;
            // The ring channel filters on Stock_Ring, and every other channel falls through to
            // Stock_Inlay.
            if (data.ChannelId == EnumChannel.RingId)
            {
                // A missing StockRing becomes an empty one, so all four parameters bind as null
                // and each "@x IS NULL OR" test passes. The subquery then only requires that the
                // product has some ring stock row.
                param.AddDynamicParams(data.StockRing ?? new TempStockRing());
                stock = "SELECT ProductId FROM Stock_Ring WHERE (@GoldTypeName IS NULL OR GoldTypeName = @GoldTypeName) AND (@CategoryName IS NULL OR CategoryName = @CategoryName)"
                    + " AND (@Size IS NULL OR Size = @Size) AND (@MainStoneSize IS NULL OR MainStoneSize = @MainStoneSize)";
            }
            else
            {
                // The two inlay fields get the same null handling.
                param.AddDynamicParams(data.StockInlay ?? new TempStockInlay());
                stock = "SELECT ProductId FROM Stock_Inlay WHERE (@Classification IS NULL OR Classification = @Classification) AND (@CategoryItem IS NULL OR CategoryItem = @CategoryItem)";
            }
            // The filter starts with AND because it follows Where's mandatory clauses.
            return GetPage(pag, data, " AND p.ProductId IN (" + stock + ")", param);
        }
        private static IEnumerable<ProductMainEntity> GetPage(Pagination pag, ReqClientGetProductListEntity data, string filter, DynamicParameters param)
        {
            string where = Where(data) + filter;
            // Marks narrow the result only when set: a nonzero flag requires the product's mark to
            // be 1, while zero leaves the mark unchecked.
            if (data.NewMark != 0)
            {
                where += " AND p.NewMark = 1";
            }
            if (data.FineMark != 0)
            {
                where += " AND p.FineMark = 1";
            }
            if (data.SpecialMark != 0)
            {
                where += " AND p.SpecialMark = 1";
            }
            // The total is counted over the same WHERE and parameters before paging and stored in
            // pag, so the caller gets the full match count next to one page.
            pag.records = DbHelper.Query<int>("SELECT COUNT(*) FROM Product_Main p" + where, param).First();
            // 排序列只取产品的字段名
            string sort = typeof(ProductMainEntity).GetProperty(pag.sidx ?? "") != null ? pag.sidx : "ProductId";
            param.Add("rows", pag.rows);
            // Example: page 3 with 20 rows gives offset 40 and returns rows 41 to 60 of the
            // ordered set. Page 1 starts at offset 0.
            param.Add("offset", (pag.page - 1) * pag.rows);
            // Any sord other than exactly "desc" sorts ascending. The ProductId fallback keeps a
            // defined order when sidx is null or is not a product property.
            return DbHelper.Query<ProductMainEntity>("SELECT p.* FROM Product_Main p" + where + " ORDER BY p." + sort + (pag.sord == "desc" ? " DESC" : " ASC") + " LIMIT @rows OFFSET @offset", param);
        }

        /// <summary>
        /// 产品实体
        /// </summary>
        /// <param name="productId">产品主键</param>
        /// <returns>未找到返回 null</returns>
        public ProductMainEntity GetEntity(string productId)
        {
            // Matches the exact key, and FirstOrDefault gives null when no row exists.
            return DbHelper.Query<ProductMainEntity>("SELECT * FROM Product_Main WHERE ProductId = @productId", new { productId }).FirstOrDefault();
        }
    }

    /// <summary>
    /// 频道管理
    /// </summary>
    public class ChannelBLL
    {
        /// <summary>
        /// 频道实体
        /// </summary>
        /// <param name="channelId">频道主键</param>
        /// <returns>未找到返回 null</returns>
        public ChannelEntity GetEntity(string channelId)
        {
            // Matches the exact key, and FirstOrDefault gives null for an unknown channel.
            return DbHelper.Query<ChannelEntity>("SELECT ChannelId, ChannelName FROM Channel WHERE ChannelId = @channelId", new { channelId }).FirstOrDefault();
        }
    }
}
