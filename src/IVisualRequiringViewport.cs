/// <summary>
/// Contract with a single method that takes an integer viewport index from its callers.
/// </summary>
public interface IVisualRequiringViewport
{
	void SetViewportIndex( int viewport_idx );
}
