/*
 * Caches the user list from UserBLL under its cacheKey, reloading it and writing it back on a
 * miss. A department-filtered view and an id-keyed dictionary of app user info are both derived
 * from that one cached list.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeVex.Application.Busines.BaseManage;
using ObmeVex.Cache.Factory;
using ObmeVex.Application.Entity.BaseManage;
using ObmeVex.Application.Entity.WebApp;

namespace ObmeVex.Application.Cache
{
    public class UserCache
    {
        private UserBLL busines = new UserBLL();

        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<UserEntity> GetList()
        {
            // This empty list is replaced on both paths below, so callers get either the cached
            // list or a fresh load.
            IEnumerable<UserEntity> data = new List<UserEntity>();
            IEnumerable<UserEntity> cache = CacheFactory.Cache().GetCache<IEnumerable<UserEntity>>(busines.cacheKey);
            if (cache == null)
            {
                data = busines.GetList();
                CacheFactory.Cache().WriteCache<IEnumerable<UserEntity>>(data, busines.cacheKey);
            }
            else
            {
                data = cache;
            }
            return data;
        }
        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <param name="departmentId">部门Id</param>
        /// <returns></returns>
        public IEnumerable<UserEntity> GetList(string departmentId)
        {
            var userData = GetList();
            if (!string.IsNullOrEmpty(departmentId))
            {
                // Deferred filter run when the caller enumerates; a null or empty departmentId
                // returns all users.
                userData = userData.Where(t=>t.DepartmentId==departmentId);
            }
            return userData;
        }
        public Dictionary<string, appUserInfoModel> GetListToApp()
        {
            Dictionary<string, appUserInfoModel> dic = new Dictionary<string, appUserInfoModel>();
            IEnumerable<UserEntity> data = GetList();

            foreach (var item in data)
            {
                // Copies only the id, account, real name, organize id and department id into the
                // app model.
                appUserInfoModel uInfo = new appUserInfoModel() { 
                    UserId = item.UserId,
                    Account = item.Account,
                    RealName = item.RealName,
                    OrganizeId = item.OrganizeId,
                    DepartmentId = item.DepartmentId
                };
                // Dictionary.Add throws ArgumentException when two users share a UserId and
                // ArgumentNullException for a null UserId, so every UserId must be set and unique.
                dic.Add(item.UserId, uInfo);
            }

            return dic;
        }

        
    }
}
