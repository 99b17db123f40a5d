/*
 * Folds a list of integers into one hash by a repeated multiply-and-add that starts from a seed.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

/// <summary>
/// A convinience class for implementing GetHashCode methods of classes.
/// </summary>
internal sealed class HashCodeGenerator
{
    private readonly int seed;

    /// <summary>
    /// Multiplier applied before each part is added; it is -1521134295 when only a seed is given.
    /// </summary>
    private readonly int separator;

    /// <summary>
    /// Initializes a new instance of the <see cref="HashCodeGenerator"/> class.
    /// </summary>
    /// <param name="seed">Initial seed number.</param>
    /// <param name="separator">The seperator number.</param>
    public HashCodeGenerator(int seed, int separator)
    {
        this.seed = seed;
        this.separator = separator;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HashCodeGenerator"/> class.
    /// </summary>
    /// <param name="seed">Initial seed number.</param>
    public HashCodeGenerator(int seed)
        : this(seed, -1521134295)
    {
        this.seed = seed;
    }

    /// <summary>
    /// Combine a series of numbers to a new number.
    /// </summary>
    public int CombineHashCodes(params int[] parts)
    {
        var hashcode = this.seed;
        foreach (var part in parts)
        {
            // With seed 17, separator 31 and parts (1, 2): 17*31+1 = 528, then 528*31+2 = 16370.
            // Order matters, since (2, 1) gives 16400. With no parts the seed is returned, and
            // overflow wraps unless the build enables overflow checking.
            hashcode = (hashcode * this.separator) + part;
        }

        return hashcode;
    }
}
