/*
 * Interface for connector work: the left and right connector offsets of a task, building a
 * milestone's connector visual, and filtering milestones to those with visible connectors.
 */
using System.Collections.Generic;

namespace LORBEREL.Core.Visuals.Connectors
{
    public interface IConnectorOperations
    {
        double CalculateLeftConnectorOffset(TaskVisual task);

        double CalculateRightConnectorOffset(TaskVisual task);

        ConnectorVisual CreateConnectorVisual(MilestoneVisual milestoneVisual, double connectorLimitNextToTheTimeband);

        List<MilestoneVisual> GetMilestonesWithVisibleConnectors(List<MilestoneVisual> items);
    }
}
