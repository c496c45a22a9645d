/*
 * Builds and lays out one timeline task: a shape marker for the bar, a second shape for percent
 * complete, and text visuals for the title, dates, duration and percent, each placed in a
 * positional slot held by a TaskTextSlotManager. The nested Builder reads a Task and its style,
 * creates these visuals, puts them in slots and, when related milestones exist, adds top and
 * bottom milestone panels. MeasureOverride sizes the marker and slots, moves over-wide center
 * texts out of the bar, grows the marker to fit the center slot and sizes the percent shape, then
 * builds a TaskLayout to get the height. ArrangeOverride reuses that TaskLayout, so a measure pass
 * must come first. It then places the percent shape on the marker, aligns the percent text and
 * sets smart foreground brushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Common.Formatters.TaskDuration;
using LORBEREL.Common.Utility;
using LORBEREL.Core.BuildersV2;

namespace LORBEREL.Core.Visuals
{
	/// <summary>
	/// Visual for one Task data context; DataContext, Marker, PercentageCompleteShapeElement and
	/// TextSlotManager are all filled by the nested Builder before measuring.
	/// </summary>
	public class TaskVisual : DataBoundVisual<Task>
	{
		#region Fields

		/// <summary>
		/// Task image representation visual.
		/// </summary>
		/// 
		private ShapeVisual m_TaskMarker;
		/// <summary>
		/// Percentage complete image representation visual.
		/// </summary>
		private ShapeVisual m_PercentageCompleteShapeElement;
		/// <summary>
		/// After the Builder runs, the three date references are all set: either the joined date is
		/// the visible one and start and end are hidden empty visuals, or the reverse.
		/// </summary>
		private TextVisual m_Title;
		private TextVisual m_StartDateText;
		private TextVisual m_EndDateText;
		private TextVisual m_JoinedDateText;
		private TextVisual m_DurationText;
		private TextVisual m_PercentageCompletedText;
		/// <summary>
		/// Scheleton object that holds geometry objects details.
		/// This is used to define task visual custom layout.
		/// </summary>
		public TaskLayout					_taskLayout;
		/// <summary>
		/// Null until the Builder assigns it, so every slot property and both layout passes depend
		/// on the Builder having run.
		/// </summary>
		private TaskTextSlotManager			m_TaskTextSlotManager;
		#endregion

		#region Construction
		/// <summary>
		/// Leaves every child unset; use the nested Builder to get a usable instance.
		/// </summary>
		public TaskVisual()
			: base()
		{
		}
		#endregion

		#region VisualChildrenManipulation

		/// <summary>
		/// Makes sure <paramref name="visual"/> is added as a child.
		/// </summary>
		public void AddTaskVisualChild(Visual visual)
		{
			this.AddVisualChild(visual);
		}
		#endregion
		#region Properties
		/// <summary>
		/// Each slot property just reads the manager's indexer for one TaskElementPositions value.
		/// </summary>
		public TaskTextSlot FarLeftSlot
		{
			get { return TextSlotManager[TaskElementPositions.FarLeft]; }
		}
		public TaskTextSlot LeftSlot
		{
			get { return TextSlotManager[TaskElementPositions.Left]; }
		}

		public TaskTextSlot AboveSlot
		{
			get { return TextSlotManager[TaskElementPositions.Above]; }
		}

		public TaskTextSlot RightSlot
		{
			get { return TextSlotManager[TaskElementPositions.Right]; }
		}

		public TaskTextSlot BelowSlot
		{
			get { return TextSlotManager[TaskElementPositions.Below]; }
		}

		public TaskTextSlot CenterSlot
		{
			get { return TextSlotManager[TaskElementPositions.Center]; }
		}

		public ShapeVisual Marker
		{
			get { return this.m_TaskMarker; }
			// Goes through SetVisualChild with the backing field by reference, like
			// PercentageCompleteShapeElement, rather than a plain field write.
			private set { this.SetVisualChild(ref this.m_TaskMarker, value); }
		}

		public TextVisual Title
		{
			get { return this.m_Title; }
		}

		public TextVisual StartDate
		{
			get { return this.m_StartDateText; }
		}

		public TextVisual EndDate
		{
			get { return this.m_EndDateText; }
		}

		public TextVisual JoinedDate
		{
			get { return this.m_JoinedDateText; }
		}

		public TextVisual Duration
		{
			get { return m_DurationText; }
		}

		public TextVisual PercentageCompletedText
		{
			get { return this.m_PercentageCompletedText; }
		}

		public ShapeVisual PercentageCompleteShapeElement
		{
			get
			{
				return m_PercentageCompleteShapeElement;
			}
			set
			{
				this.SetVisualChild(ref this.m_PercentageCompleteShapeElement, value);
			}
		}

		public TaskTextSlotManager TextSlotManager
		{
			get
			{
				return this.m_TaskTextSlotManager;
			}
			set
			{
				// Only stores the reference; the slots are made children separately through
				// AddTaskVisualChild, so replacing the manager here does not add its slots as
				// children.
				this.m_TaskTextSlotManager = value;
			}
		}

		/// <summary>
		/// Gets % complete value [0-100]. Can return null if which indicates that there is no information 
		/// about % complete values.
		/// </summary>
		public double? PercentageCompleteValue
		{
			// Read straight from DataContext, so it needs DataContext to be set.
			get { return this.DataContext.PercentageComplete; }
		}
		#endregion

		/// <summary>
		/// Caps the marker at its MinHeight before the first measure; a MinHeight grown for an
		/// earlier center slot stays.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			// MinHeight starts as the style's shape height set by the Builder, so the marker's
			// first desired height can be compared with the center slot below.
			Marker.MaxHeight = Marker.MinHeight;
			Marker.Measure(availableSize);

			// Each slot is measured with the room left beside the marker, as computed by
			// GetAvaliableSize.
			foreach (TaskElementPositions pos in TextSlotManager.AllPositions)
			{
				TextSlotManager[pos].Measure(this.GetAvaliableSize(pos, availableSize));
			}
		
			// Center elements are moved out of the bar only for tasks with no GroupName.
			if (string.IsNullOrEmpty(DataContext.GroupName))
			{
				//move center elements if they are wider than the marker
				if (MoveCenterElementsIfWiderThanMarker(Marker.DesiredSize.Width - Marker.Padding.Left - Marker.Padding.Right, Marker.DesiredSize.Height))
				{
					//current task tast elements were modified is requires that we measure task slot once more
					foreach (TaskElementPositions pos in TextSlotManager.AllPositions)
					{
						// A move changes slot contents, so every slot is measured again to get
						// fresh desired sizes.
						TextSlotManager[pos].Measure(this.GetAvaliableSize(pos, availableSize));
					}
				}
			}

			double centerSlotHeight = CenterSlot.DesiredSize.Height;
			// If the center slot is taller, the marker is pinned to that height; a marker of 20
			// with a 28-high center slot gets MinHeight and MaxHeight of 28 and is measured again.
			if (Marker.DesiredSize.Height < centerSlotHeight)
			{
				Marker.MinHeight = centerSlotHeight;
				Marker.MaxHeight = centerSlotHeight;
				Marker.Measure(availableSize);
			}

			// The percent shape is measured only when the center slot's rule holds a
			// PercentageCompleted element, though ArrangeOverride arranges it every time.
			if (TextSlotManager[TaskElementPositions.Center].PositionRule.HasElement(TaskElementType.PercentageCompleted))
			{
				double pctCompleteShapeWidth = CalculatePercentageShapeWidth(Marker.DesiredSize.Width, true);

				// The height matches the marker, so the fill lines up with the bar.
				PercentageCompleteShapeElement.Measure(new Size(pctCompleteShapeWidth, Marker.DesiredSize.Height));
			}

			return this.CalculateDesiredTaskSize(availableSize);
		}

		/// <summary>
		/// Until Marker.Left is set (NaN), every slot gets the full available size; FarLeft and
		/// Center always do.
		/// </summary>
		protected Size GetAvaliableSize(TaskElementPositions slotPosition, Size availableSize) 
		{
			if (!double.IsNaN(Marker.Left))
			{
				if (slotPosition == TaskElementPositions.Left)
				{

					return new Size(Marker.Left, availableSize.Height);
				}
				else if (slotPosition == TaskElementPositions.Right)
				{

					// Room to the right of the marker; with width 800, Left 200, marker width 100
					// and right margin 4, the slot gets 496.
					return new Size(availableSize.Width - (Marker.Left + Marker.DesiredSize.Width + Marker.Margin.Right), availableSize.Height);
				}
				else if (slotPosition == TaskElementPositions.Above || slotPosition == TaskElementPositions.Below)
				{

					// Above and Below slots start at the marker's left edge, so they lose only
					// that offset.
					return new Size(availableSize.Width - Marker.Left, availableSize.Height);
				}
			}
			return availableSize;
		}

		public virtual Size CalculateDesiredTaskSize(Size availableSize)
		{
			// A new TaskLayout is built on every measure and kept in the field, because
			// ArrangeOverride uses this same instance.
			_taskLayout = new TaskLayout();
			_taskLayout.FarLeft = this.FarLeftSlot;
			_taskLayout.Left = this.LeftSlot;
			_taskLayout.Right = this.RightSlot;
			_taskLayout.Above = this.AboveSlot;
			_taskLayout.Below = this.BelowSlot;
			_taskLayout.Marker = this.Marker;
			_taskLayout.Center = this.CenterSlot;
			_taskLayout.Initialize();
			// Laid out from offset 0 here; only the height is used, since the width returned is
			// always the full available width.
			Size newSize = _taskLayout.Arrange(0, availableSize);
			return new Size(availableSize.Width, newSize.Height);
		}

		/// <summary>
		/// Method will move task elements that are configured to be shown in center position of the task to other position if marker id too narrow
		/// </summary>
		protected bool MoveCenterElementsIfWiderThanMarker(double taskMarkerWidth, double taskMarkerHeight)
		{
			// Returns true only when at least one element actually got a new position, which tells
			// the caller to measure the slots again.
			bool isElementMoved = false;

			TaskTextSlot slot = TextSlotManager[TaskElementPositions.Center];
			if (slot.GetTaskElements().Any(e => e.Visual.DesiredSize.Width > taskMarkerWidth))
			{
				// The list is copied with ToList so the loop does not enumerate the slot while
				// SetElementPosition moves elements out of it.
				foreach (TaskTextElement element in slot.GetTaskElements().Where(e => e.Visual.DesiredSize.Width > taskMarkerWidth).ToList())
				{
					// A percent text first tries to fit by dropping its sign: "100%" too wide but
					// "100" narrow enough stays in the center without the sign.
					if (element.Type == TaskElementType.PercentageCompleted)
					{
						// remove "%"
                        if (element.Visual.Text.EndsWith("%"))
                        {
                            // Replace removes every "%" sign, not only the last one.
                            element.Visual.Text = element.Visual.Text.Replace("%", "");
                            element.Measure(new Size(element.Visual.DesiredSize.Width, element.DesiredSize.Height));

                            if (element.Visual.DesiredSize.Width <= taskMarkerWidth)
                            {
                                // It fits now, so it stays in the center and the move below is
                                // skipped.
                                continue;
                            }
                            else
                            {
                                // Still too wide: the sign is put back and the element is measured
                                // again before it is moved.
                                element.Visual.Text += "%";
                                element.Measure(new Size(element.Visual.DesiredSize.Width, element.DesiredSize.Height));
                            }
                        }
					}

					// Returns Center itself when no other position is free, and in that case the
					// element stays where it is.
					TaskElementPositions newPosition = TextSlotManager.GetFirstFreePositionForElementTypeExcluding(element.Type, TaskElementPositions.Center);

					if (newPosition != TaskElementPositions.Center)
					{
						TextSlotManager.SetElementPosition(element.Type, newPosition, element.Visual);
						// A moved element sits outside the bar, so smart foreground is turned off
						// and SmartForeground will not give it a bar-based brush.
						element.Visual.DataContext.SmartForegroundIsActive = false;

						isElementMoved = true;
					}

					switch (element.Type)
					{
						case TaskElementType.Title:
						case TaskElementType.StartDate:
						case TaskElementType.EndDate:
						case TaskElementType.JoinedDate:
						case TaskElementType.Duration:
						case TaskElementType.PercentageCompleted:

							// Content alignment follows newPosition even when the element stayed
							// in the center; any other element type keeps its alignment.
							element.Visual.HorizontalContentAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(newPosition);
							break;
					}
				}
			}

			return isElementMoved;
		}

		/// <summary>
		/// Writes a position back into the task's style; a joined date sets both the start and the
		/// end date positions, and Marker or unknown types change nothing.
		/// </summary>
		private void UpdatedDateElementPositionInTaskStyle(TaskElementType type, TaskElementPositions position)
		{
			switch (type)
			{
                case TaskElementType.JoinedDate:
					DataContext.Style.StartDatePosition = position;
					DataContext.Style.EndDatePosition = position;
					break;
				case TaskElementType.Title:
					DataContext.Style.TitlePosition = position;
					break;
				case TaskElementType.StartDate:
					DataContext.Style.StartDatePosition = position;
					break;
				case TaskElementType.EndDate:
					DataContext.Style.EndDatePosition = position;
					break;
				case TaskElementType.Duration:
					DataContext.Style.DurationPosition = position;
					break;
				case TaskElementType.PercentageCompleted:
					DataContext.Style.PercentageCompletedPosition = position;
					break;
				case TaskElementType.Marker:
					break;
				default:
					break;
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// Marker, percent shape and every slot are arranged at their desired sizes first, and
			// the layout then sets their positions.
			Marker.Arrange(Marker.DesiredSize);

			PercentageCompleteShapeElement.Arrange(PercentageCompleteShapeElement.DesiredSize);

			foreach (TaskTextSlot slot in TextSlotManager)
			{
				slot.Arrange(slot.DesiredSize);
			}

			// Uses the TaskLayout made during measure, now offset by the marker's Left instead of
			// 0.
			_taskLayout.Arrange(Marker.Left, finalSize);

			//post-arrange
			PerformPostArrange();

			SmartForeground();
			// The base receives DesiredSize, not finalSize.
			return base.ArrangeOverride(this.DesiredSize);
		}

		/// <summary>
		/// For center elements whose data context has smart foreground active, sets a
		/// SmartForeground brush built from the element's ForegroundColor.
		/// </summary>
		private void SmartForeground()
		{
			foreach (TaskTextElement element in CenterSlot.GetTaskElements())
			{
				if (element.Visual.DataContext != null)
				{
					if (element.Visual.DataContext.SmartForegroundIsActive)
					{
						element.Visual.DataContext.SmartForeground = new SolidColorBrush(element.Visual.ForegroundColor);
					}
				}
			}
		}

		/// <summary>
		/// Fill width is the percent share of the marker width, but never narrower than the percent
		/// text: at 40% of 200 it is 80, while 10% gives 20, which rises to a text width of 42.
		/// </summary>
		protected double CalculatePercentageShapeWidth(double markerWidth, bool isForCenterPosition)
		{
			double percentageTextSize = GetPctTextWidth();

			if (isForCenterPosition)
			{
				// In the center the text sits inside the marker, so the marker's side padding is
				// added to the minimum width.
				percentageTextSize += Marker.Padding.Left + Marker.Padding.Right;
			}

			// A missing percentage counts as 0, so the shape is exactly as wide as the text.
			double calcWidth = (this.PercentageCompleteValue ?? 0) / 100 * markerWidth;
			return (calcWidth < percentageTextSize) ? percentageTextSize : calcWidth;
		}

		/// <summary>
		/// Text width of the percent element including its side padding, or 0 when the manager has
		/// no such element.
		/// </summary>
		private double GetPctTextWidth()
		{
			TaskTextElement pctElement = TextSlotManager.GetElementByType(TaskElementType.PercentageCompleted);
			if (pctElement != null)
			{
				// Padding is added to the desired width here.
				return pctElement.DesiredSize.Width + pctElement.Padding.Left + pctElement.Padding.Right;
			}

			return 0;
		}

		private void PerformPostArrange()
		{
			// The percent shape always starts where the marker starts.
			PercentageCompleteShapeElement.Position = this.Marker.Position;

			//align pct text with right side of shape if position is set to Center
			TaskTextElement element = CenterSlot.GetTaskElements().FirstOrDefault(m => m.Type == TaskElementType.PercentageCompleted);
			if (element != null)
			{
				// Normal text is right-aligned to the inner right edge of the fill; LargeFont text
				// is placed at the fill's left edge.
				element.Position = element.Visual.AutoSizeText != TextAutoSize.LargeFont ? new Point((PercentageCompleteShapeElement.Position.X + PercentageCompleteShapeElement.Size.Width - PercentageCompleteShapeElement.Padding.Right) - element.Size.Width, element.Position.Y) :
					new Point(PercentageCompleteShapeElement.Position.X, element.Position.Y);

				// A center percent text has been placed, so the Above and Below slots are not
				// checked.
				return;
			}

			//align pct text with right side of shape if position id AboveTask or BelowTask
			element = AboveSlot.GetTaskElements().FirstOrDefault(a => a.Type == TaskElementType.PercentageCompleted) ?? BelowSlot.GetTaskElements().FirstOrDefault(a => a.Type == TaskElementType.PercentageCompleted);
			if (element != null)
			{
				double pctShpSize = this.CalculatePercentageShapeWidth(this.Marker.Size.Width, false);

				// Aligns the text's right edge with the end of the fill: marker X 100, fill 80,
				// text 30 and margins 2 and 2 give X 146.
				element.Position = new Point(this.Marker.Position.X + pctShpSize - element.Size.Width - element.Margin.Right - element.Margin.Left, element.Position.Y);
			}
		}

		/// <summary>
		/// Builds TaskVisual instances; RelatedItems holds milestones drawn on the task bar.
		/// </summary>
		public class Builder : TimelineElementVisualBuilder, IVisualBuilderExtended<TaskVisual, LORBEREL.Common.Dom.Task, Milestone>
		{
			#region Properties

			public List<Milestone> RelatedItems { get; set; }

			#endregion

			#region IVisualBuilder implementation

			public TaskVisual CreateVisual(Task visualData, BuilderParameters builderParameters)
			{
				// A null or empty RelatedItems list gives a plain TaskVisual; any items give a
				// TaskVisualExtended.
				if (RelatedItems?.Any() == true)
				{
					return CreateTaskVisualExtended(visualData, builderParameters);
				}
				else
				{
					return CreateTaskVisual(visualData, builderParameters);
				}
			}

			public TaskVisual CreateTaskVisual(Task visualData, BuilderParameters builderParameters)
			{
				// A null task gives a null visual, not an exception.
				if (visualData == null)
					return null;

				// Margin adds only bottom spacing; the text slots are not made yet at this point.
				TaskVisual taskVisual = new TaskVisual()
				{
					Marker = BuildTaskMarkerVisual(visualData, builderParameters),
					PercentageCompleteShapeElement = BuildTaskMarkerPercentageCompleteVisual(visualData),
					DataContext = visualData,
					Margin = BuildTaskVisualMargin(visualData.Style.Spacing),
				};

				// Creates the text visuals and the slot manager, so it must run before CenterSlot
				// is read below.
				BuildDateVisualsAndSetDataContext(visualData, taskVisual, builderParameters);

				//center align all elements in center position
				var cenElements = taskVisual.CenterSlot.GetTaskElements();

				// Every center element is centered horizontally on the bar, and this happens
				// before any move. MoveCenterElementsIfWiderThanMarker later sets the content
				// alignment of the over-wide ones.
				cenElements.ForEach(element => element.Visual.HorizontalAlignment = HorizontalAlignment.Center);

				// PercentageCompleteText is collapsed if other elements are displayed in Center position
				if (cenElements.Count > 1)
				{
					// With two or more center elements, for example title and percent, the first
					// percent text is collapsed and the title stays.
					if (cenElements.Any(a => a.Type == TaskElementType.PercentageCompleted))
					{
						cenElements.First(c => c.Type == TaskElementType.PercentageCompleted).Visual.Visibility = Visibility.Collapsed;
					}
				}

				// Adds the hidden date visuals that complete the three date references.
				AddDateVisuals(visualData, taskVisual, builderParameters);
				return taskVisual;
			}

			#endregion

			#region Utility methods

			/// <summary>
			/// Same steps as CreateTaskVisual, plus two milestone panels: the top one stacks bottom
			/// to top and the bottom one top to bottom.
			/// </summary>
			public TaskVisual CreateTaskVisualExtended(Task visualData, BuilderParameters builderParameters)
			{
				if (visualData == null)
				{
					return null;
				}

				TaskVisualExtended taskVisual = new TaskVisualExtended()
				{
					Marker = BuildTaskMarkerVisual(visualData, builderParameters),
					PercentageCompleteShapeElement = BuildTaskMarkerPercentageCompleteVisual(visualData),
					DataContext = visualData,
					Margin = BuildTaskVisualMargin(visualData.Style.Spacing),
					TopRelatedMilestonesPanel =
						new MilestoneOnTaskPanel(
							builderParameters.ConnectorLayoutParameters,null)
						{VerticalFlow = VerticalFlow.BottomToTop},
					BottomRelatedMilestonesPanel =
						new MilestoneOnTaskPanel(
							builderParameters.ConnectorLayoutParameters, null ) { VerticalFlow = VerticalFlow.TopToBottom }
				};

				BuildDateVisualsAndSetDataContext(visualData, taskVisual, builderParameters);

				//center align all elements in center position
				var cenElements = taskVisual.CenterSlot.GetTaskElements();

				cenElements.ForEach(element => element.Visual.HorizontalAlignment = HorizontalAlignment.Center);

				// PercentageCompleteText is collapsed if other elements are displayed in Center position
				if (cenElements.Count > 1)
				{
					if (cenElements.Any(a => a.Type == TaskElementType.PercentageCompleted))
					{
						cenElements.First(c => c.Type == TaskElementType.PercentageCompleted).Visual.Visibility = Visibility.Collapsed;
					}
				}

				AddDateVisuals(visualData, taskVisual, builderParameters);

				// Both panels take their scale, margin and options from the builder parameters.
				taskVisual.TopRelatedMilestonesPanel.ScaleTransformation =
					builderParameters.ScaleTransformation;
				taskVisual.TopRelatedMilestonesPanel.Margin =
					builderParameters.LayoutParameters.TopMilestoneOnTaskPanelMargin;
				taskVisual.TopRelatedMilestonesPanel.ImpaOptions = builderParameters.ImpaOptions;

				taskVisual.BottomRelatedMilestonesPanel.ScaleTransformation =
					builderParameters.ScaleTransformation;
				taskVisual.BottomRelatedMilestonesPanel.Margin =
					builderParameters.LayoutParameters.BottomMilestoneOnTaskPanelMargin;
				taskVisual.BottomRelatedMilestonesPanel.ImpaOptions = builderParameters.ImpaOptions;

				// Milestones are added before the visibility checks, because those checks collapse
				// a panel that has no children.
				AddRelatedMilestones(taskVisual, builderParameters);

				SetRelatedMilestonesPanelVisibility(taskVisual.TopRelatedMilestonesPanel);
				SetRelatedMilestonesPanelVisibility(taskVisual.BottomRelatedMilestonesPanel);

				return taskVisual;
			}

			/// <summary>
			/// Collapses a panel that has no visual children, so an unused panel is not shown.
			/// </summary>
			private void SetRelatedMilestonesPanelVisibility(Visual panel)
			{
				if(!panel.VisualChildren.Any())
				{
					panel.Visibility = Visibility.Collapsed;
				}
			}

			/// <summary>
			/// Each related milestone is built with a new MilestoneVisualBuilder; TopCenter and
			/// TopCorner go to the top panel and every other position goes to the bottom.
			/// </summary>
			private void AddRelatedMilestones(TaskVisualExtended taskVisual, BuilderParameters builderParameters)
			{
				MilestoneVisualBuilder builder = new MilestoneVisualBuilder();

				// Iterates RelatedItems directly, so it relies on the list that CreateVisual
				// checked to be non-empty.
				foreach (Milestone m in this.RelatedItems)
				{
					MilestoneVisual milestone = builder.CreateVisual(m, builderParameters);

					if (milestone.DataContext.Style.PositionOnTask == MilestoneOnTaskPosition.TopCenter ||
						milestone.DataContext.Style.PositionOnTask == MilestoneOnTaskPosition.TopCorner)
					{
						taskVisual.TopRelatedMilestonesPanel.AddItem(milestone);
					}
					else
					{
						taskVisual.BottomRelatedMilestonesPanel.AddItem(milestone);
					}
				}

			}

			/// <summary>
			/// Adds collapsed, empty placeholders for the date visuals that
			/// BuildDateVisualsAndSetDataContext did not create, so the date fields are never left
			/// null.
			/// </summary>
			private void AddDateVisuals(Task visualData, TaskVisual taskVisual, BuilderParameters builderParameters)
			{
				// This first visual serves as the hidden start date when both positions are equal,
				// and as the hidden joined date otherwise.
				TextVisual hiddenDateVisual = BuildTextVisual(string.Empty, visualData.Style);
				PopulateTextVisualStyleAndDataContext(builderParameters, hiddenDateVisual, visualData.Style.DateStyle);
				hiddenDateVisual.Visibility = Visibility.Collapsed;

				// Equal positions mean a visible joined date exists, so hidden start and end dates
				// are added.
				if (visualData.Style.StartDatePosition == visualData.Style.EndDatePosition)
				{
					// Hidden start and end dates
					hiddenDateVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.StartDate);
					taskVisual.TextSlotManager.AddHiddenTextElement(new TaskTextElement() { Visual = hiddenDateVisual, Type = TaskElementType.StartDate });
					taskVisual.m_StartDateText = hiddenDateVisual;

					hiddenDateVisual = BuildTextVisual(string.Empty, visualData.Style);
					PopulateTextVisualStyleAndDataContext(builderParameters, hiddenDateVisual, visualData.Style.DateStyle);
					hiddenDateVisual.Visibility = Visibility.Collapsed;
					hiddenDateVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.EndDate);
					taskVisual.TextSlotManager.AddHiddenTextElement(new TaskTextElement() { Visual = hiddenDateVisual, Type = TaskElementType.EndDate });
					taskVisual.m_EndDateText = hiddenDateVisual;
					return;
				}

				// Hidden joined date
				hiddenDateVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.Marker);
				taskVisual.TextSlotManager.AddHiddenTextElement(new TaskTextElement() { Visual = hiddenDateVisual, Type = TaskElementType.JoinedDate });
				taskVisual.m_JoinedDateText = hiddenDateVisual;
			}

			/// <summary>
			/// Only the bottom side gets the style's spacing.
			/// </summary>
			private Thickness BuildTaskVisualMargin(int spacing)
			{
				return new Thickness(0, 0, 0, spacing);
			}

			/// <summary>
			/// Builds a new slot manager and places title, duration, percent and date texts in the
			/// positions given by the style, then adds every slot as a child and hands over the
			/// manager.
			/// </summary>
			private void BuildDateVisualsAndSetDataContext(Task visualData, TaskVisual taskVisual, BuilderParameters builderParameters)
			{

				TaskTextSlotManager slotManager = new TaskTextSlotManager();

				TextVisual titleVisual = BuildTitleTextVisual(visualData);
				taskVisual.m_Title = titleVisual;
				SetCustomWidth(visualData.Style.TitleStyle, titleVisual);
				PopulateTextVisualStyleAndDataContext(builderParameters, titleVisual, visualData.Style.TitleStyle);
				slotManager.SetElementPosition(TaskElementType.Title, visualData.Style.TitlePosition, titleVisual);

				//Duration visual
				BaseDurationFormatter durationFormatter = builderParameters.DurationFormatterManager.GetFormatter(visualData.Style.DurationFormat);

				TextVisual durationVisual = BuildDurationTextVisual(visualData, durationFormatter);
				taskVisual.m_DurationText = durationVisual;
				PopulateTextVisualStyleAndDataContext(builderParameters, durationVisual, visualData.Style.DurationStyle);
				slotManager.SetElementPosition(TaskElementType.Duration, visualData.Style.DurationPosition, durationVisual);

				// Percentage Completed
				TextVisual percentVisual = BuildPercentageCompletedVisual(visualData);
				taskVisual.m_PercentageCompletedText = percentVisual;
				PopulateTextVisualStyleAndDataContext(builderParameters, percentVisual, visualData.Style.PercentageCompleteStyle);
				// The background is set again after style population, so this color stays if that
				// call also sets one.
				percentVisual.Background = new SolidColorBrush(GetPctNumberColor(visualData));
				slotManager.SetElementPosition(TaskElementType.PercentageCompleted, visualData.Style.PercentageCompletedPosition, percentVisual);

				// Date visual
				TaskDatesFormatter taskDatesFormatter = new TaskDatesFormatter();

				// When start and end share a position, one joined text holds both dates.
				if (visualData.Style.StartDatePosition == visualData.Style.EndDatePosition)
				{
					//Joined date 
					string taskJoinedDates = taskDatesFormatter.FormatTaskJoinedDates(visualData.StartDate, visualData.EndDate, visualData.Style.DateFormat, builderParameters.DateFormatter);
					TextVisual dateJoinedVisual = BuildTextVisual(taskJoinedDates, visualData.Style);
					taskVisual.m_JoinedDateText = dateJoinedVisual;
					dateJoinedVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.Marker);
					PopulateTextVisualStyleAndDataContext(builderParameters, dateJoinedVisual, visualData.Style.DateStyle);
					// The position OnlyJoinedDate gives Hidden; any other position gives Visible.
					dateJoinedVisual.Visibility = GetDateTextVisibilityForPosition(visualData.Style.StartDatePosition);
					slotManager.SetElementPosition(TaskElementType.JoinedDate, visualData.Style.StartDatePosition, dateJoinedVisual);
					dateJoinedVisual.HorizontalContentAlignment = visualData.Style.DateStyle.HorizontalAlignment;

					SetCustomWidth(visualData.Style.DateStyle, dateJoinedVisual);
				}
				else
				{
					// The start date is formatted alone, while the end date below goes through
					// TaskDatesFormatter with both dates.
					String taskStartDate = builderParameters.DateFormatter.FormatDate(visualData.StartDate, visualData.Style.DateFormat);

					TextVisual startDateVisual = BuildTextVisual(taskStartDate, visualData.Style);
					startDateVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.StartDate);
					taskVisual.m_StartDateText = startDateVisual;
					PopulateTextVisualStyleAndDataContext(builderParameters, startDateVisual, visualData.Style.DateStyle);
					startDateVisual.Visibility = GetDateTextVisibilityForPosition(visualData.Style.StartDatePosition);
					slotManager.SetElementPosition(TaskElementType.StartDate, visualData.Style.StartDatePosition, startDateVisual);

					SetCustomWidth(visualData.Style.DateStyle, startDateVisual);

					String taskEndDate = taskDatesFormatter.FormatTaskEndDate(visualData.StartDate, visualData.EndDate, visualData.Style.DateFormat, builderParameters.DateFormatter);
					TextVisual endDateVisual = BuildTextVisual(taskEndDate, visualData.Style);
					endDateVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.EndDate);
					taskVisual.m_EndDateText = endDateVisual;
					PopulateTextVisualStyleAndDataContext(builderParameters, endDateVisual, visualData.Style.DateStyle);
					endDateVisual.Visibility = GetDateTextVisibilityForPosition(visualData.Style.EndDatePosition);
					slotManager.SetElementPosition(TaskElementType.EndDate, visualData.Style.EndDatePosition, endDateVisual);

					SetCustomWidth(visualData.Style.DateStyle, endDateVisual);
				}

				// Add elements to the task visual
				foreach (TaskTextSlot taskSlot in slotManager)
				{
					taskVisual.AddTaskVisualChild(taskSlot);
				}

				taskVisual.TextSlotManager = slotManager;
			}

			/// <summary>
			/// Always takes margin, padding, background, alignment and max width from DateStyle, so
			/// it is used only for date texts and their hidden placeholders.
			/// </summary>
			private static TextVisual BuildTextVisual(string text, TaskStyle style)
			{
				TextVisual textVisual = new TextVisual()
				{
					Text = text,
					Margin = style.DateStyle.Margin,
					Padding = style.DateStyle.Padding,
					Background = new SolidColorBrush(style.DateStyle.Background),
					HorizontalContentAlignment = style.DateStyle.HorizontalAlignment,
                    MaxWidth = style.DateStyle.MaxWidth,
				};

				return textVisual;
			}

			private static TextVisual BuildTitleTextVisual(Task visualData)
			{
				TaskStyle style = visualData.Style;
				TextVisual textVisual = new TextVisual()
				{
					Text = visualData.Title,

				};

				textVisual.Margin = style.TitleStyle.Margin;
				textVisual.Padding = style.TitleStyle.Padding;
				textVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.Title);
				textVisual.HorizontalContentAlignment = style.TitleStyle.HorizontalAlignment;
				textVisual.MaxWidth = style.TitleStyle.MaxWidth;
				// Never left null: a task without a hyperlink gets an empty Hyperlink.
				textVisual.Hyperlink = visualData.Hyperlink ?? new Hyperlink();

				return textVisual;
			}

			/// <summary>
			/// Horizontal margin is 4 on each side, and MinHeight is the style's shape height,
			/// which MeasureOverride uses as the marker's first height cap.
			/// </summary>
			private static ShapeVisual BuildTaskMarkerVisual(Task visualData, BuilderParameters builderParameters)
			{
				ShapeVisual markerVisual = new ShapeVisual()
				{
					ShapeType = visualData.Style.Shape.AsTaskShapeType(),
					Background = new SolidColorBrush(visualData.Style.ShapeStyle.Background),
					Margin = new Thickness(4, 0, 4, 0),
					Padding = visualData.Style.Shape.AsTaskShapeType().GetShapePadding(),
					ThreeDEffect = builderParameters.ThreeDEffect,
					HasReflection = false,
					MinHeight = visualData.Style.ShapeStyle.Height,
					Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.Shape),
					BorderStyle = visualData.Style.ShapeStyle.BorderStyle
				};

				return markerVisual;
			}

			private TextVisual BuildDurationTextVisual(Task visualData, BaseDurationFormatter durationFormatter)
			{
				// Text is the formatter's output for the task's start and end dates.
				var durationText = durationFormatter.GetFormattedString(visualData.StartDate, visualData.EndDate);

				TextVisual durationTextVisual = new TextVisual()
				{
					Text = durationText,
					Visibility = GetDateTextVisibilityForPosition(visualData.Style.DurationPosition),
					Margin = visualData.Style.DurationStyle.Margin,
					Padding = visualData.Style.DurationStyle.Padding,
					Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.Duration),
					HorizontalContentAlignment = visualData.Style.DurationStyle.HorizontalAlignment
				};
				return durationTextVisual;
			}

			private TextVisual BuildPercentageCompletedVisual(Task visualData)
			{
				// Empty when the task has no percentage, which also hides the text.
				var percentText = GetPercentCompletedText(visualData);

				TextVisual percentTextVisual = new TextVisual()
				{
					Text = percentText,
					Background = new SolidColorBrush(GetPctNumberColor(visualData)),
					Visibility = GetPctVisibilityForPosition(visualData.Style.PercentageCompletedPosition, visualData.PercentageComplete),
					Margin = visualData.Style.PercentageCompleteStyle.Margin,
					Padding = visualData.Style.PercentageCompleteStyle.Padding,
					Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.PctText),
					HorizontalContentAlignment = visualData.Style.PercentageCompleteStyle.HorizontalAlignment
				};

				return percentTextVisual;
			}

			private ShapeVisual BuildTaskMarkerPercentageCompleteVisual(Task visualData)
			{
				// Uses the same shape type and padding as the marker so the fill follows its
				// outline, with no 3D effect.
				ShapeVisual percentShapeVisual = new ShapeVisual()
				{
					ShapeType = visualData.Style.Shape.AsTaskShapeType(),
					Background = new SolidColorBrush(GetPctColor(visualData)),
					Padding = visualData.Style.Shape.AsTaskShapeType().GetShapePadding(),
					ThreeDEffect = ThreeDEffects.None,
					Visibility = GetPctShapeVisibilityForPosition(visualData.Style.PercentageCompletedPosition, visualData.PercentageComplete),
					Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Task, VisualTaskElementPart.PctShape)
				};

				return percentShapeVisual;
			}

			private Visibility GetDateTextVisibilityForPosition(TaskElementPositions position)
			{
				// Only OnlyJoinedDate hides a date or duration text.
				return position == TaskElementPositions.OnlyJoinedDate ? Visibility.Hidden : Visibility.Visible;
			}

			private Visibility GetPctShapeVisibilityForPosition(TaskElementPositions position, double? value)
			{
				// Visible only when the percent position is Center and a value exists; in every
				// other case it is Hidden.
				Visibility visibility = Visibility.Hidden;

				if (position == TaskElementPositions.Center)
				{
					if (value != null)
					{
						visibility = Visibility.Visible;
					}
				}

				return visibility;
			}

			private Visibility GetPctVisibilityForPosition(TaskElementPositions position, double? value)
			{
                Visibility visibility = Visibility.Hidden;

                // The percent text shows in any position except OnlyJoinedDate, as long as a value
                // exists.
                if (position != TaskElementPositions.OnlyJoinedDate && value != null)
                {
                        visibility = Visibility.Visible;
                    }
                return visibility;
			}

			private static String GetPercentCompletedText(Task visualData)
			{
				String percentCompletedText = "";
				if (visualData.PercentageComplete != null)
				{
					// Formats with the current culture and appends a sign, so 45.5 gives "45.5%";
					// MoveCenterElementsIfWiderThanMarker may strip that sign later.
					percentCompletedText = string.Format("{0}%", visualData.PercentageComplete);
				}
				return percentCompletedText;
			}

			private Color GetPctColor(Task visualData)
			{
				// Falls back to black when the style has no background, then applies the style's
				// shape opacity.
				Color pctBackgroundColor = (visualData.Style.PercentageCompleteStyle.Background ?? LORBEREL.Common.Dom.Brushes.Black).Color;
				pctBackgroundColor.SetOpacity(visualData.Style.PercentageCompleteShapeOpacity);
				return pctBackgroundColor;
			}

			private Color GetPctNumberColor(Task visualData)
			{
				// Built from the same fallback color, wrapped in a new Color and set to opacity
				// 100 for the number's background.
				Color pctBackgroundColor = new Color((visualData.Style.PercentageCompleteStyle.Background ?? LORBEREL.Common.Dom.Brushes.Black).Color);
				pctBackgroundColor.SetOpacity(100);
				return pctBackgroundColor;
			}
			#endregion
		}
	}
}
