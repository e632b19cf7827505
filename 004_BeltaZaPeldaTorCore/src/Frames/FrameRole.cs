/*
 * Declares the enums that classify a frame: its role, its current tactical state, its faction
 * doctrine and the locomotion domain it moves in.
 */
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Frames;

public enum FrameRole
{
    Interceptor,
    Bomber,
    SupportVtol,
    AssaultHybrid,
    /// <summary>
    /// Any role: a requirement or item that fits every frame.
    /// </summary>
    Universal
}

public enum TacticalStateKind
{
    NormalFlight,
    BarrelRoll,
    GroundSiege,
    AirBombingBawoo,
    FrenzyOverdrive,
    OverheatedStall,
    PugachevCobra,
    SupportTether
}

public enum FactionDoctrine
{
    BeltaZaDirectorate,
    SovereignSyndicate
}

/// <summary>
/// Locomotion strategies report this as the domain in which a step ran.
/// </summary>
public enum LocomotionDomain
{
    Aerial,
    GroundTread,
    StationarySiege
}
