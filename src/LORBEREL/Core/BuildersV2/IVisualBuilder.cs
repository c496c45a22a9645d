namespace LORBEREL.Core.BuildersV2
{
	public interface IVisualBuilder<TVisual, TData>
	{
		TVisual CreateVisual(TData visualData, BuilderParameters builderParameters);
	}
}
