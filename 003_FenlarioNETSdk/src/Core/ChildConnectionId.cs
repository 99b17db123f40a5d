/*
 * Identifies a connection reached through a root connection by the root's id plus a GNP address;
 * two ids are equal when both parts match.
 */
using System;
using System.Collections.Generic;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core
{
    internal class ChildConnectionId : IConnectionId, IEquatable<ChildConnectionId>
    {
        private static readonly HashCodeGenerator HashCodeGenerator = new HashCodeGenerator(261155716);
        private readonly RootConnectionId parentId;
        private readonly Address gnpAddress;

        public bool IsChild => true;

        public string TransportId => parentId.TransportId;

        public ChildConnectionId(RootConnectionId parentId, Address gnpAddress)
        {
            this.parentId = parentId;
            this.gnpAddress = gnpAddress;
        }

        public bool Equals(ChildConnectionId other)
        {
            return other != null
                && parentId.Equals(other.parentId)
                && gnpAddress == other.gnpAddress;
        }

        public bool Equals(IConnectionId other) => Equals(other as ChildConnectionId);
        /// <summary>
        /// Any object that isn't a ChildConnectionId becomes null through the cast and compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as ChildConnectionId);

        /// <summary>
        /// Combines the same parts that equality compares, so equal ids hash alike.
        /// </summary>
        public override int GetHashCode() =>
            HashCodeGenerator.CombineHashCodes(
                IsChild.GetHashCode(),
                EqualityComparer<string>.Default.GetHashCode(TransportId),
                EqualityComparer<RootConnectionId>.Default.GetHashCode(parentId),
                gnpAddress.GetHashCode());

        /// <summary>
        /// Writes the address id as at least two hex digits before the transport id; for example,
        /// address id 5 on transport T gives 0x05@T.
        /// </summary>
        public override string ToString() => $"0x{gnpAddress.Id:X2}@{TransportId}";
    }
}
