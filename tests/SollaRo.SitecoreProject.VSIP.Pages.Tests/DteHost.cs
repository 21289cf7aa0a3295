using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    /// <summary>
    /// Visual Studio's automation model (DTE) as far as a test needs it: each call is recorded; a member given a
    /// handler answers with it, a member returning an automation interface answers with a further object of this
    /// kind (one per member), and any other member with its type's default.
    /// </summary>
    public sealed class DteHost : RealProxy, IRemotingTypeInfo
    {
        private readonly Dictionary<string, object> _children = new Dictionary<string, object>();
        private readonly Type _type;

        public DteHost(Type type, List<string> calls = null)
            : base(type)
        {
            _type = type;
            Calls = calls ?? new List<string>();
        }

        public List<string> Calls { get; private set; }

        public Dictionary<string, Func<object[], object>> Handlers { get; } = new Dictionary<string, Func<object[], object>>();

        public T As<T>()
        {
            return (T)GetTransparentProxy();
        }

        /// <summary>The object a member returns, to give it handlers.</summary>
        public DteHost Child(string member)
        {
            var type = _type;
            foreach (var t in new[] { type }.Concat(type.GetInterfaces()))
            {
                var property = t.GetProperty(member);
                var method = property != null ? property.GetGetMethod() : t.GetMethod(member);
                if (method != null)
                    return (DteHost)RemotingServices.GetRealProxy(ChildFor(member, method.ReturnType));
            }
            throw new MissingMemberException(type.Name, member);
        }

        private object ChildFor(string name, Type type)
        {
            object child;
            if (!_children.TryGetValue(name, out child))
            {
                child = new DteHost(type, Calls).GetTransparentProxy();
                _children[name] = child;
            }
            return child;
        }

        /// <summary>Like the IDE's COM objects, it is every automation interface it is asked for (Solution as Solution2).</summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInterface;
        }

        public string TypeName
        {
            get { return _type.FullName; }
            set { }
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            var name = method.Name.Replace("get_", "");
            Calls.Add(method.DeclaringType.Name + "." + name + "(" + string.Join(", ", call.Args) + ")");
            object result;
            Func<object[], object> handler;
            if (Handlers.TryGetValue(name, out handler))
                result = handler(call.Args);
            else if (method.ReturnType.IsInterface)
                result = ChildFor(name, method.ReturnType);
            else if (method.ReturnType != typeof(void) && method.ReturnType.IsValueType)
                result = Activator.CreateInstance(method.ReturnType);
            else
                result = null;
            return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
