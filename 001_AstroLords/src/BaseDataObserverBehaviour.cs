/// <summary>
/// Untyped observer: BaseDataTypeObserverBehaviour with T set to object.
/// </summary>
public class BaseDataObserverBehaviour : BaseDataTypeObserverBehaviour<object>
{

}
