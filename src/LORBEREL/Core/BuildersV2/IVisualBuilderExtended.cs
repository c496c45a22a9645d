using System.Collections.Generic;

namespace LORBEREL.Core.BuildersV2
{
	/// <summary>
	/// A builder whose visual also holds related items, e.g. the milestones on a task.
	/// </summary>
	public interface IVisualBuilderExtended<TVisual, TData, TRelated> : IVisualBuilder<TVisual, TData>
	{
		List<TRelated> RelatedItems { get; set; }
	}
}
