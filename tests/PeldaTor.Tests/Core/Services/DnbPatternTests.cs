/*
 * Checks the combat drum-and-bass patterns for each music phase and the mini-notation parser. The
 * Render helper queries an arc into a fixed buffer and formats each event as name, index and time
 * span, so one string array captures the timing.
 */
using BeltaZa.PeldaTor.Core.Audio;
using BeltaZa.PeldaTor.Core.Audio.Patterns;

namespace PeldaTor.Tests.Core;

public class DnbPatternTests
{
    /// <summary>
    /// Only the first count entries of the buffer are read. Spans print to four decimals, so thirds
    /// show as 0.3333 and 0.6667.
    /// </summary>
    private static string[] Render(IPattern pattern, double start, double end, int capacity = 64)
    {
        var events = new PatternEvent[capacity];
        int count = pattern.Query(new PatternArc(start, end), events);
        return events[..count].Select(e => $"{e.SampleName}:{e.SampleIndex}@{e.Arc.Start:0.####}-{e.Arc.End:0.####}").ToArray();
    }

    [Fact]
    public void Combat_phase_patterns_subdivide_and_speed_up_their_steps()
    {
        string[] climax = Render(CombatDnBPatterns.GetPatternForPhase(CombatMusicPhase.DogfightClimax), 0, 1);
        Assert.Equal(
            ["amen:0@0-0.25", "amen:3@0.25-0.375", "amen:3@0.375-0.5", "amen:1@0.5-0.625", "amen:4@0.625-0.75",
             "amen:5@0.75-0.8125", "amen:5@0.8125-0.875", "amen:5@0.875-0.9375", "amen:5@0.9375-1"],
            climax);
        // The CrisisOverdrive pattern yields 16 events in one cycle.
        Assert.Equal(16, Render(CombatDnBPatterns.GetPatternForPhase(CombatMusicPhase.CrisisOverdrive), 0, 1).Length);
        // Over the arc from 1 to 3, PatrolLiquid gives one quarter-cycle hit at the start of each
        // cycle.
        Assert.Equal(["amen:0@1-1.25", "amen:0@2-2.25"], Render(CombatDnBPatterns.GetPatternForPhase(CombatMusicPhase.PatrolLiquid), 1, 3));
    }

    [Fact]
    public void Mini_notation_parses_rests_samples_groups_factors_and_alternation()
    {
        // The rest "~" takes the middle third and yields no event.
        Assert.Equal(["bd:0@0-0.3333", "sd:0@0.6667-1"], Render(TidalMiniNotationParser.Parse("bd ~ sd"), 0, 1));
        Assert.Equal(["bd:0@0-0.25", "sd:0@0.25-0.5", "bd:0@0.5-0.75", "sd:0@0.75-1"], Render(TidalMiniNotationParser.Parse("[bd sd]*2"), 0, 1));
        // Each cycle takes the next alternative, also inside a sequence.
        Assert.Equal(["amen:0@0-0.5", "hh:0@0.5-1", "break:2@1-1.5", "hh:0@1.5-2", "amen:0@2-2.5", "hh:0@2.5-3"],
            Render(TidalMiniNotationParser.Parse("<amen break:2> hh"), 0, 3));
        // Speeding an alternation up by 2 plays both alternatives within one cycle.
        Assert.Equal(["a:0@0-0.5", "b:0@0.5-1"], Render(TidalMiniNotationParser.Parse("<a b>*2"), 0, 1));

        // A blank pattern and a zero-length arc both yield nothing. A buffer of 2 cuts a four-step
        // pattern to 2 events.
        Assert.Empty(Render(TidalMiniNotationParser.Parse("   "), 0, 1));
        Assert.Empty(Render(TidalMiniNotationParser.Parse("bd sd"), 1, 1));
        Assert.Equal(2, Render(TidalMiniNotationParser.Parse("bd sd hh cp"), 0, 1, capacity: 2).Length);
    }
}
