/*
 * Id and band side, common to Milestone and SwimlaneMilestone.
 */
using System;

namespace LORBEREL.Common.Dom
{
    public interface IMilestoneAcceptChanges
    {
        Guid Id { get; }

        bool IsBelowTimeband { get; }
    }
}
