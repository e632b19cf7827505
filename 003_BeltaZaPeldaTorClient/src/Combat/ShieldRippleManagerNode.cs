using Godot;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Orchestrates a fixed-size pool of 16 ShieldRippleVisualEffectNode bubble instances,
/// dispatching a fresh radial energy ripple for each weapon hit.
///
/// Ripple Materials:
/// - Player Shield (Cyan / #00F0FF): used for player-friendly targets.
/// - Enemy Mob Shield (Red / #FF3B30): used for hostile targets.
/// - Dummy Target Ripples (Amber / #FFB82E): used for dummy targets that are not player-friendly.
/// </summary>
public partial class ShieldRippleManagerNode : Node3D
{
    private static readonly Color PlayerShieldCyan = new(0.0f, 0.941f, 1.0f, 1.0f);
    private static readonly Color EnemyShieldRed = new(1.0f, 0.231f, 0.188f, 1.0f);
    private static readonly Color DummyShieldAmber = new(1.0f, 0.722f, 0.18f, 1.0f);

    private const int PoolCapacity = 16;
    private readonly ShieldRippleVisualEffectNode[] _pool = new ShieldRippleVisualEffectNode[PoolCapacity];
    /// <summary>
    /// Parallel to _pool by index. A slot's target is cleared once its bubble goes inactive.
    /// </summary>
    private readonly Node3D?[] _trackedTargets = new Node3D?[PoolCapacity];
    private int _nextAllocationIndex;

    public override void _Ready()
    {
        for (var i = 0; i < PoolCapacity; i++)
        {
            var bubble = new ShieldRippleVisualEffectNode
            {
                Name = $"ShieldBubble_{i:D2}",
            };
            AddChild(bubble);
            _pool[i] = bubble;
            _trackedTargets[i] = null;
        }
    }

    /// <summary>
    /// Spawns a new radial ripple scan bound to the target entity's hull mesh.
    /// </summary>
    /// <param name="target">The Node3D entity that was struck (used to bind and track global hull positions).</param>
    /// <param name="worldImpactPosition">The precise global 3D world coordinates of the physics impact point.</param>
    /// <param name="radius">The bounding volume radius of the target hull.</param>
    /// <param name="isPlayerFriendly">If true, applies cyan player shield color; otherwise applies red enemy color.</param>
    /// <param name="isDummy">If true and the target is not player-friendly, applies amber dummy color.</param>
    public void TriggerImpact(
        Node3D? target,
        Vector3 worldImpactPosition,
        float radius,
        bool isPlayerFriendly,
        bool isDummy = false)
    {
        var index = AllocateSlot();
        var bubble = _pool[index];

        _trackedTargets[index] = target;
        bubble.SetShieldRadius(radius);

        // Friendly wins over dummy, so a friendly dummy shows cyan. Only hostile dummies show
        // amber.
        var color = isPlayerFriendly ? PlayerShieldCyan : (isDummy ? DummyShieldAmber : EnemyShieldRed);
        bubble.SetShieldColor(color);

        // Snap to target center before triggering local-mapped impact hit
        var trackCenter = target?.GlobalPosition ?? worldImpactPosition;
        bubble.GlobalPosition = trackCenter;
        bubble.TriggerImpact(worldImpactPosition, intensity: 1.0f);
    }

    /// <summary>
    /// Steps the simulation of all active shield ripple pool nodes, syncing tracked entity positions each frame.
    /// </summary>
    public void StepSimulation(float dt)
    {
        for (var i = 0; i < PoolCapacity; i++)
        {
            var bubble = _pool[i];
            if (!bubble.IsActive)
            {
                _trackedTargets[i] = null;
                continue;
            }

            var target = _trackedTargets[i];
            // A target freed while its ripple plays fails IsInstanceValid. The bubble then stays
            // where it last was.
            if (target is not null && GodotObject.IsInstanceValid(target))
            {
                bubble.GlobalPosition = target.GlobalPosition;
            }

            bubble.StepSimulation(dt);
        }
    }

    /// <summary>
    /// Takes the first free slot. When all 16 are busy, slots are taken round-robin and an active
    /// ripple is restarted. For example, with every slot busy, _nextAllocationIndex 15 returns 15
    /// and wraps to 0.
    /// </summary>
    private int AllocateSlot()
    {
        for (var i = 0; i < PoolCapacity; i++)
        {
            if (!_pool[i].IsActive)
            {
                return i;
            }
        }

        var index = _nextAllocationIndex;
        _nextAllocationIndex = (_nextAllocationIndex + 1) % PoolCapacity;
        return index;
    }
}
