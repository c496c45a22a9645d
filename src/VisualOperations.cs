/*
 * Computes vertical offsets for items placed above or below a task shape from the sizes of the
 * neighbouring slots. It also places again a task title that sits in the FarLeft slot, through
 * TaskElementPositioningFactory, whose disposal writes the result back into the task's style.
 */
namespace LORBEREL.Core.Visuals
{
    using System.Linq;
    using LORBEREL.Core.Visuals.TaskSlots.PositioningController;

    public static class VisualOperations
    {
        /// <summary>
        /// When the above slot is wider than the shape, the result is the slot height plus half the
        /// tallest of the shape, the left slot and the right slot. Otherwise it is the largest of
        /// half the left slot, the slot height plus half the shape, and half the right slot.
        /// Example: a slot 40 wide and 20 tall, a shape 30 wide and 16 tall, and sides 10 and 24
        /// give 20 + 24/2 = 32. With a slot 20 wide it gives max(5, 28, 12) = 28. Equal widths take
        /// the second case.
        /// </summary>
        public static double CalcItemAboveTop(
            double aboveSlotWidth,
            double aboveSlotHeight,
            double shapeHeight,
            double shapeWidth,
            double rightSlotHeight,
            double leftSlotHeight)
        {
            if (aboveSlotWidth > shapeWidth)
            {
                var max = System.Math.Max(leftSlotHeight, rightSlotHeight);
                var val = System.Math.Max(shapeHeight, max);
                return aboveSlotHeight + val / 2;
            }

            return new[]
            {
                     (leftSlotHeight / 2), aboveSlotHeight + shapeHeight / 2, (rightSlotHeight / 2)
                }.Max();
        }

        /// <summary>
        /// Same rule as CalcItemAboveTop, applied to the below slot's width and height.
        /// </summary>
        public static double CalcItemHeightBelowTask(
            double belowSlotWidth,
            double belowSlotHeight,
            double shapeHeight,
            double shapeWidth,
            double rightSlotHeight,
            double leftSlotHeight)
        {
            if (belowSlotWidth > shapeWidth)
            {
                var max = System.Math.Max(leftSlotHeight, rightSlotHeight);
                var val = System.Math.Max(shapeHeight, max);
                return belowSlotHeight + val / 2;
            }

            return new[]
            {
                     (leftSlotHeight / 2), belowSlotHeight + shapeHeight / 2, (rightSlotHeight / 2)
                }.Max();
        }

        /// <summary>
        /// Only a title set to FarLeft is placed again, using the FarTaskPositionController's slot table.
        /// </summary>
        public static void CheckFarLeftSlot(Common.Dom.Task task)
        {
            if (task == null)
            {
                return;
            }

            if (task.Style.TitlePosition == Common.TaskElementPositions.FarLeft)
            {
                PlaceFarLeftTitle(task);
            }
        }

        /// <summary>
        /// Order matters: Initialize loads the style's current positions into the rules before the
        /// search. The using block disposes the factory, which disposes the controller and writes
        /// the new title position into task.Style. GetFirstFreePosition skips FarLeft and returns
        /// Hidden when no other slot is free. SetElementInPosition throws InvalidOperationException
        /// if the chosen rule refuses a title.
        /// </summary>
        private static void PlaceFarLeftTitle(Common.Dom.Task task)
        {
            using (var factory = new TaskElementPositioningFactory())
            {
                ITaskElementPositioningController controller = factory.CreatePreSwTaskElementPositioningController(task.Style);
                controller.Initialize();
                Common.TaskElementPositions pos = controller.GetFirstFreePosition(
                    Common.TaskElementType.Title,
                    Common.TaskElementPositions.FarLeft);
                controller.SetElementInPosition(Common.TaskElementType.Title, pos);
            }
        }
    }
}
