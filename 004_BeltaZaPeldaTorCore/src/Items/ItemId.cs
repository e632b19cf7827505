/*
 * Wraps a raw uint catalog id in a distinct type that converts freely back to uint, needs an
 * explicit step to create, and orders by the wrapped number.
 */
namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Identifies an entry in the item catalog.
/// </summary>
public readonly record struct ItemId(uint Value) : IComparable<ItemId>
{
    public static implicit operator uint(ItemId id) => id.Value;

    /// <summary>
    /// A plain uint becomes an ItemId only through this cast or FromUInt32.
    /// </summary>
    public static explicit operator ItemId(uint value) => new(value);

    public static uint ToUInt32(ItemId id) => id.Value;

    public static ItemId FromUInt32(uint value) => new(value);

    public static bool operator <(ItemId left, ItemId right) => left.Value < right.Value;

    public static bool operator <=(ItemId left, ItemId right) => left.Value <= right.Value;

    public static bool operator >(ItemId left, ItemId right) => left.Value > right.Value;

    public static bool operator >=(ItemId left, ItemId right) => left.Value >= right.Value;

    public int CompareTo(ItemId other) => Value.CompareTo(other.Value);

    /// <summary>
    /// Invariant culture keeps the text the same on every locale; for example, 1001 prints as
    /// "1001".
    /// </summary>
    public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
