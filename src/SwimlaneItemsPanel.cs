/*
 * Stacks swimlane rows vertically and builds them from tasks and milestones. The Builder creates
 * one item visual per task and per milestone and adds each to the row for its group id, creating
 * rows as needed. It then sorts the rows by Index, gives every row except the last a bottom
 * margin, and sets a minimum height. During layout the panel passes its marker rectangle to the
 * rows and stacks them from the top padding down.
 */
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using System.Collections.Generic;
using System.Linq;

namespace LORBEREL.Core.Visuals
{
	public class SwimlaneItemsPanel : PanelBase<SwimlaneRowVisual>
	{
		public SwimlaneItemsPanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
			: base(connectorLayoutParameters, arrangeStrategy)
		{ }

		/// <summary>
		/// Returns the first row whose GroupId equals groupId, or null if there is none.
		/// </summary>
		public SwimlaneRowVisual this[string groupId]
		{
			get
			{
				return _items.FirstOrDefault(i => i.GroupId == groupId);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			_items.ForEach(c =>
				{
					c.MarkerRectangle = this.MarkerRectangle;
					c.ScaleTransformation = ScaleTransformation;
					c.Measure(availableSize);
				});

			var width = availableSize.Width;
			// Height is the sum of each row's desired height plus its bottom margin.
			var height = _items.Sum(g => g.DesiredHeight + g.Margin.Bottom);

			return new Size(width, height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// Example: padding 4 and rows of height 20 and 30 with bottom margins 6 and 0 put the
			// rows at 4 and 30 and return a height of 60.
			double totalHeight = Padding.Top;

			foreach (var item in _items)
			{
				item.MarkerRectangle = MarkerRectangle;

				// Each row is arranged at its own desired size, not at finalSize.
				item.Arrange(item.DesiredSize);
				item.Position = new Point(0, totalHeight);

				totalHeight += item.Size.Height + item.Margin.Bottom;
			}

			return new Size(finalSize.Width, totalHeight);
		}

		public class Builder
		{
			private readonly IEnumerable<SwimlaneTask> tasks;
			private readonly IEnumerable<SwimlaneMilestone> milestones;
			private readonly BuilderParameters builderParameters;
			private readonly SwimlaneItemsPanel visual;

			public Builder(IEnumerable<SwimlaneTask> tasks, IEnumerable<SwimlaneMilestone> milestones, BuilderParameters builderParameters)
			{
				this.tasks = tasks;
				this.milestones = milestones;
				this.builderParameters = builderParameters;
				this.visual = new SwimlaneItemsPanel(this.builderParameters.ConnectorLayoutParameters);
			}

			public SwimlaneItemsPanel CreateVisual()
			{
				// Rows must exist before sorting. Sorting before adding margins means the last row
				// in Index order is the one left without a bottom margin.
				SetMargin();
				CreateTasksSwimlaneItemVisual();
				CreateMilestonesSwimlaneItemVisual();
				SortItems();
				AddBottomMarginToSwimlaneRowItems();
				AddMinHeight();

				return visual;
			}

			private void AddMinHeight()
			{
				// Any task or milestone gives the regular shape thickness as the minimum; an empty
				// panel gets the swimlane minimum height.
				visual.MinHeight = HasItems()
					? builderParameters.LayoutParameters.TaskLayoutParameters.RegularShapeThickness
					: builderParameters.LayoutParameters.SwimlanesLayoutParameters.SwimlaneMinHeight;
			}

			private bool HasItems()
			{
				return tasks.Any() || milestones.Any();
			}

			private void AddBottomMarginToSwimlaneRowItems()
			{
				if (visual.Items.Count <= 1)
				{
					return;
				}

				for (int i = 0; i < visual.Items.Count - 1; ++i)
				{
					var swimlaneRow = visual[i];
					// Each row gets the largest bottom margin among its items. Rows are only
					// created by AddToGroup, just before an item is added, so Max never sees an
					// empty row.
					var maxMarginBottom = swimlaneRow.Items.Max(it => it.Margin.Bottom);
					swimlaneRow.Margin = new Thickness(0, 0, 0, maxMarginBottom);
				}
			}

			private void SetMargin()
			{
				var vPadding = builderParameters.LayoutParameters.SwimlanesLayoutParameters.SwimlaneItemsPanelMargin;
				visual.Margin = new Thickness(0, vPadding, 0, vPadding);
			}

			private void SortItems()
			{
				visual._items.Sort((x, y) => x.Index.CompareTo(y.Index));
			}

			private void CreateMilestonesSwimlaneItemVisual()
			{
				foreach (var milestone in milestones)
				{
					var builder = new SwimlaneItemVisual.Builder(milestone, builderParameters);
					var itemVisual = builder.CreateVisual();

					AddToGroup(milestone.GroupId).AddItem(itemVisual);
				}
			}

			private void CreateTasksSwimlaneItemVisual()
			{
				foreach (var task in tasks)
				{
					var builder = new SwimlaneItemVisual.Builder(task, builderParameters);
					var itemVisual = builder.CreateVisual();

					AddToGroup(task.GroupId).AddItem(itemVisual);
				}
			}

			private SwimlaneRowVisual AddToGroup(string groupId)
			{
				SwimlaneRowVisual groupVisual;

				// A null group id skips the lookup, so every ungrouped item gets a new row of its
				// own.
				if (groupId != null)
				{
					groupVisual = visual[groupId];
					if (groupVisual != null)
					{
						return groupVisual;
					}
				}

				var builder = new SwimlaneRowVisual.Builder(builderParameters);

				groupVisual = builder.CreateVisual(groupId);
				visual.AddItem(groupVisual);

				return groupVisual;
			}
		}
	}
}
