/*
 * Keeps six stacks of pooled drone view nodes: one for each non-swarm archetype, plus separate
 * stacks for standard and shiny-gold swarm drones. _Ready creates the staging container and
 * pre-fills every stack. Acquire pops from the matching stack, or builds a new instance when that
 * stack is empty, reinitializes it and records it in the active list. Release and ReclaimAllActive
 * deactivate nodes and push each one onto the stack chosen by its own archetype and modifier.
 * Every node built by the pool is parented under the staging container and takes its creation id
 * from a shared counter.
 */
using System;
using System.Collections.Generic;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.PvE;
using Godot;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Pre-instantiates and manages a reusable memory pool of Godot 3D prefab nodes for expanded ecosystem mobs.
/// Inactive instances are parked in a staging container far below the deployment arena
/// (Y = -50,000) and deactivated, avoiding on-demand instantiation spikes during combat.
/// </summary>
public partial class MobPrototypePoolNode : Node3D
{
    /// <summary>
    /// New instances are initialized here and then deactivated, so until Acquire moves them they
    /// sit at this parked spot.
    /// </summary>
    private static readonly Vector3 StagingParkPosition = new(0.0f, -50000.0f, 0.0f);

    private readonly Stack<TargetDroneViewNode> _swarmPool = new();
    private readonly Stack<TargetDroneViewNode> _goldiePool = new();
    private readonly Stack<TargetDroneViewNode> _turretPool = new();
    private readonly Stack<TargetDroneViewNode> _cruiserPool = new();
    private readonly Stack<TargetDroneViewNode> _tankPool = new();
    private readonly Stack<TargetDroneViewNode> _pilotPool = new();

    /// <summary>
    /// Acquire adds to this list, Release removes from it, and ReclaimAllActive empties it.
    /// </summary>
    private readonly List<TargetDroneViewNode> _activeMobs = new();
    private Node3D? _stagingContainer;

    /// <summary>
    /// Creation ids start at 1000 and appear only in node names, because Acquire reinitializes each
    /// node with the caller's id.
    /// </summary>
    private uint _nextEntityId = 1000;

    public IReadOnlyList<TargetDroneViewNode> ActiveMobs => _activeMobs;
    /// <summary>
    /// Counts only parked nodes; a node tracked in ActiveMobs is in no stack.
    /// </summary>
    public int InactiveCount => _swarmPool.Count + _goldiePool.Count + _turretPool.Count + _cruiserPool.Count + _tankPool.Count + _pilotPool.Count;

    public override void _Ready()
    {
        _stagingContainer = new Node3D { Name = "InactivePrototypeStagingContainer" };
        AddChild(_stagingContainer);

        PreWarmPool();
    }

    /// <summary>
    /// Each call adds countPerArchetype nodes to each of the six stacks, so the default of 8 gives
    /// 48 nodes; a count of zero or less adds none.
    /// </summary>
    public void PreWarmPool(int countPerArchetype = DefaultPrewarmPerArchetype)
    {
        EnsureStagingContainer();

        for (var i = 0; i < countPerArchetype; i++)
        {
            _swarmPool.Push(CreateInactiveInstance(MobArchetype.SwarmDrone, EliteSpawnModifier.CreateStandard()));
            // Same archetype as the line above, but with the gold modifier, which GetPoolStack
            // routes to the separate gold stack.
            _goldiePool.Push(CreateInactiveInstance(MobArchetype.SwarmDrone, EliteSpawnModifier.CreateShinyGold()));
            _turretPool.Push(CreateInactiveInstance(MobArchetype.GroundFlakTurret, EliteSpawnModifier.CreateStandard()));
            _cruiserPool.Push(CreateInactiveInstance(MobArchetype.AirCruiserBoss, EliteSpawnModifier.CreateStandard()));
            _tankPool.Push(CreateInactiveInstance(MobArchetype.GroundSiegeTank, EliteSpawnModifier.CreateStandard()));
            _pilotPool.Push(CreateInactiveInstance(MobArchetype.NpcPilot, EliteSpawnModifier.CreateStandard()));
        }
    }

    private const int DefaultPrewarmPerArchetype = 8;

