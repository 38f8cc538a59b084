namespace ObmeVex.Application.Entity.CustomerManage
{
    /// <summary>
    /// 客户
    /// </summary>
    public class CustomerEntity
    {
        /// <summary>客户主键</summary>
        public string CustomerId { get; set; }
    }
}

namespace ObmeVex.Application.Entity.LogData
{
    /// <summary>
    /// 接口日志（活跃客户）
    /// </summary>
    public class InterfaceLogEntity
    {
        /// <summary>客户主键</summary>
        public string CustomerId { get; set; }
    }

    /// <summary>
    /// 商品访问量
    /// </summary>
    public class AccessProductCountEntity
    {
        /// <summary>产品主键</summary>
        public string ProductId { get; set; }
        /// <summary>访问量</summary>
        public int Num { get; set; }
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
    }
}
