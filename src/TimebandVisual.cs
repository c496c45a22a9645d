/*
 * Lays out a timeband: text end caps on the left and right, a scale container between them whose
 * padded interior holds every scale, an optional strip of top markings, a bar for the time elapsed
 * from the range start to today, and a today marker with its caption above or below the container.
 * Measuring sizes the caps first, because the container gets only the width they and its margins
 * leave, and the container's desired size minus padding becomes each scale's measure size.
 * Arranging places the container and caps, then the elapsed bar, whose width sets the marker's x.
 * AutoArrangeTodayMarker can run after arranging to flip or hide the marker, and the side it sets
 * in TodayMarkerAboveTimeband is read again on the next arrange.
 */
namespace LORBEREL.Core.Visuals;

using System;
using System.Collections.Generic;

using Impa.ScaleTransformation;
using Common;

/// <summary>
/// Represents the timeband element which is comprised of :
/// 1- a ScaleContainer that contains 0 or more TimebandScales, with end caps on both sides
/// 2- a today marker and its text element, shown above or below the scale container when today is visible
/// </summary>
public class TimebandVisual : ShapeVisual
{
    #region constants

    /// <summary>
    /// Height divisors for narrow elapsed-time triangles in ArrangeElapsedTime.
    /// </summary>
    private const float SmallTriangleHeightRatio = 1.625f;
    /// <summary>
    /// Narrow triangle bars get shorter: under 20 wide the height is DesiredSize.Height / 1.625,
    /// from 20 to under 30 it is / 1.325, so a desired height of 65 gives 40 or about 49.
    /// </summary>
    private const float MediumTriangleHeightRatio = 1.325f;

    #endregion

    #region Constructors

