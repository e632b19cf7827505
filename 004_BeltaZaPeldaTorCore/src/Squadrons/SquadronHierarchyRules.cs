namespace BeltaZa.PeldaTor.Core.Squadrons
{
    /// <summary>
    /// Relies on SquadronRole being ordered so that ranks below WingLeader compare as less than it.
    /// </summary>
    public static class SquadronHierarchyRules
    {
        /// <summary>
        /// Only checks who may act; whether the change is actually a promotion or a demotion is
        /// checked by the caller.
        /// </summary>
        public static bool CanModifyRank(SquadronRole actorRole, SquadronRole currentTargetRole, SquadronRole newTargetRole)
        {
            if (actorRole == SquadronRole.Commander)
            {
                return true; // Commanders can promote or demote anyone
            }

            if (actorRole == SquadronRole.WingLeader)
            {
                // Wing Leaders can only manage Cadets and Wingmen (ranks below Wing Leader)
                return currentTargetRole < SquadronRole.WingLeader && newTargetRole < SquadronRole.WingLeader;
            }

            return false; // Cadets/Wingmen cannot modify ranks
        }
    }
}
