using Protocols;
using SharpServer;
using UnityEngine;

/// <summary>
/// The start-up check with the login server that GameMain.Start runs: the client version and the
/// maintenance schedule, kept in GameMain's maintenance fields. The first check then starts the
/// asset update; without a login server the game starts with no maintenance planned.
/// </summary>
public class Server
{
    private Client m_client;
    private bool m_refresh;

    // refresh: only renew the maintenance fields.
    public void Register(bool refresh)
    {
        m_refresh = refresh;
        if (m_client == null)
        {
            m_client = new Client("VersionCheck", 4 * 1024, 4 * 1024, 32000, OnPeerEvent);
        }
        int port;
        string host = ServerConnectManager.SplitAddress(PlayerPrefData.Ip, 20010, out port);
        m_client.Connect(host, port, 0, 0f);
    }

    private void OnPeerEvent(PeerEventType type, IPeer peer)
    {
        if (type == PeerEventType.Connected)
        {
            var request = new ReqCheckVersion { version = Utility.GetClientVersion() };
            if (!peer.RequestAndReceive<ReqCheckVersion, AckCheckVersion>(request, ack => OnCheckVersion(peer, ack), 10f, () => Done(peer)))
            {
                Done(peer);
            }
        }
        else if (type == PeerEventType.ConnectFailed && !m_client.IsRetrying())
        {
            Done(null);
        }
    }

    private void OnCheckVersion(IPeer peer, AckCheckVersion ack)
    {
        GameMain.Instance.m_maintainingTime = ack.maintaining_time;
        GameMain.Instance.m_durationTime = ack.duration_time;
        if (ack.error_code == VersionError.VersionNeedUpgrade)
        {
            // The login server refuses this version again at login, where the popup can be shown.
            Debug.LogWarning("Client version " + Utility.GetClientVersion() + " needs an upgrade");
        }
        Done(peer);
    }

    private void Done(IPeer peer)
    {
        if (peer != null)
        {
            peer.Close(true);
        }
        if (!m_refresh)
        {
            GameMain.Instance.StartCoroutine(GameMain.Instance.UpdataAssets());
        }
    }
}