    public TimebandVisual()
    {
        VisualOrigin = VisualOrigin.Stack;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Must be set before arranging: its DateRange and concrete type decide whether today is drawn,
    /// and DateRangeToSegmentWidth turns the elapsed range into a width.
    /// </summary>
    public IScaleTransformation ScaleTransformation { get; set; }



    /// <summary>
    /// Only Range.Start is read here, as the left end of the elapsed segment.
    /// </summary>
    internal DateTimeRange Range { get; set; }



    /// <summary>
    /// WorkingHours and WorkingDays are consulted only when ScaleTransformation is exactly a
    /// WorkingHourScaleTransformation.
    /// </summary>
    internal TimeConfiguration WorkingHours { get; set; }



    internal WorkingDays WorkingDays { get; set; }



    /// <summary>
    /// Both the instant checked against the scale and working hours, and the right end of the
    /// elapsed segment.
    /// </summary>
    internal DateTime Today { get; set; }



    internal Rectangle MarkerRectangle { get; set; }



    /// <summary>
    /// Picks the side for the marker and caption in ArrangeOverride and the edge a non-full-height
    /// elapsed bar hugs; AutoArrangeTodayMarker writes it.
    /// </summary>
    internal bool TodayMarkerAboveTimeband { get; set; }

    private ShapeVisual _todayMarkerElement;
    /// <summary>
    /// MeasureOverride tolerates a null marker or caption, but ArrangeOverride,
    /// AutoArrangeTodayMarker and SetTodayMarkerVisibilityHidden dereference both, so they must be
    /// set before those run.
    /// </summary>
    public ShapeVisual TodayMarkerElement
    {
        get
        {
            return this._todayMarkerElement;
        }
        set
        {
            SetVisualChild(ref this._todayMarkerElement, value);
        }
    }

    private TextVisual _todayTextElement;
    public TextVisual TodayTextElement
    {
        get
        {
            return this._todayTextElement;
        }
        set
        {
            SetVisualChild(ref this._todayTextElement, value);
        }
    }

    private TextVisual _leftEndCaps;
    /// <summary>
    /// LeftEndCaps, RightEndCaps and ScaleContainer are used without null checks in measuring and
    /// arranging, so all three are required.
    /// </summary>
    public TextVisual LeftEndCaps
    {
        get
        {
            return this._leftEndCaps;
        }
        set
        {
            SetVisualChild(ref this._leftEndCaps, value);
        }
    }

    private TextVisual _rightEndCaps;
    public TextVisual RightEndCaps
    {
        get
        {
            return this._rightEndCaps;
        }
        set
        {
            SetVisualChild(ref this._rightEndCaps, value);
        }
    }

    private ShapeVisual _scaleContainer;
    public ShapeVisual ScaleContainer
    {
        get
        {
            return _scaleContainer;
        }
        set
        {
            SetVisualChild(ref this._scaleContainer, value);
        }
    }

    private TimebandScaleVisual _topScaleMarkings;
    public TimebandScaleVisual TopScaleMarkings
    {
        get
        {
            return _topScaleMarkings;
        }
        set
        {
            SetVisualChild(ref this._topScaleMarkings, value);
        }
    }

    private List<TimebandScaleVisual> _scales;
    /// <summary>
    /// Only the items present when the list is assigned go through AddVisualChild; a null value
    /// throws on ForEach, while items added to the list later are still measured and arranged by
    /// the layout loops.
    /// </summary>
    public List<TimebandScaleVisual> Scales
    {
        get
        {
            return this._scales;
        }
        set
        {
            this._scales = value;
            this._scales.ForEach(AddVisualChild);
        }
    }

    private ShapeVisual _elapsedTime;
    /// <summary>
    /// AutoArrangeTodayMarker casts this to ElapsedTimeVisual and throws for other shape types,
    /// whereas ArrangeElapsedTime skips them.
    /// </summary>
    public ShapeVisual ElapsedTime
    {
        get
        {
            return this._elapsedTime;
        }
        set
        {
            this._elapsedTime = value;
            AddVisualChild(value);
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// A hidden visual takes no width; otherwise it is its desired width plus horizontal margins,
    /// e.g. 40 + 4 + 6 = 50, so it must already have been measured.
    /// </summary>
    internal double CalculateTextVisualWidth(TextVisual textVisual)
    {
        return textVisual.Visibility != Visibility.Hidden ? textVisual.DesiredSize.Width + textVisual.Margin.Left + textVisual.Margin.Right : 0;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Height becomes the largest of the caps and the timeband area; width is always the full
        // available width.
        var measuredSize = new Size(0, 0);

        LeftEndCaps.Measure(availableSize);
        measuredSize.Height = Math.Max(measuredSize.Height, this.LeftEndCaps.DesiredSize.Height);

        RightEndCaps.Measure(availableSize);
        measuredSize.Height = Math.Max(measuredSize.Height, this.RightEndCaps.DesiredSize.Height);

        // Runs after both caps are measured because it reads their desired widths.
        var timebandAreaSize = MeasureTimebandArea(availableSize);
        ScaleContainer.Measure(timebandAreaSize);

        if(ElapsedTime != null) {
            ElapsedTime.Measure(ScaleContainer.DesiredSize);
        }

        measuredSize.Height = Math.Max(measuredSize.Height, timebandAreaSize.Height);
        measuredSize.Width = availableSize.Width;

        TodayMarkerElement?.Measure(availableSize);

        TodayTextElement?.Measure(availableSize);

        // Scales measure against the container's interior: desired 600 x 30 with padding 10/10 and
        // 2/2 gives 580 x 26.
        var desiredWidth = this.ScaleContainer.DesiredSize.Width - ScaleContainer.Padding.Left - ScaleContainer.Padding.Right;
        var desiredHeight = this.ScaleContainer.DesiredSize.Height - ScaleContainer.Padding.Top - ScaleContainer.Padding.Bottom;
        var scaleSize = new Size(desiredWidth, desiredHeight);

        foreach(var current in Scales) {
            current.MaxHeight = this.ScaleContainer.DesiredHeight;
            current.MaxWidth = scaleSize.Width;
            current.Measure(scaleSize);
        }

        if(TopScaleMarkings != null) {
            // The markings sit above the container, so they get the interior width but the full
            // available height.
            TopScaleMarkings.Measure(new Size(scaleSize.Width, availableSize.Height));
        }

        return measuredSize;
    }

    private Size MeasureTimebandArea(Size availableSize)
    {
        var leftCapsWidth = CalculateTextVisualWidth(LeftEndCaps);
        var rightCapsWidth = CalculateTextVisualWidth(RightEndCaps);
        // Example: 800 available, caps 50 and 60, container margins 5 and 5 leave 680; the height
        // is this visual's current Size.Height, not the available height.
        var width = availableSize.Width - leftCapsWidth - rightCapsWidth - ScaleContainer.Margin.Left - ScaleContainer.Margin.Right;

        return new Size(width, Size.Height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var leftCapsWidth = CalculateTextVisualWidth(LeftEndCaps);
        var rightCapsWidth = CalculateTextVisualWidth(RightEndCaps);

        var scaleAreaWidth = finalSize.Width - rightCapsWidth - leftCapsWidth - ScaleContainer.Margin.Left - ScaleContainer.Margin.Right;

        // The container's y follows this visual's Position.Y, so children are positioned in the
        // same space as this visual.
        this.ScaleContainer.Position = new Point(leftCapsWidth + ScaleContainer.Margin.Left, Position.Y);

        // Both caps are centred vertically on the container's desired height: a 30-high container
        // and a 20-high cap give an offset of 5.
        this.RightEndCaps.Position = new Point(((this.ScaleContainer.Position.X + ScaleContainer.DesiredSize.Width) + ScaleContainer.Margin.Right) + RightEndCaps.Margin.Left, Position.Y + ((ScaleContainer.DesiredSize.Height - RightEndCaps.DesiredSize.Height) / 2.0));
        // Stepping back from the container's x gives the cap's own left margin: with a 40-wide
        // cap, margins 4 and 6, and container margin 5, the container is at 55 and the cap at 55 −
        // 5 − 6 − 40 = 4.
        this.LeftEndCaps.Position = new Point((ScaleContainer.Position.X - ScaleContainer.Margin.Left) - LeftEndCaps.Margin.Right - LeftEndCaps.DesiredSize.Width, Position.Y + ((ScaleContainer.DesiredSize.Height - LeftEndCaps.DesiredSize.Height) / 2.0));

        var containerSize = new Size(scaleAreaWidth, Size.Height);
        this.LeftEndCaps.Arrange(LeftEndCaps.DesiredSize);
        this.RightEndCaps.Arrange(RightEndCaps.DesiredSize);

        this.ScaleContainer.Arrange(containerSize);
        // Scales and the elapsed bar start past the left padding and end before the right one.
        var contentSize = new Size(containerSize.Width - ScaleContainer.Padding.Left - ScaleContainer.Padding.Right, containerSize.Height - ScaleContainer.Padding.Top - ScaleContainer.Padding.Bottom);

        // Today outside the scale range, or outside working hours or days on a working-hour scale,
        // hides the marker and caption and makes the elapsed width 0.
        var isValidToDrawElapsedTime = this.IsValidToDrawElapsedTime();
        if(!isValidToDrawElapsedTime) {
            SetTodayMarkerVisibilityHidden();
        }

        // Must run before the marker is placed, because the marker is centred on the end of the
        // elapsed width.
        var elapsedWidth = ArrangeElapsedTime(isValidToDrawElapsedTime, contentSize);

        if(TodayMarkerAboveTimeband) {
            // The caption is arranged first so its size is known when it is centred over the
            // marker.
            TodayTextElement.Arrange(TodayTextElement.DesiredSize);
            // The marker is sized from the container height (35 gives 10 wide by about 11.7 tall),
            // centred on the elapsed end, with its bottom on the container's top edge.
            this.TodayMarkerElement.Size = new Size(ScaleContainer.Size.Height / 3.5, ScaleContainer.Size.Height / 3.0);
            this.TodayMarkerElement.Position = new Point(ScaleContainer.Position.X + ScaleContainer.Padding.Left + elapsedWidth - TodayMarkerElement.Size.Width / 2.0, ScaleContainer.Position.Y - TodayMarkerElement.Size.Height);

            var textTop = (TodayMarkerElement.Position.Y - TodayTextElement.Size.Height);
            var textLeft = ((TodayMarkerElement.Position.X + TodayMarkerElement.Size.Width / 2.0) - TodayTextElement.Size.Width / 2.0);
            this.TodayTextElement.Position = new Point(textLeft, textTop);

        } else {
            TodayTextElement.Arrange(TodayTextElement.DesiredSize);
            this.TodayMarkerElement.Size = new Size(ScaleContainer.Size.Height / 3.5, ScaleContainer.Size.Height / 3.0);
            // Below the band the marker's top meets the container's bottom edge and the caption
            // hangs under the marker.
            this.TodayMarkerElement.Position = new Point(ScaleContainer.Position.X + ScaleContainer.Padding.Left + elapsedWidth - TodayMarkerElement.Size.Width / 2.0, ScaleContainer.Position.Y + ScaleContainer.Size.Height);

            var textLeft = (TodayMarkerElement.Position.X + TodayMarkerElement.Size.Width / 2.0) - TodayTextElement.Size.Width / 2.0;
            var textTop = TodayMarkerElement.Position.Y + TodayMarkerElement.Size.Height;
            this.TodayTextElement.Position = new Point(textLeft, textTop);
        }

        foreach(var scale in Scales) {
            // Every scale shares the container's padded origin and interior size, so scales
            // overlap in one area.
            scale.Position = new Point(ScaleContainer.Padding.Left + ScaleContainer.Position.X, ScaleContainer.Padding.Top + ScaleContainer.Position.Y);
            scale.Arrange(contentSize);
        }

        if(TopScaleMarkings != null) {
            // The markings' bottom edge meets the container's top edge, starting at the padded
            // left.
            this.TopScaleMarkings.Position = new Point(ScaleContainer.Padding.Left + ScaleContainer.Position.X, ScaleContainer.Position.Y - TopScaleMarkings.DesiredSize.Height);
            this.TopScaleMarkings.Arrange(new Size(contentSize.Width, TopScaleMarkings.DesiredSize.Height));
        }

        return base.ArrangeOverride(finalSize);
    }

    private bool IsValidToDrawElapsedTime()
    {
        var isValid = ScaleTransformation.DateRange.IsInRange(Today);

        // An exact type comparison, so subclasses of WorkingHourScaleTransformation skip the
        // working-time checks.
        if(ScaleTransformation.GetType() == typeof(Impa.ScaleTransformation.Implementation.General.WorkingHourScaleTransformation)) {
            var workingHoursForSpecificDate = DateTimeRangeHelper.GetWorkingHoursForSpecificDate(Today, WorkingHours);
            // Today must fall inside that day's working-hours window, both ends included.
            if((workingHoursForSpecificDate.Start > Today) || (workingHoursForSpecificDate.End < Today)) {
                isValid = false;
            }

            if(!WorkingDaysManager.DayIsWorkingDay((int)WorkingDays, this.Today.DayOfWeek.ToString())) {
                isValid = false;
            }
        }

        return isValid;
    }

    /// <summary>
    /// True puts the marker below the band rotated RIGHT90, false puts it above unrotated, and null
    /// hides marker and caption; positions are adjusted directly without a new arrange.
    /// </summary>
    public void AutoArrangeTodayMarker(bool? positionBelow)
    {
        if(positionBelow == true) {
            this.TodayMarkerAboveTimeband = false;
            TodayMarkerElement.Transform = LayoutTransformTypes.RIGHT90;
            this.TodayMarkerElement.Visibility = Visibility.Visible;
            this.TodayTextElement.Visibility = Visibility.Visible;

            if(ElapsedTime != null) {
                var elapsedTime = (ElapsedTimeVisual)ElapsedTime;
                if(!elapsedTime.FillParentHeight) {
                    // A thin bar moves to the container's bottom edge: container at y 100, 30
                    // high, bar 6 high gives y 124.
                    elapsedTime.Position = new Point(ElapsedTime.Position.X, ScaleContainer.Position.Y + ScaleContainer.Size.Height - elapsedTime.Size.Height);
                }
            }

        } else if(positionBelow == false) {

            this.TodayMarkerAboveTimeband = true;
            TodayMarkerElement.Transform = LayoutTransformTypes.NONE;
            this.TodayTextElement.Visibility = Visibility.Visible;
            this.TodayMarkerElement.Visibility = Visibility.Visible;
            // Only this branch repositions marker and caption: marker bottom on the container's
            // top edge, caption directly above, x kept.
            this.TodayMarkerElement.Position = new Point(TodayMarkerElement.Position.X, ScaleContainer.Position.Y - TodayMarkerElement.Size.Height);
            this.TodayTextElement.Position = new Point(TodayTextElement.Position.X, TodayMarkerElement.Position.Y - TodayTextElement.Size.Height);

            if(ElapsedTime != null) {
                var elapsedTime = (ElapsedTimeVisual)ElapsedTime;
                if(!elapsedTime.FillParentHeight) {
                    this.ElapsedTime.Position = new Point(ElapsedTime.Position.X, ScaleContainer.Position.Y);
                }
            }

        } else {
            SetTodayMarkerVisibilityHidden();
        }
    }

    private void SetTodayMarkerVisibilityHidden()
    {
        this.TodayTextElement.Visibility = Visibility.Hidden;
        this.TodayMarkerElement.Visibility = Visibility.Hidden;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// arranges the elapsed time shape and returns the width of the elapsed part of the range
    /// </summary>
    private double ArrangeElapsedTime(bool isValidToDrawElapsedTime, Size contentSize)
    {
        // Zero when today is not drawable, so the marker then sits at the padded left edge.
        var elapsedWidth = isValidToDrawElapsedTime
            ? this.ScaleTransformation.DateRangeToSegmentWidth(new DateTimeRange
            {
                Start = Range.Start,
                End = Today
            }, contentSize.Width)
            : 0;

        var elapsedTime = ElapsedTime as ElapsedTimeVisual;
        // A missing, hidden or non-ElapsedTimeVisual bar is not arranged, yet the width is still
        // returned for the marker.
        if(elapsedTime != null && elapsedTime.Visibility != Visibility.Hidden) {
            if(elapsedTime.FillParentHeight) {
                // case 1 => with full height
                var width = elapsedWidth + ScaleContainer.Padding.Left;
                var height = ScaleContainer.Size.Height;
                // Full-height triangles shrink under 30 elapsed width; other shapes keep the
                // container height.
                if(ElapsedTime.ShapeType == ShapeTypes.INVERTEDTRIANGLE || ElapsedTime.ShapeType == ShapeTypes.TRIANGLE) {
                    if(elapsedWidth < 20) {
                        height = ElapsedTime.DesiredSize.Height / SmallTriangleHeightRatio;
                    } else if(elapsedWidth < 30) {
                        height = ElapsedTime.DesiredSize.Height / MediumTriangleHeightRatio;
                    }
                } else if(ElapsedTime.ShapeType == ShapeTypes.ISOSELACHE && elapsedWidth < 37) {
                    // Isosceles bars get a minimum width of 37, tested on the elapsed width
                    // without padding.
                    width = 37;
                }

                elapsedTime.Arrange(new Size(width, height));
                // The full-height bar starts at the container's unpadded x, which is why its width
                // includes the left padding.
                this.ElapsedTime.Position = new Point(ScaleContainer.Position.X, ScaleContainer.Position.Y);

                if(ElapsedTime.ShapeType == ShapeTypes.INVERTEDTRIANGLE || ElapsedTime.ShapeType == ShapeTypes.TRIANGLE) {
                    // Triangles are bottom-aligned: a 65-high container and a 40-high triangle
                    // give a top 25 below the container's.
                    var top = ScaleContainer.Position.Y + (ScaleContainer.DesiredSize.Height - ElapsedTime.Size.Height);
                    this.ElapsedTime.Position = new Point(ScaleContainer.Position.X, top);
                }
            } else {
                // case 2  => not full height
                elapsedTime.Arrange(new Size(elapsedWidth, ScaleContainer.Size.Height / 5.0));

                // The thin bar is one fifth of the container height (30 gives 6) and hugs the top
                // edge when the marker is above, otherwise the bottom.
                if(TodayMarkerAboveTimeband) {
                    this.ElapsedTime.Position = new Point(ScaleContainer.Position.X + ScaleContainer.Padding.Left, ScaleContainer.Position.Y);
                } else {
                    this.ElapsedTime.Position = new Point(ScaleContainer.Position.X + ScaleContainer.Padding.Left, ScaleContainer.Position.Y + ScaleContainer.Size.Height - elapsedTime.Size.Height);
                }
            }
        }

        // The width excludes padding; callers add the container's left padding themselves.
        return elapsedWidth;
    }

    #endregion

}
