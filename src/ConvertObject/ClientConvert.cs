/*
 * Converts query results into the client response object ResClientBaseEntity. One method copies
 * filter options (factories, metals, categories, tags) into lists. The other turns ring stock
 * groupings into name-and-count items through a shared helper.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Application.Entity.ProductManage;
using ObmeVex.Application.WCF.Entity.ClientUser;

namespace ZBS.ConvertObject
{
    /// <summary>
    /// 客户端结果转换
    /// </summary>
    public class ClientConvert
    {
        /// <summary>
        /// 查询条件转为客户端结果，未查询的标签（null）保持为 null
        /// </summary>
        /// <param name="factorys">工厂</param>
        /// <param name="other">调用方均传 null，不读取</param>
        /// <param name="goldTypeItems">金属</param>
        /// <param name="categorys">款式</param>
        /// <param name="tags">标签</param>
        /// <param name="other2">调用方均传 null，不读取</param>
        /// <param name="isClient">调用方均传 true，不读取</param>
        /// <returns></returns>
        public static ResClientBaseEntity ResToGetBaseData(IEnumerable<FactoryContactEntity> factorys, object other, IEnumerable<FactoryProductGoldTypeItemEntity> goldTypeItems, IEnumerable<FactoryProductCategoryEntity> categorys, IEnumerable<FlyFactoryProductTagEntity> tags, object other2, bool isClient)
        {
            // The factory, metal and category sequences are materialised with ToList and must not
            // be null. Only tags may be null, and they then stay null instead of becoming an empty
            // list, which lets the client tell "not queried" from "none found".
            return new ResClientBaseEntity
            {
                Factory = factorys.ToList(),
                GoldTypeItem = goldTypeItems.ToList(),
                Category = categorys.ToList(),
                Tag = tags?.ToList()
            };
        }

        /// <summary>
        /// 戒指库存分组转为客户端结果：每组的名称及库存条数
        /// </summary>
        /// <param name="factorys">工厂</param>
        /// <param name="goldList">按金属</param>
        /// <param name="categoryList">按款式</param>
        /// <param name="sizeList">按尺寸</param>
        /// <param name="mainstonesizeList">按主石大小</param>
        /// <returns></returns>
        public static ResClientBaseEntity ResToSearchStockRing(IEnumerable<FactoryContactEntity> factorys, List<IGrouping<string, TempStockRing>> goldList, List<IGrouping<string, TempStockRing>> categoryList, List<IGrouping<string, TempStockRing>> sizeList, List<IGrouping<string, TempStockRing>> mainstonesizeList)
        {
            // Each of the four groupings becomes its own item list, kept in the order the groups
            // are given.
            return new ResClientBaseEntity
            {
                Factory = factorys.ToList(),
                GoldTypeName = ToItems(goldList),
                CategoryName = ToItems(categoryList),
                Size = ToItems(sizeList),
                MainStoneSize = ToItems(mainstonesizeList)
            };
        }

        private static List<CategoryItem> ToItems(List<IGrouping<string, TempStockRing>> groups)
        {
            // The key becomes the name and the group size becomes the count: a key "A" grouping
            // three ring rows yields Name "A", Count 3.
            return groups.Select(t => new CategoryItem { Name = t.Key, Count = t.Count() }).ToList();
        }
    }
}
