/*
 * Tests for squadron management: a roster limited by capacity with rank-gated promotion, and a
 * shared vault that checks rank and balance and writes to a bounded, newest-first audit log. They
 * also cover a formation stepper that scores wingmen and a comms channel that throttles repeated
 * callouts and chat. Each test builds its own object and drives it through a sequence of calls.
 * Earlier calls change the state that later assertions read, so the order matters.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Squadrons;
using BeltaZa.PeldaTor.Core.Squadrons.Comms;

namespace PeldaTor.Tests.Core;

public class SquadronTests
{
    [Fact]
    public void Roster_admits_promotes_by_rank_rules_and_hands_over_command()
    {
        var roster = new SquadronRoster();
        // The last argument is the roster capacity. A duplicate pilot id is refused while there is
        // still room, so that check is by id; a fourth distinct pilot is refused because three
        // already fill the roster.
        Assert.True(roster.TryAddMember(SquadronMember.CreateNewRecruit(1, "Ace", 0, SquadronRole.Commander), 3));
        Assert.True(roster.TryAddMember(SquadronMember.CreateNewRecruit(2, "Bolt", 0, SquadronRole.WingLeader), 3));
        Assert.False(roster.TryAddMember(SquadronMember.CreateNewRecruit(2, "Bolt", 0), 3));
        Assert.True(roster.TryAddMember(SquadronMember.CreateNewRecruit(3, "Cobra", 0), 3));
        Assert.False(roster.TryAddMember(SquadronMember.CreateNewRecruit(4, "Dart", 0), 3));

        // The third argument is the acting pilot. Wing leader 2 may raise pilot 3 to flight
        // officer but not on to wing leader, and flight officer 3 cannot promote anyone to
        // commander. Only commander 1 can hand over command, and doing so demotes pilot 1 to wing
        // leader.
        Assert.True(roster.TryPromoteMember(3, SquadronRole.FlightOfficer, 2));
        Assert.False(roster.TryPromoteMember(3, SquadronRole.WingLeader, 2));
        Assert.False(roster.TryPromoteMember(2, SquadronRole.Commander, 3));
        Assert.True(roster.TryPromoteMember(2, SquadronRole.Commander, 1));
        roster.TryGetMember(1, out var former);
        roster.TryGetMember(2, out var commander);
        Assert.Equal((SquadronRole.WingLeader, SquadronRole.Commander), (former.Role, commander.Role));

        // Going offline and gaining points do not reorder the roster. After pilot 1 leaves, pilot
        // 3 is at index 1 with its 40 points, and only pilot 2 counts as online.
        roster.SetMemberOnline(3, false);
        roster.AddContribution(3, 40);
        Assert.True(roster.TryRemoveMember(1, out _));
        Assert.Equal((2, 1), (roster.MemberCount, roster.OnlineMemberCount));
        Assert.Equal((3u, 40u), (roster.ActiveMembers[1].PilotId, roster.ActiveMembers[1].ContributionPoints));
    }

    [Fact]
    public void Vault_checks_rank_and_balances_and_logs_newest_first()
    {
        var vault = new SquadronVaultCoordinator();
        // Arguments are pilot, amount and log timestamp. A cadet may deposit but not withdraw. A
        // flight officer may withdraw, but not 501 against the 500 held, so withdrawing 200 leaves
        // 300.
        Assert.True(vault.TryDepositCredits(3, 500, 1));
        Assert.False(vault.TryWithdrawCredits(3, SquadronRole.Cadet, 100, 2));
        Assert.False(vault.TryWithdrawCredits(2, SquadronRole.FlightOfficer, 501, 2));
        Assert.True(vault.TryWithdrawCredits(2, SquadronRole.FlightOfficer, 200, 3));
        // The three mineral amounts are 5, 0 and 2. The zero amount writes no log entry, which is
        // why the credit withdrawal lands at log[2]. A commander asking for 6 hyperium against 5
        // held is refused on balance, not rank.
        Assert.True(vault.TryDepositMinerals(3, 5, 0, 2, 4));
        Assert.False(vault.TryWithdrawMinerals(2, SquadronRole.Commander, 6, 0, 1, 5));
        Assert.Equal((300ul, 5u, 2u), (vault.Credits, vault.HyperiumOre, vault.PlasmaCores));

        // Four entries exist, but the buffer holds three. The copy fills at most the buffer's
        // length, newest first, and returns the count written.
        var log = new SquadronVaultLogEntry[3];
        Assert.Equal(3, vault.CopyRecentAuditLogs(log));
        // The mineral deposit wrote one entry per mineral: hyperium (kind 1), then plasma (kind 3).
        Assert.Equal((3u, 2L), (log[0].ResourceKindOrBlueprintId, log[0].Amount));
        Assert.Equal((SquadronVaultActionType.WithdrawCurrency, -200L), (log[2].Action, log[2].Amount));

        // Seventy more deposits, stamped 100 to 169, push the log to MaxAuditLogEntries. The
        // oldest entries drop off, and the deposit stamped 169 comes first.
        for (ulong t = 0; t < 70; t++) vault.TryDepositCredits(1, 1, 100 + t);
        Assert.Equal(SquadronVaultCoordinator.MaxAuditLogEntries, vault.AuditLogCount);
        vault.CopyRecentAuditLogs(log);
        Assert.Equal(169ul, log[0].TimestampUtc);
    }

    [Fact]
    public void Formation_and_comms_score_wingmen_and_rate_limit_callouts()
    {
        // The leader sits at the origin with no rotation, so the wedge slots are measured from
        // there.
        var leader = new SquadronLeaderState(1, Vector3.Zero, Quaternion.Identity, TacticalFormationGeometry.DeltaWedge);
        var turned = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI);
        Span<WingmanFormationState> wingmen =
        [
            new(2, new Vector3(-30, 0, 35), Quaternion.Identity),
            new(3, new Vector3(30, 0, 35), turned),
            new(4, new Vector3(-60, 0, 170), Quaternion.Identity),
        ];
        // Step writes each wingman's coherence and slot distance into the span entries and returns
        // the combined modifiers. Wingman 3 is placed symmetrically to wingman 2 but turned half
        // around, so it is not coherent. Wingman 4 is 100 units from its slot. One coherent
        // wingman gives a 0.08 missile-lock bonus.
        FormationResonanceModifiers wedge = SquadronFormationStepper.Step(in leader, wingmen);
        Assert.Equal((1, 0.08f), (wedge.CoherentCount, wedge.MissileLockPressureBonus));
        Assert.Equal((true, false, false), (wingmen[0].IsCoherentInFormation, wingmen[1].IsCoherentInFormation, wingmen[2].IsCoherentInFormation));
        Assert.Equal(100f, wingmen[2].DistanceToSlot, 3);

        var comms = new SquadronCommsChannel();
        // A repeat of the same order at 1499 is refused and at 1500 accepted, so successive orders
        // need a gap of 500. An order of kind None is refused even much later from another pilot.
        // Refused orders are not stored, so the count is two.
        var focus = new SquadronCalloutOrder(1000, 1, "Ace", SquadronCalloutKind.FocusTarget, 42);
        Assert.True(comms.TryBroadcastOrder(in focus));
        Assert.False(comms.TryBroadcastOrder(focus with { TimestampUtc = 1499 }));
        Assert.True(comms.TryBroadcastOrder(focus with { TimestampUtc = 1500 }));
        Assert.False(comms.TryBroadcastOrder(new SquadronCalloutOrder(9000, 3, "Cobra", SquadronCalloutKind.None)));
        Assert.Equal((2, "[Ace] PRIORITY FIRE: TARGET [42]"), (comms.OrderCount, comms.LatestOrder.BannerText));

        // Chat needs a gap of 250: 2249 is refused and 2250 accepted. Only the two accepted lines
        // are copied, with the newest in slot 0.
        Assert.True(comms.TryBroadcastMessage(new SquadronChatMessage(2000, 1, "Ace", "on me")));
        Assert.False(comms.TryBroadcastMessage(new SquadronChatMessage(2249, 1, "Ace", "spam")));
        Assert.True(comms.TryBroadcastMessage(new SquadronChatMessage(2250, 1, "Ace", "break left")));
        var lines = new SquadronChatMessage[4];
        Assert.Equal(2, comms.CopyRecentMessages(lines));
        Assert.Equal("break left", lines[0].Text);
    }
}
