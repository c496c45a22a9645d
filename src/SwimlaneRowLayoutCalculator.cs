/*
 * Computes vertical offsets for the items of one swimlane row so that every item is centred on one
 * shared horizontal line. The constructor takes the item measurements. CalcLayout first finds that
 * line with CalcMainlineY. Then, for each input in order, it subtracts each part's height above
 * the line from the line to get that part's top. Results come back in input order, keyed by
 * ItemId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORBEREL.Core.Visuals
{
    public class SwimlaneRowLayoutCalculator
    {
        public class InputDto
        {
            public Guid ItemId { get; set; }
            public double LeftSlotHeight { get; set; }
            public double RightSlotHeight { get; set; }
            public double AboveSlotHeight { get; set; }
            public double ShapeHeight { get; set; }
            public double ShapeWidth { get; set; }
            public double AboveSlotWidth { get; set; }
            public double MilestonePanelHeightAboveTask { get; set; }
        }

        public class OutputDto
        {
            public Guid ItemId { get; set; }
            public double LeftTop { get; set; }
            public double AboveTop { get; set; }
            public double ShapeTop { get; set; }
            public double ShapeHeight { get; set; }
            public double RightTop { get; set; }

            public double MilestonePanelTop { get; set; }
            /// <summary>
            /// The highest edge of the item across its slots and milestone panel; ShapeTop is not
            /// among the candidates.
            /// </summary>
            public double Top => (new[] { LeftTop, AboveTop, RightTop, MilestonePanelTop }.Min());
        }

        private readonly IReadOnlyList<InputDto>        _input;
        private readonly List<OutputDto>                _output;

        public SwimlaneRowLayoutCalculator(IReadOnlyList<InputDto> layoutInputData)
        {
            // The caller's list is held by reference rather than copied, and it must hold at least
            // one entry.
            _input = layoutInputData ?? throw new ArgumentNullException(nameof(layoutInputData));

            if (layoutInputData.Count == 0)
                throw new ArgumentException($"List is empty.", nameof(layoutInputData));

            _output = new List<OutputDto>(_input.Count);
        }

        public IReadOnlyList<OutputDto> CalcLayout()
        {
            double mainLineY = CalcMainlineY();

            foreach (InputDto inputDto in _input)
            {
                var outputDto = new OutputDto
                {
                    ItemId                  = inputDto.ItemId,
                    LeftTop                 = mainLineY - inputDto.LeftSlotHeight / 2,
                    AboveTop                = mainLineY - VisualOperations.CalcItemAboveTop(inputDto.AboveSlotWidth, inputDto.AboveSlotHeight, inputDto.ShapeHeight, inputDto.ShapeWidth, inputDto.RightSlotHeight, inputDto.LeftSlotHeight),
                    ShapeTop                = mainLineY - inputDto.ShapeHeight/2,
                    RightTop                = mainLineY - inputDto.RightSlotHeight / 2,
                    MilestonePanelTop       = mainLineY - inputDto.ShapeHeight / 2 - inputDto.MilestonePanelHeightAboveTask,

                };

                _output.Add(outputDto);
            }

            return _output;
        }

        /// <summary>
        /// Picks one centre line for the whole row as the largest half-height any item needs above
        /// it. Starting at zero means a row of zero-height items puts the line at 0. Example: left
        /// slots 40 and 20, right 10, above offset 30 gives 30.
        /// </summary>
        private double CalcMainlineY()
        {
            double mainLineY = 0;

            foreach (InputDto inputDto in _input)
            {
                var halfLeftHeight          = inputDto.LeftSlotHeight    / 2;
                // The room needed above the line is the larger of two values: the result of
                // VisualOperations.CalcItemAboveTop, or the milestone panel stacked on the upper
                // half of the shape. CalcLayout subtracts the same two quantities from the line to
                // get AboveTop and MilestonePanelTop.
                var aboveHeight             = Math.Max(VisualOperations.CalcItemAboveTop(inputDto.AboveSlotWidth, inputDto.AboveSlotHeight, inputDto.ShapeHeight, inputDto.ShapeWidth, inputDto.RightSlotHeight, inputDto.LeftSlotHeight), inputDto.MilestonePanelHeightAboveTask + inputDto.ShapeHeight/2);
                var halfRightHeight         = inputDto.RightSlotHeight   / 2;

                var candidates = new List<double>
                {
                    halfLeftHeight,
                    aboveHeight,
                    halfRightHeight,
                    mainLineY
                };

                // Including the running value keeps the line from dropping when a later item needs
                // less room than an earlier one.
                mainLineY = candidates.Max();
            }

            return mainLineY;
        }
    }
}
