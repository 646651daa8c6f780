// Stand-in for Visual Studio: its COM automation, through which the add-in reaches the IDE's objects
// as EnvDTE interfaces. The other stand-in objects are plain classes; this hands each one out as the
// interfaces that its [Automation] names.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
    /// <summary>Names the automation interfaces that a stand-in object answers to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutomationAttribute : Attribute
    {
        public readonly Type[] Interfaces;
        public AutomationAttribute(params Type[] interfaces) { Interfaces = interfaces; }
    }

    /// <summary>
    /// Hands a plain stand-in object out as the automation interfaces its [Automation] names: each
    /// call goes to the object's member of the same name (get_Name, Item, ...); a member the object
    /// lacks throws NotImplementedException naming itself. Results of interface type are handed out
    /// the same way, and stand-in objects passed back in are unwrapped.
    /// </summary>
    public class Dispatch : RealProxy, IRemotingTypeInfo
    {
        static readonly ConditionalWeakTable<object, object> S_Proxies = new ConditionalWeakTable<object, object>();
        readonly object m_target;
        readonly Type[] m_interfaces;

        Dispatch(object target, Type[] interfaces) : base(interfaces[0])
        {
            m_target = target;
            m_interfaces = interfaces;
        }

        /// <summary>The one proxy of a stand-in object (itself when it is no stand-in).</summary>
        public static object Of(object target)
        {
            if (target == null) return null;
            AutomationAttribute a = (AutomationAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(AutomationAttribute));
            if (a == null) return target;
            return S_Proxies.GetValue(target, t => new Dispatch(t, a.Interfaces).GetTransparentProxy());
        }

        public static T Of<T>(object target) { return (T)Of(target); }

        /// <summary>The stand-in object behind a proxy (itself when it is none).</summary>
        public static object Target(object proxy)
        {
            Dispatch d = proxy != null && RemotingServices.IsTransparentProxy(proxy) ? RemotingServices.GetRealProxy(proxy) as Dispatch : null;
            return d == null ? proxy : d.m_target;
        }

        public static IEnumerable Each(IEnumerable targets)
        {
            foreach (object t in targets) yield return Of(t);
        }

        public string TypeName { get { return m_interfaces[0].FullName; } set { } }

        public bool CanCastTo(Type fromType, object o)
        {
            return m_interfaces.Any(i => fromType.IsAssignableFrom(i));
        }

        static int Depth(Type type)
        {
            return type == null ? 0 : 1 + Depth(type.BaseType);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args.Select(a => a == Missing.Value ? null : Target(a)).ToArray();
            if (call.MethodName == "GetType") return new ReturnMessage(m_target.GetType(), null, 0, call.LogicalCallContext, call);
            MethodInfo method = m_target.GetType().GetMethods().Where(m => m.Name == call.MethodName && m.GetParameters().Length == args.Length)
                .OrderByDescending(m => Depth(m.DeclaringType)).FirstOrDefault();
            if (method == null)
                return new ReturnMessage(new NotImplementedException(call.MethodBase.DeclaringType.FullName + "." + call.MethodName + " is not in the Visual Studio stand-in."), call);
            try
            {
                object result = Of(method.Invoke(m_target, args));
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }
}
