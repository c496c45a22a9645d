/*
 * Message texts for the core library; the {0} and {1} placeholders are filled with an element type
 * and a position by whoever formats them.
 */
namespace G.Resources.PAI
{
    public static class Core
    {
        public static string P_and_P_cannotHaveSameVisualChildTwice => "A visual cannot be a child of the same parent twice.";

        public static string VisualController_ElementTypeAndPositionCannnotBeCombined => "The element type {0} cannot be placed in the position {1}.";

        public static string VisualController_ElementShiftDebugInfo => "The element type {0} moves to the position {1}.";
    }
}
