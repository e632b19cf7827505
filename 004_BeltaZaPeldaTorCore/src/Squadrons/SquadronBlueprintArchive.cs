using System.Runtime.InteropServices;

namespace BeltaZa.PeldaTor.Core.Squadrons;

/// <summary>
/// Stock of one blueprint at one tier held in a squadron vault.
/// </summary>
public readonly record struct SquadronBlueprintEntry(uint BlueprintId, uint Tier, uint Quantity);

/// <summary>
/// Blueprint stock of a squadron vault, one entry per blueprint and tier; an entry that runs out is removed.
/// </summary>
public sealed class SquadronBlueprintArchive
{
    private readonly List<SquadronBlueprintEntry> _entries = new();

    public ReadOnlySpan<SquadronBlueprintEntry> Blueprints => CollectionsMarshal.AsSpan(_entries);

    public bool TryDeposit(uint blueprintId, uint tier, uint quantity)
    {
        if (quantity == 0) return false;
        int index = IndexOf(blueprintId, tier);
        if (index < 0)
        {
            _entries.Add(new SquadronBlueprintEntry(blueprintId, tier, quantity));
        }
        else
        {
            _entries[index] = _entries[index] with { Quantity = _entries[index].Quantity + quantity };
        }
        return true;
    }

    /// <summary>
    /// Fails without change when the stock of that blueprint and tier is short.
    /// </summary>
    public bool TryWithdraw(uint blueprintId, uint tier, uint quantity)
    {
        int index = IndexOf(blueprintId, tier);
        if (quantity == 0 || index < 0 || _entries[index].Quantity < quantity) return false;
        uint remaining = _entries[index].Quantity - quantity;
        if (remaining == 0)
        {
            _entries.RemoveAt(index);
        }
        else
        {
            _entries[index] = _entries[index] with { Quantity = remaining };
        }
        return true;
    }

    private int IndexOf(uint blueprintId, uint tier)
    {
        return _entries.FindIndex(e => e.BlueprintId == blueprintId && e.Tier == tier);
    }
}
