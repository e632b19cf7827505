/*
 * Declares the frame catalogue enums for mark versions, airframe model ids, archetype lines and
 * tactical capability flags. It also declares an interface that resolves a flight locomotion
 * strategy for a frame role.
 */
using System.Diagnostics.CodeAnalysis;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// None (0) is the default, and Mk1 to Mk3 equal their mark numbers.
/// </summary>
public enum AirframeMarkVersion
{
    None = 0,
    Mk1 = 1,
    Mk2 = 2,
    Mk3 = 3
}

/// <summary>
/// The hundreds digit groups ids by frame letter (1xx I, 2xx B, 3xx M, 4xx A). The last digits run
/// 1 to 9 in model-then-mark order, so IFrameTalonMk2 is 100 + 1*3 + 2 = 105.
/// </summary>
public enum AirframeModelId
{
    None = 0,
    IFrameDartMk1 = 101,
    IFrameDartMk2 = 102,
    IFrameDartMk3 = 103,
    IFrameTalonMk1 = 104,
    IFrameTalonMk2 = 105,
    IFrameTalonMk3 = 106,
    IFrameViperMk1 = 107,
    IFrameViperMk2 = 108,
    IFrameViperMk3 = 109,
    BFrameHarrierMk1 = 201,
    BFrameHarrierMk2 = 202,
    BFrameHarrierMk3 = 203,
    BFrameValkyrieMk1 = 204,
    BFrameValkyrieMk2 = 205,
    BFrameValkyrieMk3 = 206,
    BFrameBehemothMk1 = 207,
    BFrameBehemothMk2 = 208,
    BFrameBehemothMk3 = 209,
    MFrameSeraphMk1 = 301,
    MFrameSeraphMk2 = 302,
    MFrameSeraphMk3 = 303,
    MFrameAegisMk1 = 304,
    MFrameAegisMk2 = 305,
    MFrameAegisMk3 = 306,
    MFrameVulcanMk1 = 307,
    MFrameVulcanMk2 = 308,
    MFrameVulcanMk3 = 309,
    AFrameStrikerMk1 = 401,
    AFrameStrikerMk2 = 402,
    AFrameStrikerMk3 = 403,
    AFrameBastionMk1 = 404,
    AFrameBastionMk2 = 405,
    AFrameBastionMk3 = 406,
    AFrameGoliathMk1 = 407,
    AFrameGoliathMk2 = 408,
    AFrameGoliathMk3 = 409
}

public enum FrameArchetypeLine
{
    LightScout = 0,
    BalancedSuperiority = 1,
    HeavyStrike = 2
}

/// <summary>
/// Resolves the flight locomotion strategy bound to each frame role.
/// </summary>
public interface IFrameStrategyCatalog
{
    /// <summary>
    /// NotNullWhen tells nullable analysis that strategy is non-null only when the method returns
    /// true, so callers check the result before using it.
    /// </summary>
    bool TryGetStrategy(FrameRole role, [NotNullWhen(true)] out IFlightLocomotionStrategy strategy);
    IFlightLocomotionStrategy GetNextStrategy(FrameRole currentRole);
}

/// <summary>
/// Flags makes each value a distinct power of two so capabilities combine with bitwise OR; for
/// example, MidAirHover | OmniDirectionalVtol is 8 + 16 = 24.
/// </summary>
[Flags]
public enum TacticalCapabilities
{
    None = 0,
    GroundGearTaxi = 1,
    StationarySiegeTurret = 2,
    UnrestrictedBarrelRoll = 4,
    MidAirHover = 8,
    OmniDirectionalVtol = 16,
    GroundBombingMode = 32
}
