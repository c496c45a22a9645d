/*
 * Panel of connector visuals that hands its layout parameters and optional arrange strategy to the
 * base panel.
 */
using System.Collections.Generic;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    public class ConnectorsPanel: PanelBase<ConnectorVisual>
    {
        public ConnectorsPanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null) : base(connectorLayoutParameters, arrangeStrategy)
        {
        }

        public void AddConnectors(List<ConnectorVisual> connectors)
        {
            // A null list is ignored; otherwise connectors are added one by one in list order.
            connectors?.ForEach(x =>
                               {
                                   AddItem(x);
                               });
        }
    }
}
