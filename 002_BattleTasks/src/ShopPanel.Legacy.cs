using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Configs;
using Protocols;
using UnityEngineExt;
using DG.Tweening;
using System;

public partial class ShopPanel : UIControllerBase
{
#if OTHER_PROGRAM
    // OnMsgNotify, GetVehicleInfo and BuyVehicle were written against another program's shop
    // (MessageNotify, GameMain.PlayerData, ConstDefine, NetWorkHelper, CS_* messages, vehicles with
    // Id/Number); nothing here calls them. Left out.
    void OnMsgNotify(MessageNotify msg)
    {
        switch (msg.notify)
        {
            case MessageNotify.notifyType.RADAR_TIME_END:
                if (!isPayed)
                    StartCoroutine(BuyVehicle(string.Empty, true));
                break;
        }
    }
#endif
    #region open box anim
    IEnumerator OpenBoxAnim()
    {
        float timePass = Time.realtimeSinceStartup;
        var request = AssetManager.LoadAsync(GlobalVar.AudioId.OpenBox);
        yield return request;

        float realTime = Time.realtimeSinceStartup - timePass;

        yield return new WaitForSeconds(1 - realTime);

        GameMain.PlaySound(GlobalVar.AudioId.OpenBox, false);
    }
    #endregion
#if OTHER_PROGRAM
    IEnumerator GetVehicleInfo(Action<int> callback)
    {
        int diamond = 0;
        int gold = 0;
        yield return null;
        Dictionary<string, VehicleData> dictionaryVehicle = new Dictionary<string, VehicleData>();
        foreach (string cfgId in GameMain.PlayerData.this_vehicleId)
        {
            if (!dictionaryVehicle.ContainsKey(cfgId))
            {
                dictionaryVehicle.Add(cfgId, new VehicleData() { Id = cfgId, Number = 1 });
            }
            else
            {
                dictionaryVehicle[cfgId].Number++;
            }
        }

        foreach (var temp in dictionaryVehicle)
        {
            string[] cfgId = temp.Key.Split('_');
            int number = temp.Value.Number;
            if (cfgId.Length >= 2)
            {
                int level = Convert.ToInt32(cfgId[1]);
                string name = cfgId[0];
                var vehicleCfg = ConfigManager.GetConfig<VehicleConfig>().ConfigList.Find(x => x.Name == name && x.Level == level);
                if (vehicleCfg != null)
                {

                    switch (vehicleCfg.Color)
                    {
                        case 2:
                            diamond += ConstDefine.D_CumputeDiamond(number);
                            break;
                        case 3:
                            gold += ConstDefine.D_CumputeGold(level, number);
                            break;
                        case 4:
                            diamond += ConstDefine.D_CumputeDiamond(number);
                            gold += ConstDefine.D_CumputeGold(level, number);
                            break;
                    }
                }
            }

        }
        yield return null;
        callback(diamond + gold);

    }

