/// <summary>
/// Contract with a single parameterless method that implementers provide for splitscreen cloning.
/// </summary>
public interface IVisualNotifyClonedForSplitscreen
{
	void OnClonedForSplitscreen();
}
