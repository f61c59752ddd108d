/// <summary>
/// Implementers receive a BaseSceneController through Initialize, their one method.
/// </summary>
public interface IInternalController
{
	void Initialize(BaseSceneController controller);
}
