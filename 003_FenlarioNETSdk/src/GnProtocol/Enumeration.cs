using System.Reflection;

namespace Fenlario.NET.Sdk.GnProtocol;

/// <summary>
/// Base of the GNP value types that have a fixed set of named instances (addresses, subcommands).
/// Two instances are equal when they are of the same type and have the same id.
/// </summary>
public abstract class Enumeration : IEquatable<Enumeration>
{
    protected Enumeration(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; }
    public string Name { get; }

    public override string ToString() => Name;

    public bool Equals(Enumeration other) => other is not null && other.GetType() == GetType() && other.Id == Id;
    public override bool Equals(object obj) => Equals(obj as Enumeration);
    public override int GetHashCode() => Id;

    public static bool operator ==(Enumeration a, Enumeration b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(Enumeration a, Enumeration b) => !(a == b);

    /// <summary>The named instances declared as public static fields of <typeparamref name="T"/>.</summary>
    protected static IEnumerable<T> GetDeclared<T>() where T : Enumeration =>
        typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Select(field => field.GetValue(null))
            .OfType<T>();
}
