/*
 * Lays out milestone visuals that sit on a task bar. During arrange, each visual first gets the
 * panel's TaskHeight. The panel then builds two kinds of entries: a reserved entry for each
 * pole-less marker (from Items and AdditionalItems) and a label entry for each item. It hands them
 * all to ImpaImpl.PlaceMilestones and reads back their Top and Left values. Tops are flipped
 * against the highest one, and each non-reserved visual is arranged and positioned from its entry.
 * Everything is mirrored when the flow is top to bottom.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Core.Impa;
using LORBEREL.Core.ArrangeStrategy;

#endregion Using Directives

namespace LORBEREL.Core.Visuals
{
  public class MilestoneOnTaskPanel : PanelBase<MilestoneVisual>
  {
    private ImpaOptions _impaOptions;
    /// <summary>
    /// Extra milestones that only take part in placement as reserved entries; they are never
    /// arranged here, and a null list is allowed.
    /// </summary>
    private List<MilestoneVisual> _additionalItems;
    /// <summary>
    /// Read by GetMinBottom and GetTop and copied into every visual at arrange, so it must be set
    /// before layout.
    /// </summary>
    private double _taskHeight;

    public MilestoneOnTaskPanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
      : base(connectorLayoutParameters, arrangeStrategy)
    {}

    public ImpaOptions ImpaOptions
    {
      get { return _impaOptions; }
      set { _impaOptions = value; }
    }

    /// <summary>
    /// Returns the base class's list itself, not a copy, so changes made through it reach the next
    /// layout.
    /// </summary>
    public List<MilestoneVisual> Items
    {
      get { return _items; }
    }

    public List<MilestoneVisual> AdditionalItems
    {
      get { return _additionalItems;  }
      set { _additionalItems = value; }
    }

    public double TaskHeight
    {
      get { return _taskHeight; }
      set { _taskHeight = value; }
    }
    protected override Size MeasureOverride(Size availableSize)
    {
        double max = 0;
        foreach (var item in _items)
        {
            // Horizontal place is the marker rectangle's x plus the date mapped onto that
            // rectangle's width.
            item.Left = MarkerRectangle.Position.X + ScaleTransformation.DateToSegmentPosition(item.DataContext.Date, MarkerRectangle.Size.Width);
            item.Measure(availableSize);
            max = Math.Max(max, item.DesiredSize.Height);
        }
        
        return base.MeasureOverride(availableSize);
    }


    protected override Size ArrangeOverride(Size finalSize)
    {
      // With no milestones the placement step is skipped and the base arranges with the full size.
      if (_items.Count == 0)
        return base.ArrangeOverride(finalSize);
      // Every item must be a MilestoneOnTaskVisual or this cast throws InvalidCastException; the
      // visual's own arrange reads the task height it receives here.
      _items.ForEach(SetMilestoneCustomSize);
      var arrangedSize = CreateOnTaskItemImpaAndArrangeItems(finalSize);      

      return base.ArrangeOverride(arrangedSize);      
    }

    /// <summary>
    /// Builds the Impa items, places them, arranges the label visuals and returns the panel size.
    /// </summary>
    /// <param name="finalSize"></param>
    /// <returns></returns>
    private Size CreateOnTaskItemImpaAndArrangeItems(Size finalSize)
    {
      double boundsTop = 0;
      var impa = GetOnTaskMilestonesImpaItems(MarkerRectangle.Size.Width, finalSize.Height);

      ImpaImpl impaImpl = new ImpaImpl();
      impaImpl.PlaceMilestones(impa, finalSize.Width, ImpaOptions);
      // The highest placed top becomes the panel height; the 0 floor covers an empty list and
      // negative tops.
      boundsTop = Math.Max(boundsTop, impa.Count > 0 ?  impa.Max(a => a.Top) : 0);

      foreach (var impaItemData in impa)
      {
        // Flips tops against that maximum, e.g. tops 10 and 30 become 20 and 0.
        impaItemData.Top = boundsTop - impaItemData.Top;
      }
      double height = boundsTop;           
      var arrangedSize = new Size(DesiredSize.Width, height);

      // Joins visuals to entries by id and drops reserved ones; with unique ids, this leaves each
      // visual paired with the label entry built for it.
      foreach (var item in _items.Join(
       impa,
       (i) => i.DataContext.Id,
       (d) => d.MilestoneId,
       (i, d) => new { Visual = i, ImpaData = d }
       ).Where(i => i.ImpaData.IsReserved == false))
      {       
        // Each visual reaches from its top to the panel bottom, e.g. height 30 and top 20 give 10.
        double itemHeight = height - item.ImpaData.Top;
        Size size = new Size(item.Visual.DesiredSize.Width, itemHeight);
        item.Visual.Arrange(size);
        item.Visual.Position = new Point(item.ImpaData.Left, item.ImpaData.Top);
      }
      if (VerticalFlow == VerticalFlow.TopToBottom)
      {
        FlipVertical(height);
      }
      return arrangedSize;
    }

    /// <summary>
    /// The label box goes right of a left-aligned marker and left of a right-aligned one; for any
    /// other alignment the default position is kept.
    /// </summary>
    private List<ImpaItemData> CreateOnTaskItemImpaItem(MilestoneVisual visual, double taskWidth, double taskHeight)
    {
      var milestonePbb = visual.GetPayloadBoundingBox();
      var milestoneHorizontalPosition = ScaleTransformation.DateToSegmentPosition(visual.DataContext.Date, taskWidth);

      ImpaItemData milestoneImpaItem = new ImpaItemData
      {
        Pbb = milestonePbb,
        MilestoneXPosition = milestoneHorizontalPosition,
        MilestoneId = visual.DataContext.Id,
        Bottom = 0,
        Visual = visual,
        MinBottom = GetMinBottom(visual)
      };

      if (visual.MarkerHorizontalAlignment == HorizontalAlignment.Left)
      {
        milestoneImpaItem.Position = PbbPosition.Right;
      }
      if (visual.MarkerHorizontalAlignment == HorizontalAlignment.Right)
      {
        milestoneImpaItem.Position = PbbPosition.Left;
      }
      return new List<ImpaItemData> { milestoneImpaItem };
      
    }

    /// <summary>
    /// Task height 20 and marker 12 give 10 + 12 - 5 = 17 for Bottom or Center. With a pole the
    /// result is 25, using a fixed 20 in place of the marker. Top gives max(10, 6) = 10, and any
    /// other position throws.
    /// </summary>
    private double GetMinBottom(MilestoneVisual visual)
    {
        switch (visual.DataContext.Style.PositionOnTask)
        {
            case MilestoneOnTaskPosition.Bottom:
            case MilestoneOnTaskPosition.Center:
                if (!visual.DataContext.HasPole)
                {
                    return _taskHeight / 2 + visual.Marker.DesiredHeight - 5;
                }
                else
                {
                    return _taskHeight / 2 + 20 - 5;
                }
            case MilestoneOnTaskPosition.Top:
                return Math.Max(_taskHeight / 2, visual.Marker.DesiredHeight / 2);
        }
        throw new Exception("Switch statement failed to create item");
    }

    List<ImpaItemData> GetOnTaskMilestonesImpaItems(double taskWidth, double taskHeight)
    {      
      // The capacity is an upper bound: at most one reserved and one label entry per item, plus
      // one reserved entry per additional item.
      int count = _items.Count * 2;
      if (AdditionalItems != null)
      {
        count += AdditionalItems.Count;
      }

      var items = new List<ImpaItemData>(count);

      // Reserved entries come first, and only for milestones without a pole; label entries follow
      // in item order.
      var reservedImpaItems = CreateOnTaskItemImpaItemFromCollection(taskWidth, _items);

      items.AddRange(reservedImpaItems);

      if (AdditionalItems != null)
      {
        reservedImpaItems = CreateOnTaskItemImpaItemFromCollection(taskWidth, AdditionalItems);

        items.AddRange(reservedImpaItems);
      }
      foreach (var visual in _items)
      {
        var itemImpa = CreateOnTaskItemImpaItem(visual, taskWidth, taskHeight);
        items.AddRange(itemImpa);
      }

      return items;
    }

    private List<ImpaItemData> CreateOnTaskItemImpaItemFromCollection(double taskWidth, List<MilestoneVisual> milestones)
    {
      var resultingImpaItems = new List<ImpaItemData>(milestones.Count);
      foreach (var visual in milestones)
      {
        if (!visual.DataContext.HasPole)
        {
          // The entry covers the marker itself, centred on the date's x at a fixed custom top, and
          // is flagged reserved so the arrange loop skips it.
          ImpaItemData impaItemData = new ImpaItemData
              {
                  Pbb = visual.Marker.DesiredSize,
                  MilestoneXPosition = ScaleTransformation.DateToSegmentPosition(visual.DataContext.Date, taskWidth),
                  Position = PbbPosition.Centered,
                  MilestoneId = visual.DataContext.Id,
                  Bottom = 0,
                  TopIsCustom = true,
                  Top = GetTop(visual),
                  Visual = visual,
                  IsReserved = true
              };
          resultingImpaItems.Add(impaItemData);
        }
      }
      return resultingImpaItems;
    }

    /// <summary>
    /// Same numbers as the pole-less branch of GetMinBottom, but taken from
    /// Marker.DesiredSize.Height; e.g. task 20 and marker 12 give 17 for Bottom/Center and 10 for
    /// Top.
    /// </summary>
    private double GetTop(MilestoneVisual visual)
    {
        switch (visual.DataContext.Style.PositionOnTask)
        {
            case MilestoneOnTaskPosition.Bottom:
            case MilestoneOnTaskPosition.Center:
                return _taskHeight / 2 + visual.Marker.DesiredSize.Height - 5;
            case MilestoneOnTaskPosition.Top:
                return Math.Max(_taskHeight / 2, visual.Marker.DesiredSize.Height / 2);
        }
        throw new Exception("Switch statement failed to create item");
    }

    private void SetMilestoneCustomSize(MilestoneVisual item)
    {
      ((MilestoneOnTaskVisual)item).TaskHeight = _taskHeight;
    }
  }
}
