/*
 * Attribute classes that carry nullability flags as bytes on the targets each AttributeUsage
 * allows. Neither may be applied twice to one target, and subclasses do not inherit them.
 */
#nullable enable

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field |
                    AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Always an array when set through the single-byte constructor.
        /// </summary>
        public readonly byte[] NullableFlags;
        /// <summary>
        /// Wraps one flag into a one-element array, so readers can always index NullableFlags.
        /// </summary>
        public NullableAttribute(byte a) => NullableFlags = new byte[] { a };
        /// <summary>
        /// Stores the given array reference as is, so a null argument leaves NullableFlags null.
        /// </summary>
        public NullableAttribute(byte[] a) => NullableFlags = a;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Delegate |
                    AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Single flag applied to the whole class, interface, delegate, method or struct.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte a) => Flag = a;
    }
}
