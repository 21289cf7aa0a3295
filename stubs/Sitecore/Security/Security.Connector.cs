// Stands in for the Sitecore API: deleting a role (the part the connector service calls).
namespace Sitecore.Security.Accounts
{
    public partial class Role
    {
        /// <summary>Removes the role and its membership in every other role; an unknown name does nothing.</summary>
        public static void Delete(string name)
        {
            lock (Roles)
            {
                Roles.Remove(name);
                foreach (Role role in Roles.Values)
                {
                    role.MemberOf.RemoveAll(memberOf => string.Equals(memberOf, name, System.StringComparison.OrdinalIgnoreCase));
                }
            }
        }
    }
}
