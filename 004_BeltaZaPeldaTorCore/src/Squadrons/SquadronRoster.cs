/*
 * Keeps squadron members in a fixed array of 48 slots, packed into the first MemberCount entries
 * in the order they joined. Every lookup is a linear scan by PilotId. Admission rejects a pilot
 * already present, so each PilotId appears at most once. Rank changes check the requested
 * direction here, then defer to SquadronHierarchyRules for who may change whom. Members are
 * immutable records, so every update writes a replacement back into its slot.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Squadrons
{
    /// <summary>
    /// Maintains a fixed-size, insertion-ordered collection of squadron members.
    /// Capacity is checked against a caller-supplied limit during admission.
    /// </summary>
    public sealed class SquadronRoster
    {
        public const int AbsoluteMaxCapacity = 48; // Hard upper limit on roster size

        private readonly SquadronMember[] _members = new SquadronMember[AbsoluteMaxCapacity];
        private int _memberCount;

        public int MemberCount => _memberCount;

        /// <summary>
        /// A view over the internal array, not a copy: later updates show through it, and its
        /// length stays the count at the time it was taken.
        /// </summary>
        public ReadOnlySpan<SquadronMember> ActiveMembers => _members.AsSpan(0, _memberCount);

        public bool TryAddMember(in SquadronMember member, uint maxAllowedCapacity = AbsoluteMaxCapacity)
        {
            // The effective limit is the smaller of 48 and the caller's limit; a caller limit of 0
            // rejects every add.
            if (_memberCount >= AbsoluteMaxCapacity || _memberCount >= maxAllowedCapacity)
            {
                return false;
            }

            // Verify member isn't already on the roster
            for (int i = 0; i < _memberCount; i++)
            {
                if (_members[i].PilotId == member.PilotId)
                {
                    return false;
                }
            }

            _members[_memberCount] = member;
            _memberCount++;
            return true;
        }

        public bool TryRemoveMember(uint pilotId, out SquadronMember removed)
        {
            for (int i = 0; i < _memberCount; i++)
            {
                if (_members[i].PilotId == pilotId)
                {
                    removed = _members[i];

                    // Shift remaining items down to maintain array order
                    for (int j = i; j < _memberCount - 1; j++)
                    {
                        // Moves each later member down one slot, so join order is kept and the
                        // live entries stay contiguous.
                        _members[j] = _members[j + 1];
                    }

                    // Clears the vacated last slot so the array no longer holds the removed
                    // record.
                    _members[_memberCount - 1] = default;
                    _memberCount--;
                    return true;
                }
            }

            removed = default;
            return false;
        }

        public bool TryPromoteMember(uint targetPilotId, SquadronRole targetRole, uint actorPilotId)
        {
            int targetIndex = FindMemberIndex(targetPilotId);
            int actorIndex = FindMemberIndex(actorPilotId);

            if (targetIndex < 0 || actorIndex < 0) return false;

            SquadronMember actor = _members[actorIndex];
            SquadronMember target = _members[targetIndex];

            // Role comparisons rely on the numeric order of SquadronRole values, lowest rank
            // first; asking for the current role or a lower one is refused.
            if (targetRole <= target.Role) return false; // Can only promote upwards
            if (!SquadronHierarchyRules.CanModifyRank(actor.Role, target.Role, targetRole)) return false;

            // Automatic Handover rule: If a Commander promotes someone to Commander,
            // the original actor is automatically demoted to Wing Leader.
            if (targetRole == SquadronRole.Commander && actor.Role == SquadronRole.Commander)
            {
                // Done before the target is updated. The two are different members here, because
                // the actor is a Commander and the check above refuses promoting a Commander to
                // Commander.
                _members[actorIndex] = actor.WithRole(SquadronRole.WingLeader);
            }

            _members[targetIndex] = target.WithRole(targetRole);
            return true;
        }

        public bool TryDemoteMember(uint targetPilotId, SquadronRole targetRole, uint actorPilotId)
        {
            int targetIndex = FindMemberIndex(targetPilotId);
            int actorIndex = FindMemberIndex(actorPilotId);

            if (targetIndex < 0 || actorIndex < 0) return false;

            SquadronMember actor = _members[actorIndex];
            SquadronMember target = _members[targetIndex];

            // The new role must be strictly lower than the current one; unlike promotion, the
            // actor's own role never changes.
            if (targetRole >= target.Role) return false; // Can only demote downwards
            if (!SquadronHierarchyRules.CanModifyRank(actor.Role, target.Role, targetRole)) return false;

            _members[targetIndex] = target.WithRole(targetRole);
            return true;
        }

        public bool TryGetMember(uint pilotId, out SquadronMember member)
        {
            int index = FindMemberIndex(pilotId);
            if (index >= 0)
            {
                member = _members[index];
                return true;
            }
            member = default;
            return false;
        }

        public bool SetMemberOnline(uint pilotId, bool isOnline)
        {
            int index = FindMemberIndex(pilotId);
            if (index >= 0)
            {
                _members[index] = _members[index].WithOnlineStatus(isOnline);
                return true;
            }
            return false;
        }

        public bool AddContribution(uint pilotId, uint points)
        {
            int index = FindMemberIndex(pilotId);
            if (index >= 0)
            {
                _members[index] = _members[index].WithAddedContribution(points);
                return true;
            }
            return false;
        }

        public int OnlineMemberCount
        {
            get
            {
                // Counted on each read by scanning the live members.
                int online = 0;
                for (int i = 0; i < _memberCount; i++)
                {
                    if (_members[i].IsOnline) online++;
                }
                return online;
            }
        }

        private int FindMemberIndex(uint pilotId)
        {
            for (int i = 0; i < _memberCount; i++)
            {
                if (_members[i].PilotId == pilotId) return i;
            }
            // -1 means not found; every caller checks for a negative index before using it.
            return -1;
        }
    }
}