    /// <summary>
    /// Retrieves an inactive object from the pool (or creates one), re-initializes its state in-place,
    /// and tracks it in ActiveMobs.
    /// </summary>
    public TargetDroneViewNode Acquire(uint entityId, Vector3 spawnPosition, MobArchetype archetype = MobArchetype.SwarmDrone, EliteSpawnModifier? modifier = null, float orbitRadius = 60.0f, float orbitSpeed = 0.45f, FrameLoadout? customLoadout = null)
    {
        EnsureStagingContainer();

        // A null modifier becomes standard, which sends swarm drones to the standard stack rather
        // than the gold one.
        var resolvedModifier = modifier ?? EliteSpawnModifier.CreateStandard();
        var targetStack = GetPoolStack(archetype, resolvedModifier.Kind);
        // When the stack is empty, a new node is built, so the pool grows instead of failing.
        var drone = targetStack.Count > 0 ? targetStack.Pop() : CreateInactiveInstance(archetype, resolvedModifier);

        // Overwrites the parked id and position with the caller's values.
        drone.Initialize(entityId, spawnPosition, archetype, resolvedModifier, orbitRadius, orbitSpeed);
        _activeMobs.Add(drone);
        return drone;
    }

    /// <summary>
    /// Removes the node from ActiveMobs, deactivates it for pooling, and pushes it back onto its pool.
    /// </summary>
    public void Release(TargetDroneViewNode drone)
    {
        ArgumentNullException.ThrowIfNull(drone);

        _ = _activeMobs.Remove(drone);
        drone.DeactivateForPool();

        // The stack is chosen from the drone's own state, so the drone goes back to the stack
        // Acquire would draw that combination from.
        var targetStack = GetPoolStack(drone.Archetype, drone.EliteModifier.Kind);
        targetStack.Push(drone);
    }

    /// <summary>
    /// Reclaims all currently tracked active nodes back into pools when leaving a shooting range or disposing of presentation layer.
    /// </summary>
    public void ReclaimAllActive()
    {
        // Reads the list without changing it; the single Clear afterwards empties it.
        for (var i = _activeMobs.Count - 1; i >= 0; i--)
        {
            var drone = _activeMobs[i];
            drone.DeactivateForPool();

            var targetStack = GetPoolStack(drone.Archetype, drone.EliteModifier.Kind);
            targetStack.Push(drone);
        }

        _activeMobs.Clear();
    }

    private Stack<TargetDroneViewNode> GetPoolStack(MobArchetype archetype, EliteModifierKind modifierKind)
    {
        // Archetype is checked first, so the modifier matters only for swarm drones and any
        // archetype not listed here. For example, a gold turret goes to the turret stack.
        if (archetype == MobArchetype.AirCruiserBoss)
        {
            return _cruiserPool;
        }

        if (archetype == MobArchetype.GroundFlakTurret)
        {
            return _turretPool;
        }

        if (archetype == MobArchetype.GroundSiegeTank)
        {
            return _tankPool;
        }

        if (archetype == MobArchetype.NpcPilot)
        {
            return _pilotPool;
        }

        return modifierKind == EliteModifierKind.ShinyGold ? _goldiePool : _swarmPool;
    }

    private TargetDroneViewNode CreateInactiveInstance(MobArchetype archetype, EliteSpawnModifier modifier)
    {
        // Post-increment: the first node gets 1000 and the next gets 1001.
        var entityId = _nextEntityId++;
        var node = new TargetDroneViewNode { Name = $"PooledMob_{archetype}_{entityId}" };

        _stagingContainer?.AddChild(node);
        node.Initialize(entityId, StagingParkPosition, archetype, modifier);
        // Deactivates only after Initialize has placed the node at the staging position.
        node.DeactivateForPool();

        return node;
    }

    private void EnsureStagingContainer()
    {
        if (_stagingContainer is null)
        {
            _stagingContainer = new Node3D { Name = "InactivePrototypeStagingContainer" };
            AddChild(_stagingContainer);
        }
    }

    public override void _ExitTree()
    {
        // Returns active nodes to their stacks before the base exit runs.
        ReclaimAllActive();
        base._ExitTree();
    }
}
