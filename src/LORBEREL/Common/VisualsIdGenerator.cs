using System;

namespace LORBEREL.Common
{
    public static class VisualsIdGenerator
    {
        /// <summary>
        /// Name of a visual from its element id, element type and part; callers append an index
        /// where one element has several visuals of the same part.
        /// </summary>
        public static string GenerateUniqueId(Guid elementId, VisualTimelineElementType elementType, Enum part)
        {
            return $"{elementId:N}_{elementType}_{part}";
        }
    }
}
