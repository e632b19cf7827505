using System;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Sliding window analytics engine tracking combat damage output over time.
/// Resets at match boundaries to maintain clean, deterministic evaluation metrics.
/// </summary>
public sealed class CombatAnalyticsTracker
{
    /// <summary>
    /// Ten one-second buckets give the trailing 10-second window behind AggregateDps.
    /// </summary>
    private const int SlidingWindowBuckets = 10;

    private readonly float[] _damageBuckets = new float[SlidingWindowBuckets];
    private float _bucketTimer;
    private int _currentBucket;

    /// <summary>Immediate 1-second burst damage over time.</summary>
    public float BurstDps { get; private set; }

    /// <summary>Trailing 10-second average damage rate.</summary>
    public float AggregateDps { get; private set; }

    /// <summary>Single highest 1-second burst recorded in current session.</summary>
    public float PeakBurstDps { get; private set; }

    /// <summary>Total damage dealt to targets in current session.</summary>
    public float TotalDamageDealt { get; private set; }

    /// <summary>Total shots fired by player.</summary>
    public int ShotsFired { get; private set; }

    /// <summary>Total shots that dealt damage.</summary>
    public int ShotsHit { get; private set; }

    /// <summary>Total successful critical hits.</summary>
    public int CriticalHits { get; private set; }

    /// <summary>Hit accuracy ratio (0.0 to 1.0).</summary>
    public float HitRatio => ShotsFired > 0 ? (float)ShotsHit / ShotsFired : 0f;

    /// <summary>Ratio of successful hits that were critical.</summary>
    public float CriticalRatio => ShotsHit > 0 ? (float)CriticalHits / ShotsHit : 0f;

    /// <summary>
    /// Counted separately from hits, so HitRatio depends on every fired shot being recorded here
    /// whether or not it lands.
    /// </summary>
    public void RecordShotFired() => ShotsFired++;

    public void RecordDamageDealt(float damage, bool isCrit)
    {
        // Zero or negative damage counts neither as a hit nor as a crit, so a crit with no damage
        // leaves CriticalRatio unchanged.
        if (damage <= 0f) return;

        ShotsHit++;
        if (isCrit) CriticalHits++;

        TotalDamageDealt += damage;
        // Damage goes into the bucket currently being filled; it becomes visible in BurstDps only
        // when that second closes.
        _damageBuckets[_currentBucket] += damage;
    }

    /// <summary>
    /// Steps the analytics sliding time window forward using delta time.
    /// Advances buckets every 1.0 seconds recorded.
    /// </summary>
    public void StepTick(float dt)
    {
        // Time accumulates across calls, so several short steps add up to one bucket advance.
        _bucketTimer += dt;

        // At most one bucket advances per call; a dt of 3 s moves one bucket and leaves 2 s
        // pending for later calls.
        if (_bucketTimer >= 1.0f)
        {
            // Subtracting instead of zeroing keeps the leftover time, e.g. 1.03 s leaves 0.03 s
            // toward the next second.
            _bucketTimer -= 1.0f;

            // Promote current bucket to burst DPS score
            BurstDps = _damageBuckets[_currentBucket];

            if (BurstDps > PeakBurstDps)
            {
                PeakBurstDps = BurstDps;
            }

            // Advance bucket index; the bucket it lands on is zeroed after the sum below
            _currentBucket = (_currentBucket + 1) % SlidingWindowBuckets;

            // Calculate trailing average DPS
            float totalWindowDmg = 0f;
            for (int i = 0; i < SlidingWindowBuckets; i++)
            {
                totalWindowDmg += _damageBuckets[i];
            }

            // The sum covers the ten finished seconds, so full buckets of 50 each give 500 / 10 =
            // 50.
            AggregateDps = totalWindowDmg / SlidingWindowBuckets;
            // The oldest second is cleared only after the sum, to take the new second's damage.
            _damageBuckets[_currentBucket] = 0f;
        }
    }

    /// <summary>
    /// Clears all telemetry counters to start clean measurement bounds for new values.
    /// </summary>
    public void Reset()
    {
        // Clearing the buckets as well as the counters keeps damage from the previous session out
        // of the new window.
        Array.Clear(_damageBuckets);
        _bucketTimer = 0f;
        _currentBucket = 0;
        BurstDps = 0f;
        AggregateDps = 0f;
        PeakBurstDps = 0f;
        TotalDamageDealt = 0f;
        ShotsFired = 0;
        ShotsHit = 0;
        CriticalHits = 0;
    }
}
