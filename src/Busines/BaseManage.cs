using System.Collections.Generic;
using ObmeVex.Application.Entity.BaseManage;
using ObmeVex.Util;

namespace ObmeVex.Application.Busines.BaseManage
{
    /// <summary>
    /// 角色管理
    /// </summary>
    public class RoleBLL
    {
        /// <summary>
        /// 角色缓存键
        /// </summary>
        public string cacheKey = "__RoleCache";

        /// <summary>
        /// 角色列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RoleEntity> GetList()
        {
            return DbHelper.Query<RoleEntity>("SELECT RoleId, OrganizeId, FullName FROM Base_Role");
        }
    }

    /// <summary>
    /// 用户管理
    /// </summary>
    public class UserBLL
    {
        /// <summary>
        /// 用户缓存键
        /// </summary>
        public string cacheKey = "__UserCache";

        /// <summary>
        /// 用户列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<UserEntity> GetList()
        {
            return DbHelper.Query<UserEntity>("SELECT UserId, Account, RealName, OrganizeId, DepartmentId FROM Base_User");
        }
    }
}
