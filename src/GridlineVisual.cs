/*
 * A line visual that also carries a date, which GridlinesPanelBuilder fills from each gridline
 * date.
 */
using System;

namespace LORBEREL.Core.Visuals
{
    public class GridlineVisual : LineVisual
    {
        private DateTime _dateAsHorizontalPosition;

        public DateTime DateAsHorizontalPosition
        {
            get
            {
                return _dateAsHorizontalPosition;
            }
            set
            {
                _dateAsHorizontalPosition = value;
            }
        }
    }
}
