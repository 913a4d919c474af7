// Stand-in for System.Runtime.InteropServices.ComAwareEventInfo, whose Mono 6.8 constructor throws
// NotImplementedException. The event is looked up on the event interface by name and its handler is
// added or removed through that interface's own add/remove methods. Linked into each project whose
// code uses it; the compiler then prefers this source type (CS0436).
using System;
using System.Globalization;
using System.Reflection;

namespace System.Runtime.InteropServices
{
    internal class ComAwareEventInfo : EventInfo
    {
        private readonly EventInfo innerEventInfo;

        public ComAwareEventInfo(Type type, string eventName)
        {
            innerEventInfo = type.GetEvent(eventName);
            if (innerEventInfo == null)
            {
                throw new ArgumentException("No event " + eventName + " on " + type.FullName);
            }
        }

        public override void AddEventHandler(object target, Delegate handler)
        {
            innerEventInfo.GetAddMethod().Invoke(target, new object[] { handler });
        }

        public override void RemoveEventHandler(object target, Delegate handler)
        {
            innerEventInfo.GetRemoveMethod().Invoke(target, new object[] { handler });
        }

        public override EventAttributes Attributes => innerEventInfo.Attributes;
        public override Type DeclaringType => innerEventInfo.DeclaringType;
        public override string Name => innerEventInfo.Name;
        public override Type ReflectedType => innerEventInfo.ReflectedType;
        public override MethodInfo GetAddMethod(bool nonPublic) => innerEventInfo.GetAddMethod(nonPublic);
        public override MethodInfo GetRaiseMethod(bool nonPublic) => innerEventInfo.GetRaiseMethod(nonPublic);
        public override MethodInfo GetRemoveMethod(bool nonPublic) => innerEventInfo.GetRemoveMethod(nonPublic);
        public override object[] GetCustomAttributes(bool inherit) => innerEventInfo.GetCustomAttributes(inherit);
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => innerEventInfo.GetCustomAttributes(attributeType, inherit);
        public override bool IsDefined(Type attributeType, bool inherit) => innerEventInfo.IsDefined(attributeType, inherit);
    }
}
