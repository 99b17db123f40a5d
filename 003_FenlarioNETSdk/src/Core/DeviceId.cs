/*
 * Identifies a device by vendor ID plus its serial numbers and compares IDs case-insensitively, so
 * the same serials give equal IDs whatever order they arrive in.
 */
using Fenlario.NET.Sdk.Core.Types;
using System;

namespace Fenlario.NET.Sdk.Core
{
    public sealed class DeviceId : IDeviceId, IEquatable<DeviceId>
    {
        #region Properties

        public string Id { get; }

        #endregion Properties

        #region Constructors

        internal DeviceId(int vendorId, params string[] serialNumbers)
        {
            // Sorting makes the ID order-independent, e.g. vendor 0x1234 with serials "b","A"
            // gives "1234:A:b"; the params array is sorted in place.
            Array.Sort(serialNumbers, StringComparer.OrdinalIgnoreCase);
            Id = $"{vendorId:X4}:{string.Join(":", serialNumbers)}";
        }

        #endregion Constructors

        #region Public Methods

        public bool Equals(DeviceId other)
        {
            // Null, or any non-DeviceId passed through the overloads below, compares unequal.
            return other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(IDeviceId other)
        {
            return Equals(other as DeviceId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceId);
        }

        #endregion Public Methods

        #region Operators

        /// <summary>
        /// Static Equals handles null on either side before calling the instance Equals, so two
        /// nulls compare equal.
        /// </summary>
        public static bool operator ==(DeviceId a, DeviceId b) =>
            Equals(a, b);

        public static bool operator !=(DeviceId a, DeviceId b) =>
            !Equals(a, b);

        #endregion Operators

        #region Other Overrides

        public override string ToString()
        {
            return Id;
        }

        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Id);
        }

        #endregion Other Overrides
    }
}
