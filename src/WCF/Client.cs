namespace ObmeVex.Application.WCF.Entity.Client
{
    /// <summary>
    /// 客户端报表请求
    /// </summary>
    public class ReqClientReportEntity
    {
        /// <summary>经理</summary>
        public string manageId { get; set; }
        /// <summary>期间类型（只用于区分缓存）</summary>
        public int DateType { get; set; }
        /// <summary>开始时间（含）</summary>
        public string DateStart { get; set; }
        /// <summary>结束时间（不含）</summary>
        public string DateEnd { get; set; }
        /// <summary>取前几条</summary>
        public int Top { get; set; }
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
        /// <summary>设备</summary>
        public string device { get; set; }
    }

    /// <summary>
    /// 每日注册量
    /// </summary>
    public class ResRpRegisterCountEntity
    {
        /// <summary>日期 yyyy/MM/dd</summary>
        public string Date { get; set; }
        /// <summary>注册量</summary>
        public int Num { get; set; }
    }

    /// <summary>
    /// 每日激活量
    /// </summary>
    public class ResRpActivateCountEntity
    {
        /// <summary>日期 yyyy/MM/dd</summary>
        public string Date { get; set; }
        /// <summary>激活量</summary>
        public int Num { get; set; }
    }

    /// <summary>
    /// 每日订单量
    /// </summary>
    public class ResRpOrderCountByDateEntity
    {
        /// <summary>日期 yyyy/MM/dd</summary>
        public string Date { get; set; }
        /// <summary>订单量</summary>
        public int Num { get; set; }
    }

    /// <summary>
    /// 频道订单量
    /// </summary>
    public class ResRpOrderCountByChannelEntity
    {
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
        /// <summary>频道名称</summary>
        public string ChannelName { get; set; }
        /// <summary>订单量</summary>
        public int Num { get; set; }
    }

    /// <summary>
    /// 金属订单量
    /// </summary>
    public class ResRpOrderCountByGoldTypeItemEntity
    {
        /// <summary>金属</summary>
        public string GoldTypeItemId { get; set; }
        /// <summary>金属名称</summary>
        public string GoldTypeItemName { get; set; }
        /// <summary>订单量</summary>
        public int Num { get; set; }
    }

    /// <summary>
    /// 接口总访问量
    /// </summary>
    public class ResRpInterTotalCountEntity
    {
        /// <summary>接口名称</summary>
        public string InterName { get; set; }
        /// <summary>访问量</summary>
        public int AccessNum { get; set; }
    }

    /// <summary>
    /// 接口每日访问量
    /// </summary>
    public class ResRpInterDayCountEntity
    {
        /// <summary>接口名称</summary>
        public string InterName { get; set; }
        /// <summary>日期 yyyy/MM/dd</summary>
        public string AccessDate { get; set; }
        /// <summary>访问量</summary>
        public int AccessNum { get; set; }
    }

    /// <summary>
    /// 活跃度
    /// </summary>
    public class ResRpActiveCountEntity
    {
        /// <summary>活跃客户数</summary>
        public int ActiveNum { get; set; }
        /// <summary>客户总数</summary>
        public int AllNum { get; set; }
        /// <summary>活跃度</summary>
        public decimal ActiveDegree { get; set; }
    }

    /// <summary>
    /// 商品统计（访问量、加入购物车）
    /// </summary>
    public class ResRpProductCountEntity
    {
        /// <summary>产品主键</summary>
        public string ProductId { get; set; }
        /// <summary>数量</summary>
        public int Num { get; set; }
        /// <summary>标题</summary>
        public string Title { get; set; }
        /// <summary>货号</summary>
        public string GoodsNo { get; set; }
        /// <summary>图片地址</summary>
        public string ImgUrl { get; set; }
        /// <summary>频道</summary>
        public string ChannelId { get; set; }
        /// <summary>频道名称</summary>
        public string ChannelName { get; set; }
    }
}

namespace ObmeVex.Application.WCF.Entity.AliOss
{
    /// <summary>
    /// 图片处理参数
    /// </summary>
    public static class OssImage
    {
        /// <summary>
        /// 按设备屏幕取图片缩放后缀：pc 宽 400，其他设备宽 200
        /// </summary>
        /// <param name="device">设备</param>
        /// <returns></returns>
        public static string GetOssImageByDevice(string device)
        {
            return "?x-oss-process=image/resize,w_" + (device == "pc" ? "400" : "200");
        }
    }
}
