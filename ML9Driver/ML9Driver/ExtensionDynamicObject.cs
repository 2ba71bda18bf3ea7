using System.Collections.Generic;
using System.Dynamic;

namespace ML9Driver
{
    /// <summary>
    /// A dynamic object that takes any member; a member never set reads as null.
    /// </summary>
    public class ExtensionDynamicObject : DynamicObject
    {
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            members.TryGetValue(binder.Name, out result);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            members[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return members.Keys;
        }
    }
}
