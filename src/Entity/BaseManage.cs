namespace ObmeVex.Application.Entity.BaseManage
{
    /// <summary>
    /// 角色
    /// </summary>
    public class RoleEntity
    {
        /// <summary>角色主键</summary>
        public string RoleId { get; set; }
        /// <summary>机构主键</summary>
        public string OrganizeId { get; set; }
        /// <summary>角色名称</summary>
        public string FullName { get; set; }
    }

    /// <summary>
    /// 用户
    /// </summary>
    public class UserEntity
    {
        /// <summary>用户主键</summary>
        public string UserId { get; set; }
        /// <summary>账户</summary>
        public string Account { get; set; }
        /// <summary>真实姓名</summary>
        public string RealName { get; set; }
        /// <summary>机构主键</summary>
        public string OrganizeId { get; set; }
        /// <summary>部门主键</summary>
        public string DepartmentId { get; set; }
    }
}

namespace ObmeVex.Application.Entity.WebApp
{
    /// <summary>
    /// App 端用户信息
    /// </summary>
    public class appUserInfoModel
    {
        /// <summary>用户主键</summary>
        public string UserId { get; set; }
        /// <summary>账户</summary>
        public string Account { get; set; }
        /// <summary>真实姓名</summary>
        public string RealName { get; set; }
        /// <summary>机构主键</summary>
        public string OrganizeId { get; set; }
        /// <summary>部门主键</summary>
        public string DepartmentId { get; set; }
    }
}
