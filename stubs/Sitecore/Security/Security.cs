// Stands in for the Sitecore API: users, roles and role references, and the security, proxy and generic switchers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.Security.Accounts
{
    public class User
    {
        public User(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsAdministrator { get; set; }
    }

    public partial class Role
    {
        private static readonly Dictionary<string, Role> Roles = new Dictionary<string, Role>(StringComparer.OrdinalIgnoreCase);

        private Role(string name)
        {
            Name = name;
            MemberOf = new List<string>();
        }

        public string Name { get; private set; }

        /// <summary>The names of the roles this role is a member of.</summary>
        public List<string> MemberOf { get; private set; }

        public static bool Exists(string name)
        {
            lock (Roles)
            {
                return Roles.ContainsKey(name);
            }
        }

        public static Role FromName(string name)
        {
            lock (Roles)
            {
                Role role;
                return Roles.TryGetValue(name, out role) ? role : null;
            }
        }

        public static Role Create(string name)
        {
            lock (Roles)
            {
                Role role;
                if (!Roles.TryGetValue(name, out role))
                {
                    role = new Role(name);
                    Roles.Add(name, role);
                }
                return role;
            }
        }

        public static Role[] GetAll()
        {
            lock (Roles)
            {
                return Roles.Values.ToArray();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Sitecore.Security.Serialization
{
    using Sitecore.Security.Accounts;

    public class RoleReference
    {
        public RoleReference(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>The role of that name, or null when there is none.</summary>
        public Role Role
        {
            get { return Role.FromName(Name); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Sitecore.Common
{
    /// <summary>Holds a value for the current thread until disposed; switchers nest.</summary>
    public class Switcher<TValue, TSwitchType> : IDisposable
    {
        [ThreadStatic]
        private static Stack<TValue> _values;
        private bool _disposed;

        public Switcher(TValue value)
        {
            Enter(value);
        }

        public static TValue CurrentValue
        {
            get { return _values == null || _values.Count == 0 ? default(TValue) : _values.Peek(); }
        }

        public static void Enter(TValue value)
        {
            if (_values == null)
            {
                _values = new Stack<TValue>();
            }
            _values.Push(value);
        }

        public static void Exit()
        {
            if (_values != null && _values.Count > 0)
            {
                _values.Pop();
            }
        }

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                Exit();
                _disposed = true;
            }
        }
    }
}

namespace Sitecore.SecurityModel
{
    using Sitecore.Common;

    public enum SecurityState
    {
        Default,
        Disabled,
        Enabled
    }

    public enum SecurityCheck
    {
        Default,
        Disable,
        Enable
    }

    public class SecuritySwitcher : Switcher<SecurityState, SecuritySwitcher>
    {
        public SecuritySwitcher(SecurityState state) : base(state)
        {
        }
    }

    public class SecurityDisabler : SecuritySwitcher
    {
        public SecurityDisabler() : base(SecurityState.Disabled)
        {
        }
    }
}

namespace Sitecore.Data.Proxies
{
    using Sitecore.Common;

    public class ProxyDisabler : Switcher<bool, ProxyDisabler>
    {
        public ProxyDisabler() : base(true)
        {
        }

        public ProxyDisabler(bool isolate) : base(true)
        {
        }
    }
}
