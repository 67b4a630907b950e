/// <summary>
/// Hands a component a callback to invoke once its initialization is done.
/// </summary>
public interface IInitCallBack
{
	void Init(System.Action callBack);
}
