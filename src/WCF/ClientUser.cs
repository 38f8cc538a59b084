using System.Collections.Generic;
using ObmeVex.Application.Entity.ProductManage;

namespace ObmeVex.Application.WCF.Entity
{
    /// <summary>
    /// 频道主键（表 Channel 中的固定值）
    /// </summary>
    public static class EnumChannel
    {
        /// <summary>黄金</summary>
        public const string GoldId = "gold";
        /// <summary>成品</summary>
        public const string BookId = "book";
        /// <summary>镶嵌</summary>
        public const string InlayId = "inlay";
        /// <summary>集石</summary>
        public const string Inlay2Id = "inlay2";
        /// <summary>裸石</summary>
        public const string StoneId = "stone";
        /// <summary>戒指</summary>
        public const string RingId = "ring";
    }
}

namespace ObmeVex.Application.WCF.Entity.ClientUser
{
    /// <summary>
    /// 客户端产品查询请求
    /// </summary>
    public class ReqClientGetProductListEntity
    {
        /// <summary>请求账号（只用于区分缓存）</summary>
        public string ManageIdA { get; set; }
        /// <summary>经理：查询其客户可见的产品</summary>
        public string manageId { get; set; }
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
        /// <summary>搜索字符串（匹配标题或货号）</summary>
        public string SearchString { get; set; }
        /// <summary>工厂</summary>
        public List<string> FactoryId { get; set; }
        /// <summary>款式</summary>
        public List<string> CategoryId { get; set; }
        /// <summary>金属</summary>
        public List<string> GoldTypeItemId { get; set; }
        /// <summary>标签</summary>
        public List<string> Tag { get; set; }
        /// <summary>1 只查新品</summary>
        public int NewMark { get; set; }
        /// <summary>1 只查精品</summary>
        public int FineMark { get; set; }
        /// <summary>1 只查特价</summary>
        public int SpecialMark { get; set; }
        /// <summary>集石库存筛选</summary>
        public TempStockInlay StockInlay { get; set; }
        /// <summary>戒指库存筛选</summary>
        public TempStockRing StockRing { get; set; }
    }

    /// <summary>
    /// 客户端查询条件
    /// </summary>
    public class ResClientBaseEntity
    {
        /// <summary>工厂</summary>
        public List<FactoryContactEntity> Factory { get; set; }
        /// <summary>金属</summary>
        public List<FactoryProductGoldTypeItemEntity> GoldTypeItem { get; set; }
        /// <summary>款式</summary>
        public List<FactoryProductCategoryEntity> Category { get; set; }
        /// <summary>标签</summary>
        public List<FlyFactoryProductTagEntity> Tag { get; set; }
        /// <summary>集石分类</summary>
        public List<CategoryItem> Classification { get; set; }
        /// <summary>集石款式项</summary>
        public List<CategoryItem> CategoryItem { get; set; }
        /// <summary>戒指库存按金属</summary>
        public List<CategoryItem> GoldTypeName { get; set; }
        /// <summary>戒指库存按款式</summary>
        public List<CategoryItem> CategoryName { get; set; }
        /// <summary>戒指库存按尺寸</summary>
        public List<CategoryItem> Size { get; set; }
        /// <summary>戒指库存按主石大小</summary>
        public List<CategoryItem> MainStoneSize { get; set; }
    }

    /// <summary>
    /// 镶嵌一体化包请求
    /// </summary>
    public class ReqClientGetNewProductListEntity
    {
    }

    /// <summary>
    /// 镶嵌一体化包结果
    /// </summary>
    public class ResGetNewGoldTypeAndCategory
    {
    }
}
