/*
 * Static wrapper that passes game events to the Umeng analytics SDK. Purchase and reward reports
 * look the item id up in ConfigManager's shop config and send the config's ItemID, sometimes with
 * a currency suffix or a shortened name, instead of the raw id. Ids with no shop config are
 * silently not reported. Avatar rewards are matched against ConfigManager's avatar id list before
 * any shop lookup.
 */
using System;

using Umeng;
using static Umeng.GA;
using Facebook.Unity;

using Protocols;
using Google.Protobuf.Collections;


/// <summary>
/// 统计游戏数据
/// </summary>
public class GameAnalytics
{
    /// <summary>
    /// 初始化
    /// </summary>
    public static void Init(string channel)
    {
        // Starts the SDK for the given channel, with logging on and log encryption off.
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", channel);
        Analytics.SetLogEnabled(true);
        Analytics.SetLogEncryptEnabled(false);
    }
    /// <summary>
    /// 统计用户付费行
    /// </summary>
    /// <param name="crash">用户购买的钻石和游戏币等</param>
    /// <param name="count">用户花费的钱</param>
    public static void Pay(int crash,double count)
    {
        // Every payment is reported with GooglePlay as its source.
        GA.Pay(crash, PaySource.GooglePlay, count);
    }
    /// <summary>
    /// 统计用户商店货币消费
    /// </summary>
    /// <param name="id">购买物品的Id</param>
    /// <param name="count">购买物品的数量</param>
    /// <param name="cost">用户购买物品花费的数量</param>
    public static void Buy(string id, int count, int cost, ItemPackage itemPackage)
    {
        var shopConfg = ConfigManager.GetShopConfig(id);
        if (shopConfg != null)
        {
            // Stays empty for packages other than Diamond and Gold, so ItemID is then reported
            // without a suffix.
            string moneyType = string.Empty;
            if (itemPackage == ItemPackage.Diamond)
            {
                moneyType = "钻石";
            }
            else if (itemPackage == ItemPackage.Gold)
            {
                moneyType = "金币";
            }
            GA.Buy(shopConfg.ItemID + moneyType, count, cost);
        }
    }

    /// <summary>
    /// 统计用户商店货币消费
    /// </summary>
    /// <param name="id">购买物品的Id</param>
    /// <param name="count">购买物品的数量</param>
    /// <param name="cost">用户购买物品花费的数量</param>
    public static void Buy(string id, int count, int cost)
    {
        ShopConfig shopConfg = ConfigManager.GetShopConfig(id);
        if (shopConfg == null)
        {
            return;
        }
        // Shop type 3 names have 满减碎片 shortened to 碎片 before reporting; every other type sends
        // ItemID unchanged.
        if (shopConfg.Type == 3)
        {
            GA.Buy(shopConfg.ItemID.Replace("满减碎片", "碎片"), count, cost);
        }
        else
        {
            GA.Buy(shopConfg.ItemID, count, cost);
        }

    }
    /// <summary>
    /// 统计用户数据
    /// </summary>
    /// <param name="id">用户Id</param>
    public static void Login(long id)
    {
        // The profile is signed in and at once signed off, so only the sign-in event for this id
        // is recorded.
        GA.ProfileSignIn(id.ToString());
        GA.ProfileSignOff();

    }
    /// <summary>
    /// 统计用户等级
    /// </summary>
    /// <param name="Level">用户等级</param>
    public static void SetUserLevel(int Level)
    {
        GA.SetUserLevel(Level);
    }
    /// <summary>
    /// 统计赠送人神器数量
    /// </summary>
    /// <param name="awardItemList"></param>
    public static void GetAward(RepeatedField<AwardItem> awardItemList)
    {
        // Copied into a List so Contains can test each award's item_id.
        System.Collections.Generic.List<string> avatarIds = new System.Collections.Generic.List<string>(ConfigManager.GetAvatarIds());
        for (int i = 0; i < awardItemList.Count; i++)
        {
            // Avatar awards are reported with count 1 and price 0 and skip the shop lookup.
            if (avatarIds.Contains(awardItemList[i].item_id))
            {
                Bonus(awardItemList[i].item_id, 1, 0, BonusSource.战利品);
            }
            else if (!string.IsNullOrEmpty(awardItemList[i].item_id))
            {
                var shopConfg = ConfigManager.GetShopConfig(awardItemList[i].item_id);
                if (shopConfg != null)
                {
                    double count = 0;
                    // Type 2 values the award at the first GetMoney entry of TrialPrice and
                    // reports it with the 钻石 suffix.
                    if (shopConfg.Type == 2)
                    {
                        count = double.Parse(Utility.GetMoney(shopConfg.TrialPrice)[0]);
                        Bonus(shopConfg.ItemID + "钻石", 1, count, BonusSource.战利品);
                    }
                    else if (shopConfg.Type == 3)
                    {
                        string[] msgs = Utility.GetMoney(shopConfg.Price);
                        // The first GetMoney entry that is not the string "0" sets the price;
                        // ["0","50"] gives 50, and if both are "0" the price stays 0.
                        if (msgs[0] != "0")
                        {
                            count = double.Parse(msgs[0]);
                        }
                        else if (msgs[1] != "0")
                        {
                            count = double.Parse(msgs[1]);
                        }

                        Bonus(shopConfg.ItemID.Replace("满减碎片", "碎片"), 1, count, BonusSource.战利品);

                    }
                    else
                    {
                        // Other shop types use the same first-non-zero pricing as type 3 but
                        // report ItemID unchanged.
                        string[] msgs = Utility.GetMoney(shopConfg.Price);
                        if (msgs[0] != "0")
                        {
                            count = double.Parse(msgs[0]);
                        }
                        else if (msgs[1] != "0")
                        {
                            count = double.Parse(msgs[1]);
                        }
                        Bonus(shopConfg.ItemID, 1, count, BonusSource.战利品);
                    }
                }
            }

        }
    }
    /// <summary>
    /// 统计赠送货币等
    /// </summary>
    /// <param name="itemID">货币或者奖励的物品名称</param>
    /// <param name="count">物品数量</param>
    /// <param name="price">物品的价格</param>
    /// <param name="source">赠送类型</param>
    public static void Bonus(string itemID, int count, double price, Umeng.GA.BonusSource source)
    {
        Umeng.GA.Bonus(itemID, count, price, source);
    }
    /// <summary>
    /// 统计赠送金币等
    /// </summary>
    /// <param name="coin">金钱数量</param>
    /// <param name="source"></param>
    public static void Bonus(int coin, BonusSource source)
    {
        // Reports a plain coin amount with no item name or price.
        GA.Bonus(coin, source);
    }
    /// <summary>
    /// 星标星环任务相关事件
    /// </summary>
    /// <param name="campaign"></param>
    public static void StartLevel(string campaign)
    {
        GA.StartLevel(campaign);
    }
    /// <summary>
    /// 星标星环任务相关事件
    /// </summary>
    /// <param name="campaign"></param>
    public static void FinishLevel(string campaign, bool isFinish)
    {
        // True logs a finished level and false a failed level under the same campaign name.
        if (isFinish)
        {
            GA.FinishLevel(campaign);
        }
        else
        {
            GA.FailLevel(campaign);
        }

    }
    /// <summary>
    /// 对战的场次
    /// </summary>
    /// <param name="isGameOver">是否提前结束游戏</param>
    public static void PVPCount(bool isGameOver)
    {
        Umeng.Analytics.Event("PVP对战场次");
    }
}
