using System;
using System.Globalization;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Discriminated unit value holding a 32-bit unsigned trading merchant identifier.
/// </summary>
public readonly record struct TraderId(uint Value) : IComparable<TraderId>
{
    /// <summary>
    /// Implicit escape unit conversion binding back to underlying unsigned integers.
    /// </summary>
    public static implicit operator uint(TraderId id) => id.Value;

    /// <summary>
    /// Cast wrapping layer converting primitives to trader identifiers.
    /// </summary>
    public static explicit operator TraderId(uint value) => new(value);

    /// <summary>
    /// Primitive value conversion accessor.
    /// </summary>
    public static uint ToUInt32(TraderId id) => id.Value;

    /// <summary>
    /// Primitive value wrapping builder constructor.
    /// </summary>
    public static TraderId FromUInt32(uint value) => new(value);

    /// <summary>
    /// Relational less-than comparator.
    /// </summary>
    public static bool operator <(TraderId left, TraderId right) => left.Value < right.Value;

    /// <summary>
    /// Relational less-than-or-equal-to comparator.
    /// </summary>
    public static bool operator <=(TraderId left, TraderId right) => left.Value <= right.Value;

    /// <summary>
    /// Relational greater-than comparator.
    /// </summary>
    public static bool operator >(TraderId left, TraderId right) => left.Value > right.Value;

    /// <summary>
    /// Relational greater-than-or-equal-to comparator.
    /// </summary>
    public static bool operator >=(TraderId left, TraderId right) => left.Value >= right.Value;

    /// <inheritdoc />
    public int CompareTo(TraderId other) => Value.CompareTo(other.Value);

    /// <summary>
    /// Formats the underlying value using the invariant culture.
    /// </summary>
    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
}
