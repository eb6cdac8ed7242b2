/*
 * Marks a type with a ulong value that the constructor accepts but does not store.
 */
using System;
using System.Runtime.CompilerServices;

namespace Registration {
    internal partial class RegistrationAttribute : Attribute {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistrationAttribute(ulong value) {
        }
    }
}
