/*
 * Holds one pilot's squadron membership as an immutable record; the With methods return changed
 * copies and leave the original untouched.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Squadrons
{
    public readonly record struct SquadronMember(
        uint PilotId,
        string CallSign,
        SquadronRole Role,
        uint ContributionPoints,
        ulong JoinedUtcTimestamp,
        bool IsOnline)
    {
        /// <summary>
        /// A new recruit starts as a Cadet unless another role is passed, with zero contribution
        /// and marked online; a null, empty or whitespace call sign throws.
        /// </summary>
        public static SquadronMember CreateNewRecruit(
            uint pilotId,
            string callSign,
            ulong joinedUtcTimestamp,
            SquadronRole role = SquadronRole.Cadet)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(callSign);
            return new SquadronMember(
                PilotId: pilotId,
                CallSign: callSign,
                Role: role,
                ContributionPoints: 0,
                JoinedUtcTimestamp: joinedUtcTimestamp,
                IsOnline: true);
        }

        public SquadronMember WithRole(SquadronRole newRole) => this with { Role = newRole };

        /// <summary>
        /// Plain uint addition with no clamp, so in an unchecked context a total past uint.MaxValue
        /// wraps around.
        /// </summary>
        public SquadronMember WithAddedContribution(uint additionalPoints) =>
            this with { ContributionPoints = ContributionPoints + additionalPoints };

        public SquadronMember WithOnlineStatus(bool isOnline) => this with { IsOnline = isOnline };
    }
}
