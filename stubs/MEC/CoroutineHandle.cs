// Stand-in for MEC.CoroutineHandle (More Effective Coroutines): names one coroutine run by Timing.
using System;

namespace MEC
{
    /// <summary>
    /// Unlike MEC's CoroutineHandle, this stub offers no IsValid property.
    /// </summary>
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        internal readonly int id;
        internal CoroutineHandle(int id) => this.id = id;
        public bool Equals(CoroutineHandle other) => id == other.id;
        public override bool Equals(object other) => other is CoroutineHandle handle && Equals(handle);
        public override int GetHashCode() => id;
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a.id == b.id;
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a.id != b.id;
    }
}
