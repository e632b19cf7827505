using BeltaZa.PeldaTor.Core.PvE.Loot;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>Deferred callback type for the zone scene without exposing the full scene type to broad code.</summary>
internal delegate void DroneDefeatedCallback(TargetDroneViewNode drone, in FloatingCargoContainer drop);
