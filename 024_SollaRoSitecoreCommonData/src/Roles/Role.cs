namespace SollaRo.SitecoreCommon.Data.Roles
{
    using System.Collections.Generic;

    public class Role
    {
        private List<string> _members;

        public string RawText { get; set; }

        public string RoleName { get; set; }

        /// <summary>
        /// Names of the roles this role is a member of
        /// </summary>
        public List<string> Members
        {
            get
            {
                if (this._members == null)
                {
                    this._members = new List<string>();
                }
                return this._members;
            }
        }
    }
}
