/*
 * Records the outcome of one reconciliation pass: whether a desync was found, how far position
 * diverged, how many frames were replayed and the corrected kinematics.
 */
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Netcode;

public readonly record struct ReconciliationResult(
    bool DesyncDetected,
    float PositionDivergenceMeters,
    int FramesReplayed,
    FlightKinematics ReconciledKinematics,
    uint RollbackTick = 0,
    float OrientationDiscrepancy = 0f)
{
    /// <summary>
    /// Alias properties; ReplayedTickCount casts FramesReplayed to uint.
    /// </summary>
    public bool DidRollback => DesyncDetected;
    public uint ReplayedTickCount => (uint)FramesReplayed;
    public float PositionDiscrepancy => PositionDivergenceMeters;

    /// <summary>
    /// This constructor sets ReconciledKinematics to default, so results built through it carry no
    /// corrected state.
    /// </summary>
    public ReconciliationResult(
        bool didRollback, 
        uint rollbackTick, 
        uint replayedTickCount, 
        float positionDiscrepancy, 
        float orientationDiscrepancy)
        : this(
            didRollback, 
            positionDiscrepancy, 
            (int)replayedTickCount, 
            default(FlightKinematics), 
            rollbackTick, 
            orientationDiscrepancy)
    {
    }
}
