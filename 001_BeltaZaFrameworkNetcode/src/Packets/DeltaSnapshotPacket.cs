namespace BeltaZa.Framework.Netcode.Packets
{
    [global::MemoryPack.MemoryPackable(global::MemoryPack.GenerateType.Object)]
    public readonly partial record struct DeltaSnapshotPacket(
        uint EntityId,

        uint ServerTick,
        uint BaselineTick,
        SnapshotDeltaMask ChangedFields,

        System.Numerics.Vector3 Position,
        System.Numerics.Quaternion Orientation,
        System.Numerics.Vector3 LinearVelocity,
        System.Numerics.Vector3 AngularVelocity,

        float SpeedMetersPerSec,
        float SpecificEnergy,
        float ShieldPoints,
        float MaxShieldPoints,
        float HullIntegrity,
        float MaxHullIntegrity,

        bool HasShieldGateActive,
        bool IsInvulnerable,

        byte TacticalStateId,
        byte FactionId);
}
