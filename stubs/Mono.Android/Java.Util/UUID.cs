// Stand-in for Java.Util.UUID (Mono.Android): a 128-bit id read from and written as text.
using System;

namespace Java.Util
{
    public sealed class UUID
    {
        readonly Guid _value;

        internal UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override string ToString() { return _value.ToString(); }

        public override bool Equals(object obj) { return obj is UUID other && other._value == _value; }

        public override int GetHashCode() { return _value.GetHashCode(); }
    }
}
