/// <summary>
/// The network layer's registration at start (GameMain.UpdataAssets): sets up the login server's client.
/// </summary>
public class uLinkEx
{
    public void Register()
    {
        SingletonTemplate<ServerConnectManager>.Instance.InitClient();
    }
}
