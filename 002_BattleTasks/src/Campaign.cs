/*
 * Builds the battle roster for a campaign stage. Init stores the config, then CreatePlayers adds
 * one PlayerBattleInfo per slot to the scene manager's player list. Slot 0 becomes the local
 * player when PlayerManager holds player info; otherwise every slot gets its aircraft and avatar
 * from ConfigManager.
 */
using UnityEngine;
using Protocols;

public class Campaign : SingletonTemplate<Campaign>
{
    private CampaignConfig campaignConfig = null;

    public Campaign()
    {

    }

    public void Init(CampaignConfig campaignConfig, int playerCount)
    {
        // A null config returns before any player is created and keeps any earlier stored config.
        if (null == campaignConfig)
        {
            return;
        }

        this.campaignConfig = campaignConfig;

        this.CreatePlayers(playerCount);
    }

    private void CreatePlayers(int a)
    {
        CampaignStageConfig campaignStageConfig = ConfigManager.GetCampaignStageConfig(this.campaignConfig.Stage);

        Protocols.AircraftInfo aircraftInfo;
        string[] https;
        int i;
        string[] ps;
        PlayerInfo s;
        Protocols.PlayerBattleInfo v;

        int i2;

        // Slot i reads entry i, so slots 0 and 1 both start with Aircraft1. A count above eight,
        // or above the avatar count, makes the indexing below throw.
        https = new string[] { campaignStageConfig.Aircraft1, campaignStageConfig.Aircraft1, campaignStageConfig.Aircraft2, campaignStageConfig.Aircraft3, campaignStageConfig.Aircraft4, campaignStageConfig.Aircraft5, campaignStageConfig.Aircraft6, campaignStageConfig.Aircraft7 };
        ps = ConfigManager.GetAvatarIds();

        i = 0;
        while (i < a)
        {
            v = new Protocols.PlayerBattleInfo();
            aircraftInfo = new Protocols.AircraftInfo();

            v.id = i;
            // Each slot gets its own camp.
            v.camp = i;

            if (i != 0)
            {
                v.name = ConfigManager.GetAircraftConfig(https[i]).ShowName;
            }
            else
            {
                v.name = string.Empty;
            }

            v.avatar = ps[i];
            v.firework = string.Empty;

            aircraftInfo.aircraft_id = https[i];
            aircraftInfo.color = string.Empty;
            aircraftInfo.wingman = string.Empty;
            aircraftInfo.paint = string.Empty;
            aircraftInfo.trail = string.Empty;

            bool resetTalents = true;
            s = Singleton<PlayerManager>.Instance.PlayerInfo;
            // The local player's own aircraft replaces the stage entry for slot 0, and their
            // talents keep their levels.
            if (i == 0 && s != null)
            {
                v.id = Singleton<PlayerManager>.Instance.PlayerID;
                v.name = s.name;
                v.avatar = s.avatar;
                https[i] = s.vehicle_id;
                aircraftInfo = Singleton<PlayerManager>.Instance.GetAircraftInfo(https[i]);
                resetTalents = false;
            }

            if (resetTalents)
            {
                for (i2 = 0; i2 < v.talent_info.Count; )
                {
                    v.talent_info[i2].level = 0;
                    i2++;
                }
            }

            v.aircraft_info = aircraftInfo;

            AircraftParam ax = Singleton<PlayerManager>.Instance.GetAircraftParam(aircraftInfo.aircraft_id, aircraftInfo.level);
            // In explosive war, max hit points are set to 500 after the per-level lookup.
            if (GameInfo.subMode == GameSubMode.SubModeExplosiveWar)
            {
                ax.max_hp = 500;
            }
            v.aircraft_param = ax;

            SingletonTemplate<MySceneManager>.Inst().playerList.Add(v);

            i++;
        }
    }

    private void Clear()
    {
        campaignConfig = null;
    }
}
