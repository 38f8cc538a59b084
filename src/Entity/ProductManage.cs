using System.Collections.Generic;

namespace ObmeVex.Application.Entity.ProductManage
{
    /// <summary>
    /// 产品
    /// </summary>
    public class ProductMainEntity
    {
        /// <summary>产品主键</summary>
        public string ProductId { get; set; }
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
        /// <summary>经理（产品对其客户可见）</summary>
        public string ManageId { get; set; }
        /// <summary>工厂</summary>
        public string FactoryId { get; set; }
        /// <summary>款式</summary>
        public string CategoryId { get; set; }
        /// <summary>金属</summary>
        public string GoldTypeItemId { get; set; }
        /// <summary>标题</summary>
        public string Title { get; set; }
        /// <summary>货号</summary>
        public string GoodsNo { get; set; }
        /// <summary>图片路径</summary>
        public string ImgUrl { get; set; }
        /// <summary>新品（1 是）</summary>
        public int NewMark { get; set; }
        /// <summary>精品（1 是）</summary>
        public int FineMark { get; set; }
        /// <summary>特价（1 是）</summary>
        public int SpecialMark { get; set; }
    }

    /// <summary>
    /// 产品分页缓存
    /// </summary>
    public class ProductMainEntityCache
    {
        /// <summary>当前页产品</summary>
        public IEnumerable<ProductMainEntity> ProductMainEntity { get; set; }
        /// <summary>总记录数</summary>
        public int Records { get; set; }
    }

    /// <summary>
    /// 频道
    /// </summary>
    public class ChannelEntity
    {
        /// <summary>频道主键</summary>
        public string ChannelId { get; set; }
        /// <summary>频道名称</summary>
        public string ChannelName { get; set; }
    }

    /// <summary>
    /// 工厂
    /// </summary>
    public class FactoryContactEntity
    {
        /// <summary>工厂主键</summary>
        public string FactoryId { get; set; }
        /// <summary>工厂名称</summary>
        public string FactoryName { get; set; }
    }

    /// <summary>
    /// 款式
    /// </summary>
    public class FactoryProductCategoryEntity
    {
        /// <summary>款式主键</summary>
        public string CategoryId { get; set; }
        /// <summary>款式名称</summary>
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// 金属
    /// </summary>
    public class FactoryProductGoldTypeItemEntity
    {
        /// <summary>金属主键</summary>
        public string GoldTypeItemId { get; set; }
        /// <summary>金属名称</summary>
        public string GoldTypeItemName { get; set; }
    }

    /// <summary>
    /// 标签
    /// </summary>
    public class FlyFactoryProductTagEntity
    {
        /// <summary>标签主键</summary>
        public string TagId { get; set; }
        /// <summary>标签名称</summary>
        public string TagName { get; set; }
    }

    /// <summary>
    /// 查询条件用的产品（只含分组所需字段）
    /// </summary>
    public class TempProduct
    {
        /// <summary>产品主键</summary>
        public string ProductId { get; set; }
        /// <summary>工厂</summary>
        public string FactoryId { get; set; }
        /// <summary>款式</summary>
        public string CategoryId { get; set; }
        /// <summary>金属</summary>
        public string GoldTypeItemId { get; set; }
    }

    /// <summary>
    /// 戒指库存（也作戒指库存的筛选条件，空值不筛选）
    /// </summary>
    public class TempStockRing
    {
        /// <summary>金属名称</summary>
        public string GoldTypeName { get; set; }
        /// <summary>款式名称</summary>
        public string CategoryName { get; set; }
        /// <summary>尺寸</summary>
        public string Size { get; set; }
        /// <summary>主石大小</summary>
        public string MainStoneSize { get; set; }
    }

    /// <summary>
    /// 集石库存的筛选条件，空值不筛选
    /// </summary>
    public class TempStockInlay
    {
        /// <summary>分类</summary>
        public string Classification { get; set; }
        /// <summary>款式项</summary>
        public string CategoryItem { get; set; }
    }

    /// <summary>
    /// 库存条件项：名称及其库存条数
    /// </summary>
    public class CategoryItem
    {
        /// <summary>名称</summary>
        public string Name { get; set; }
        /// <summary>库存条数</summary>
        public int Count { get; set; }
    }
}
