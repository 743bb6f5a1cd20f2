/// <summary>
/// An empty ScriptableObject subclass that adds no fields or behaviour.
/// </summary>
public class ReadOnlyScriptableObject : UnityEngine.ScriptableObject
{

}