    #region buy
    IEnumerator BuyVehicle(string this_payId, bool radarEnd = false)
    {
        isPayed = true;
        yield return null;
        ShopConfig shopCfg = null;
        if (string.IsNullOrEmpty(this_payId))
        {
            if (radarEnd)
                shopCfg = ConfigManager.GetConfig<ShopConfig>().ConfigList.Find(x => x.Id == (int)Const.shopId.GiftRadar);
            else if (radarId == 41)
                shopCfg = ConfigManager.GetConfig<ShopConfig>().ConfigList.Find(x => x.Id == (int)Const.shopId.Radar1);
            else
                shopCfg = ConfigManager.GetConfig<ShopConfig>().ConfigList.Find(x => x.Id == (int)Const.shopId.Radar2);
        }
        else
            shopCfg = ConfigManager.GetConfig<ShopConfig>().ConfigList.Find(x => x.Id == int.Parse(this_payId));

        if (shopCfg != null)
        {
            int diamond = 0;
            int gold = 0;
            List<string> contents = new List<string>();
            Protocols.AwardItem awardItem;
            RepeatedField<AwardItem> awardItemList = new RepeatedField<AwardItem>();
            foreach (var x in shopCfg.GetItemsList)
            {
                awardItem = new AwardItem();
                awardItem.Id = x.Id;
                awardItem.Quantity = x.Quantity;
                switch ((Const.awardType)x.Type)
                {
                    case Const.awardType.Skill: //skill
                        if (x.IfCanDu == 0)
                        {
                            if(GameMain.GetSkill(x.Id)==null)
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id,awardItem.Quantity,false);
                        }
                        else
                        {
                            ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, 0,true);
                            diamond += 50;
                        }
                      
                          
                        break;
                    case Const.awardType.Item: //item
                            awardItem.Id = x.Id;
                            awardItem.Quantity = x.Quantity;
                        
                        if(!GameMain.BagData.TryGetItem(awardItem.Id,out var item))
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id,awardItem.Quantity,false);

                        if(item.ItemCfg.IfReplace==1)
                            if(item.ItemCfg.Id<65)
                           ConstDefine.WTF((GlobalVar.AudioId)item.ItemCfg.Id,awardItem.Quantity,false);
                           else
                                ConstDefine.A_ForGun((ConstDefine.GunType)item.ItemCfg.Id+1,1);
                        else if(item.ItemCfg.IfReplace==2)
                            {
                                NetWorkHelper.Instance.SendRequest(Protocol.CS_GETVEHICLE, new CS_GetVehicle() { GetType = 10, Num = awardItem.Quantity, Id = item.ItemCfg.Replace?.Split(',')[1] ?? "fuck" }, null);
                                    ConstDefine.A_ForAward(( (ConstDefine.AwardId)(int.Parse(item.ItemCfg.Replace?.Split(',')?[0]))), 10,awardItem.Quantity);
                            }
                        else
                        {
                                GameMain.BagData.GetAllToCollection();
                            }
                            break;
                    case Const.awardType.Diamond: //diamond
                        awardItem.Id = (int)GlobalVar.AudioId.DiamondIconShop;
                        GameMain.BagData.AddDiamond(x.Quantity);
                        diamond += x.Quantity;
                        break;
                    case Const.awardType.RandomItem: //random item
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id,awardItem.Quantity,false);
                        break;
                    case Const.awardType.Arms://arms
                        ConstDefine.A_ForGun(((ConstDefine.GunType)(awardItem.Id-30))+ 1,1);
                        break;
                    case Const.awardType.Car://vehicle
                        if( ConfigManager.GetConfig<SkinConfig>().ConfigList.FindIndex(r => r.d_Id == awardItem.Id)!=-1)
                        {
                            NetWorkHelper.Instance.SendRequest(Protocol.CS_GETVEHICLE, new CS_GetVehicle() { GetType = 10, Num = awardItem.Quantity, Id = awardItem.Id.ToString()}, null);
                            ConstDefine.A_ForAward(ConstDefine.AwardId.voucher,10, awardItem.Quantity);
                            break;
                        }
                        int index = ConfigManager.GetConfig<VehicleConfig>().ConfigList.FindIndex(r => r.Id == awardItem.Id);
                        int level2 = ConfigManager.GetConfig<VehicleConfig>().ConfigList[index].Level;
                        string name2 = ConfigManager.GetConfig<VehicleConfig>().ConfigList[index].Name;
                        switch (ConfigManager.GetConfig<VehicleConfig>().ConfigList[index].Color)
                        {
                            case 1:
                                ConstDefine.WTF(ConstDefine.S_BlueQinglv, awardItem.Quantity, false);
                                break;
                            case 2:
                                ConstDefine.WTF(ConstDefine.S_BlueQinglv, awardItem.Quantity, false);
                                break;
                            case 3:
                                ConstDefine.WTF(ConstDefine.S_QiuseZicai, awardItem.Quantity, false);
                                break;
                            case 4:
                                ConstDefine.WTF(ConstDefine.S_QiuseZicai, awardItem.Quantity, false);
                                break;
                        }
                        ConstDefine.WTF(ConstDefine.S_Level, level2, false);
                        ConstDefine.WTF(ConstDefine.S_PinpaiBmwFord, int.Parse(ConfigManager.GetConfig<VehicleConfig>().ConfigList[index].VehicleBrand), false);
                        int j = ((int)ConfigManager.GetConfig<VehicleConfig>().ConfigList[index].ModelType - 1) % 10;
                        ConstDefine.WTF(ConstDefine.S_BlueQinglv + j % 3, j > 3 ? 1 : 0, false);
                        ConstDefine.WTF(ConstDefine.S_JingwaiFengyu + j - j % 3, j > 3 ? 1 : 0, false);
                        break;
                    case Const.awardType.HandStand: //hand stand
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, 1, false);
                        break;
                    case Const.awardType.Powder://powder
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                    case Const.awardType.Key: //key
                        ConstDefine.WTF(ConstDefine.I_RedKey+(awardItem.Id-8), awardItem.Quantity, false);
                        break;
                    case Const.awardType.Adult: //adult key
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                    case Const.awardType.Tastan: //tastan key
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                    case Const.awardType.QTF3: //qtf
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                    case Const.awardType.QTF5: //q5f
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                    case Const.awardType.QTF8: //q8f
                        ConstDefine.WTF((GlobalVar.AudioId)awardItem.Id, awardItem.Quantity, false);
                        break;
                }
                if (((Const.shopType)shopCfg.ShopType == Const.shopType.DiamondVehicle && (ConstDefine.GunType.Rocket - 1) <= ((ConstDefine.GunType)awardItem.Id)) || x.Type == 4)
                    continue;
                awardItemList.Add(awardItem);
            }

            if (string.IsNullOrEmpty(this_payId))
            {
                if (CS_RadarBuy == null)
                    CS_RadarBuy = new CS_RadarPurchase();
                CS_RadarBuy.AwardItem.Clear();
                foreach (var aw in awardItemList)
                    CS_RadarBuy.AwardItem.Add(aw);
                CS_RadarBuy.Diamond = diamond;
                CS_RadarBuy.Gold = gold;
                NetWorkHelper.Instance.SendRequest(Protocol.CS_RADARPURCHASE, CS_RadarBuy, (result, serverProtocol) =>
                {
                    if (result == NetResult.Success)
                        NetDataHandler.Instance.UpdateSocketData(serverProtocol);
                    else
                        View.CloseWindow();

                });

                radarId = shopCfg.Id;
                GameMain.PlayerData.LastBuyShopId = shopCfg.Id;

                PlayerPrefs.SetInt(ConstDefine.S_RadarBuy + GameMain.PlayerData.Id, radarId);
            }
            else
            {
                if (CS_ShopPurchase == null)
                    CS_ShopPurchase = new CS_ShopPurchase();
                CS_ShopPurchase.AwardItem.Clear();
                foreach (var aw in awardItemList)
                    CS_ShopPurchase.AwardItem.Add(aw);
                CS_ShopPurchase.Diamond = diamond;
                CS_ShopPurchase.Gold = gold;
                CS_ShopPurchase.ShopId = shopCfg.Id;
                GameMain.PlayerData.LastBuyShopId = shopCfg.Id;
                PlayerPrefs.SetInt(ConstDefine.S_RadarBuy + GameMain.PlayerData.Id, 0);
                NetWorkHelper.Instance.SendRequest(Protocol.CS_SHOPPURCHASE, CS_ShopPurchase, (result, serverProtocol) =>
                {
                    if (result == NetResult.Success)
                        NetDataHandler.Instance.UpdateSocketData(serverProtocol);
                    else
                        View.CloseWindow();
                });
           
                RefreshUI();
            }


            if (shopCfg.ShopType == 6)
            {
                PlayerPrefs.SetString(ConstDefine.S_VipAll + shopCfg.Id, DateTimeExt.GetDateTimeNowString());
                OnButtonClose();
            }
            else
            {
                string s = string.Empty;
                if (shopCfg.ShopType == 2)
                {
                    s = ConstDefine.T(shopCfg.GiftTypeName);
                }
                else if (shopCfg.ShopType == 9)
                {
                    s = ConstDefine.GoldPackName(shopCfg.Id);
                }
                Debugger.LogError("shop id : " + shopCfg.Id + " ," + shopCfg.PriceNumber);
            }
         
            isPayed = false;
        }
        else
        {
            Debugger.LogError("shopCfg is null");
            isPayed = false;
        }
    }
    #endregion
#endif
}
