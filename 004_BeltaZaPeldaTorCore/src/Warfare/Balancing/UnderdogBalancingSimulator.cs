/*
 * Keeps the last reported zone and pilot counts for two factions, together with the compensation
 * package resolved from them, and turns that package into HUD telemetry. Until UpdateMetrics runs,
 * the package is Baseline. Each later call overwrites all four counts and resolves the package
 * again, so GetHudTelemetry always reflects the most recent update.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

public sealed class UnderdogBalancingSimulator
{
    private UnderdogCompensationPackage _currentPackage = UnderdogCompensationPackage.Baseline;
    private int _directorateZones;
    private int _syndicateZones;
    private int _directoratePilots;
    private int _syndicatePilots;

    public UnderdogCompensationPackage CurrentPackage => _currentPackage;
    public int DirectorateZones => _directorateZones;
    public int SyndicateZones => _syndicateZones;
    public int DirectoratePilots => _directoratePilots;
    public int SyndicatePilots => _syndicatePilots;

    /// <summary>
    /// Stores the four counts exactly as given, with no validation, and replaces the current
    /// package with whatever the resolver derives from them.
    /// </summary>
    public void UpdateMetrics(int directorateZones, int syndicateZones, int directoratePilots, int syndicatePilots)
    {
        _directorateZones = directorateZones;
        _syndicateZones = syndicateZones;
        _directoratePilots = directoratePilots;
        _syndicatePilots = syndicatePilots;

        _currentPackage = UnderdogCompensationResolver.ResolvePackage(
            directorateZones,
            syndicateZones,
            directoratePilots,
            syndicatePilots);
    }

    public UnderdogHudTelemetry GetHudTelemetry()
    {
        // An inactive package returns the shared Inactive telemetry, so the status formatter only
        // runs when a package is active.
        if (!_currentPackage.IsActive)
        {
            return UnderdogHudTelemetry.Inactive;
        }

        string statusMessage = UnderdogStatusFormatter.FormatStatusMessage(in _currentPackage);

        return new UnderdogHudTelemetry(
            _currentPackage.BeneficiaryFaction,
            _currentPackage.Tier,
            _currentPackage.PointDefenseDamageMultiplier,
            _currentPackage.ScrapSalvageMultiplier,
            _currentPackage.AutomatedDroneEscortWings,
            statusMessage,
            true);
    }
}
