/// <summary>
/// Child scripts that load from and save to the user blob: the base calls of
/// IUserBlobCallbacksSimple together with the loading-time calls of IUserBlobCallbacksBase.
/// SVGameManager.RegisterComponentForUserBlob takes them.
/// </summary>
public interface IUserBlobCallbacks2 : IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
}
