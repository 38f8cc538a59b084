/*
 * Tests for RoleCache and UserCache, which read Base_Role and Base_User once and then serve later
 * calls from a cache shared by every instance. Lookups by organize, department or id return
 * results without reading the tables again, and missing ids give empty objects.
 */
using System.Linq;
using Xunit;

namespace ObmeVex.Application.Cache.Tests
{
    public class RoleUserCacheTests : TestDb
    {
        public RoleUserCacheTests()
        {
            Exec(@"INSERT INTO Base_Role VALUES ('r1', 'o1', '管理员'), ('r2', 'o1', '业务员'), ('r3', 'o2', '财务');
                   INSERT INTO Base_User VALUES ('u1', 'zhang', '张三', 'o1', 'd1'), ('u2', 'li', '李四', 'o1', 'd2');");
        }

        [Fact]
        public void RoleGetList_ReadsEveryRoleOnceThenServesTheCache()
        {
            var cache = new RoleCache();
            Assert.Equal(new[] { "r1", "r2", "r3" }, cache.GetList().Select(t => t.RoleId).OrderBy(t => t));
            Exec("INSERT INTO Base_Role VALUES ('r4', 'o1', '新角色')");
            // A fresh RoleCache still returns three roles, so the cached list is not held by one
            // instance.
            Assert.Equal(3, new RoleCache().GetList().Count());
        }

        [Fact]
        public void RoleGetList_ByOrganizeOrAllWhenEmpty()
        {
            var cache = new RoleCache();
            Assert.Equal(new[] { "r1", "r2" }, cache.GetList("o1").Select(t => t.RoleId).OrderBy(t => t));
            // An empty organize id returns every role.
            Assert.Equal(3, cache.GetList("").Count());
        }

        [Fact]
        public void RoleGetEntity_FindsTheRoleElseAnEmptyOne()
        {
            var cache = new RoleCache();
            Assert.Equal("财务", cache.GetEntity("r3").FullName);
            // An unknown or empty id returns an empty role object, not null.
            Assert.Null(cache.GetEntity("none").RoleId);
            Assert.Null(cache.GetEntity("").RoleId);
        }

        [Fact]
        public void UserGetList_CachedAndByDepartment()
        {
            var cache = new UserCache();
            Assert.Equal(2, cache.GetList().Count());
            Exec("INSERT INTO Base_User VALUES ('u3', 'wang', '王五', 'o2', 'd2')");
            // u3 is also in d2, but it was inserted after the list was cached, so it is not
            // returned.
            Assert.Equal("u2", Assert.Single(cache.GetList("d2")).UserId);
        }

        [Fact]
        public void UserGetListToApp_MapsEveryUserById()
        {
            var user = new UserCache().GetListToApp()["u2"];
            Assert.Equal(new[] { "u2", "li", "李四", "o1", "d2" }, new[] { user.UserId, user.Account, user.RealName, user.OrganizeId, user.DepartmentId });
        }

        [Fact]
        public void Example_PrintsTheRolesOfAnOrganizeAsJson()
        {
            // The argument is the organize id as JSON; only o2's role r3 is printed.
            string output = RunExample("RoleCache", "GetList", "\"o2\"");
            Assert.Contains("\"RoleId\": \"r3\"", output);
            Assert.DoesNotContain("r1", output);
        }
    }
}
