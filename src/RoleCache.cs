/*
 * Serves the role list through CacheFactory under RoleBLL's cacheKey, loading it from RoleBLL on a
 * miss and writing it back. The organize filter and the single-role lookup reuse that one list in
 * memory instead of querying again.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Application.Busines.BaseManage;
using ObmeVex.Cache.Factory;
using ObmeVex.Application.Entity.BaseManage;

namespace ObmeVex.Application.Cache
{
    /// <summary>
    /// 角色缓存类
    /// </summary>
    public class RoleCache
    {
        private RoleBLL busines = new RoleBLL();
        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RoleEntity> GetList()
        {
            // A null cache result counts as a miss; the loaded list is stored under the same key
            // so later calls skip RoleBLL.
            IEnumerable<RoleEntity> data = CacheFactory.Cache().GetCache<IEnumerable<RoleEntity>>(busines.cacheKey);
            if (data == null)
            {
                data = busines.GetList();
                CacheFactory.Cache().WriteCache<IEnumerable<RoleEntity>>(data, busines.cacheKey);
            }
          
            return data;
        }
        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="organizeId">机构分类Id</param>
        /// <returns></returns>
        public IEnumerable<RoleEntity> GetList(string organizeId)
        {
            var roleData = GetList(); 
            if (!string.IsNullOrEmpty(organizeId))
            {
                // Where is deferred, so filtering happens when the caller enumerates; a null or
                // empty organizeId returns every role.
                roleData = roleData.Where(t=>t.OrganizeId==organizeId);
            }
            return roleData;
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public RoleEntity GetEntity(string roleId)
        {
            var roleData = GetList();

            if (!string.IsNullOrEmpty(roleId))
            {
                var data = roleData.Where(t=>t.RoleId==roleId).ToList();
                if (data.Count > 0)
                {
                    return data[0]; 
                }
            }
            // Never returns null: an empty roleId or no match gives a new blank RoleEntity. With
            // duplicate ids the first in list order wins.
            return new RoleEntity();
        }
    }
}
