/*
 * Identifies a connection by its transport id and whether it is a child; equal ids must give equal
 * hash codes.
 */
using System;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core.Types
{
    public interface IConnectionId : IEquatable<IConnectionId>
    {
        bool IsChild { get; }
        string TransportId { get; }
        bool Equals(object obj);
        int GetHashCode();
        string ToString();
    }
}
