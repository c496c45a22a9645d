/*
 * Base of document items; each one gets a fresh Guid id when it is created.
 */
using System;

namespace LORBEREL.Common.Dom
{
    public class TimelineElement
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
