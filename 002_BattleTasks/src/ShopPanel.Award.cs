/*
 * Coroutine that fills in and then reveals the shop award panel. It scans awardItemList for an
 * avatar entry and for an entry with a shop config. That shop entry's Type picks the emoji-pack
 * layout or the item layout. It fills names, icons, an aircraft preview, price text and click
 * handlers while the chosen layout stays transparent and unclickable. After 1.5 s it lifts the
 * award mask, and after 2 s more it hides the title and effects and makes the layout visible and
 * interactive.
 */
using System.Collections;
using System.Collections.Generic;
using Configs;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public partial class ShopPanel : UIControllerBase
{
    /// <summary>
    /// Reads awardItemList, diamond and gold before its first yield, so these must be set before
    /// the coroutine starts; gold is read again at the end for the coin sound.
    /// </summary>
    IEnumerator ShowAwardInfo()
    {
        // Started but not yielded, so the open animation plays at the same time as the panel is
        // filled below.
        StartCoroutine(PlayAwardOpenAnim());
        ResetAwardPanel();
        obj_awardPanel.SetActive(true);
        // hasEmoji, shopInfo and awardInfo all come from the last item that has a shop config.
        // avatarIndex comes from the last item whose id is an avatar id.
        bool hasEmoji = false;
        int avatarIndex = -1;
        string[] avatarIds = ConfigManager.GetAvatarIds();
        List<string> avatarIdList = new List<string>(avatarIds);
        ShopConfig shopInfo = null;
        AvatarConfig avatarInfo = null;
        AwardItem awardInfo = null;
        for (int i = 0; i < awardItemList.Count; i++)
        {
            // Avatar ids are checked first, so an id that is both an avatar and a shop item counts
            // only as the avatar; empty ids fall through both branches.
            if (avatarIdList.Contains(awardItemList[i].item_id))
            {
                avatarIndex = i;
            }
            else if (!string.IsNullOrEmpty(awardItemList[i].item_id))
            {
                ShopConfig itemShopInfo = ConfigManager.GetShopConfig(awardItemList[i].item_id);
                if (itemShopInfo != null)
                {
                    shopInfo = itemShopInfo;
                    awardInfo = awardItemList[i];
                    hasEmoji = shopInfo.Type == 4;
                }
            }
        }

        if (hasEmoji)
        {
            // The layout stays transparent and ignores raycasts until the reveal at the end, so
            // its content can't be seen or tapped while the opening animation plays.
            tra_emojiAward.GetComponent<CanvasGroup>().alpha = 0f;
            tra_emojiAward.GetComponent<CanvasGroup>().blocksRaycasts = false;
            tra_emojiAward.gameObject.SetActive(true);
            tra_itemAward.gameObject.SetActive(false);
            btn_emojiAvatarBtn.gameObject.SetActive(true);
            // With no avatar in the award, both the avatar frame and its button are hidden, so the
            // listener added below can't be clicked while avatarInfo is still null.
            if (avatarIndex != -1)
            {
                img_emojiAvatar.transform.parent.gameObject.SetActive(true);
                avatarInfo = ConfigManager.GetAvatarConfig(awardItemList[avatarIndex].item_id);
                img_emojiAvatar.overrideSprite = AtlasManager.LoadSprite(avatarInfo.IcoPath);
            }
            else
            {
                Debug.Log("((STR|awardAvatarNotFound))");
                img_emojiAvatar.transform.parent.gameObject.SetActive(false);
                btn_emojiAvatarBtn.gameObject.SetActive(false);
            }
            // Listeners are cleared first because the panel is reused; without this, each showing
            // would stack another handler on the button.
            btn_emojiAvatarBtn.onClick.RemoveAllListeners();
            btn_emojiAvatarBtn.onClick.AddListener(() => OnEmojiAwardAvatarClick(avatarInfo));

            // Counts the emoji ids whose prefix before the last underscore equals the pack's
            // ItemID, e.g. ids abc_1, abc_2 and xyz_1 give a count of 2 for pack abc.
            int emojiCount = 0;
            string[] emojiIds = ConfigManager.GetEmojiIds();
            for (int j = 0; j < emojiIds.Length; j++)
            {
                string packId = emojiIds[j].Substring(0, emojiIds[j].LastIndexOf('_'));
                if (shopInfo.ItemID == packId)
                    emojiCount++;
            }
            img_emojiIcon.overrideSprite = AtlasManager.LoadSprite(shopInfo.Icon);
            txt_emojiName.text = shopInfo.Name + string.Format(StringManager.GetString("((STR|awardEmojiCountText))"), emojiCount);
            EmojiPackConfig emojiPack = ConfigManager.GetEmojiPackConfig(shopInfo.ItemID);
            txt_emojiDesc.text = emojiPack.Desc;
            // Price text starts hidden. Gold is checked after diamond, so when both are above zero
            // the gold text is the one shown. Any price also hides the avatar button.
            txt_emojiPriceText.gameObject.SetActive(false);
            if (diamond > 0)
            {
                btn_emojiAvatarBtn.gameObject.SetActive(false);
                txt_emojiPriceText.gameObject.SetActive(true);
                txt_emojiPriceText.text = string.Format(StringManager.GetString("((STR|awardEmojiDiamondText))"), Utility.ColorText(Palette.Yellow_Common, diamond.ToString()));
            }
            if (gold > 0)
            {
                btn_emojiAvatarBtn.gameObject.SetActive(false);
                txt_emojiPriceText.gameObject.SetActive(true);
                txt_emojiPriceText.text = string.Format(StringManager.GetString("((STR|awardEmojiGoldText))"), Utility.ColorText(Palette.Yellow_Common, gold.ToString()));
            }
        }
        else
        {
            // Same hidden-until-reveal setup as the emoji layout, applied to the item layout
            // instead.
            tra_itemAward.GetComponent<CanvasGroup>().alpha = 0f;
            tra_itemAward.GetComponent<CanvasGroup>().blocksRaycasts = false;
            tra_itemAward.gameObject.SetActive(true);
            tra_emojiAward.gameObject.SetActive(false);
            btn_avatarBtn.gameObject.SetActive(true);
            if (avatarIndex != -1)
            {
                img_avatar.transform.parent.gameObject.SetActive(true);
                avatarInfo = ConfigManager.GetAvatarConfig(awardItemList[avatarIndex].item_id);
                img_avatar.overrideSprite = AtlasManager.LoadSprite(avatarInfo.IcoPath);
            }
            else
            {
                Debug.Log("((STR|awardAvatarNotFound))");
                img_avatar.transform.parent.gameObject.SetActive(false);
                btn_avatarBtn.gameObject.SetActive(false);
            }
            // The equip button starts visible; the type branches below hide it when a price is
            // shown or, for skins, when the player can't use the aircraft.
            btn_skinDetialEquip.gameObject.SetActive(true);

            // For type 2 the ItemID is used directly as the aircraft id, and the preview shows the
            // aircraft with empty paint arguments.
            if (shopInfo.Type == 2)
            {
                txt_aircraftName.gameObject.SetActive(true);
                txt_skinAircraftName.gameObject.SetActive(false);
                AircraftConfig aircraftInfo = ConfigManager.GetAircraftConfig(shopInfo.ItemID);
                txt_aircraftName.text = shopInfo.Name;
                tra_skinInfo.transform.parent.gameObject.SetActive(false);
                m_AircraftPreview.Load(aircraftInfo.ID, 0, false, true);
                m_AircraftPreview.GetAircraftItems().SetPaint(aircraftInfo.ID, string.Empty, string.Empty);
                if (!string.IsNullOrEmpty(awardInfo.trialTime))
                {
                    txt_skinTrialText.gameObject.SetActive(true);
                    txt_skinTrialText.text = string.Format(StringManager.GetString("((STR|TrailTimeText)))"), Utility.GetTimeStr(Utility.GetTrailTime(awardInfo.trialTime)));
                }
                btn_skinDetialEquip.onClick.RemoveAllListeners();
                btn_skinDetialEquip.onClick.AddListener(() => OnAwardAircraftClick(aircraftInfo));
                // Same price rule as the emoji layout: gold text overrides diamond text, and any
                // price hides the equip button.
                txt_awardPriceText.gameObject.SetActive(false);
                if (diamond > 0)
                {
                    btn_skinDetialEquip.gameObject.SetActive(false);
                    txt_awardPriceText.gameObject.SetActive(true);
                    txt_awardPriceText.text = string.Format(StringManager.GetString("((STR|awardAircraftDiamondText))"), Utility.ColorText(Palette.Yellow_Common, diamond.ToString()));
                }
                if (gold > 0)
                {
                    btn_skinDetialEquip.gameObject.SetActive(false);
                    txt_awardPriceText.gameObject.SetActive(true);
                    txt_awardPriceText.text = string.Format(StringManager.GetString("((STR|awardAircraftGoldText))"), Utility.ColorText(Palette.Yellow_Common, gold.ToString()));
                }
                // With no price, and the aircraft either missing from dictionaryVehicle or not
                // usable, both NewPaintOrAircraft prefs are cleared.
                if (diamond == 0 && gold == 0)
                {
                    if (!dictionaryVehicle.ContainsKey(aircraftInfo.ID) || !dictionaryVehicle[aircraftInfo.ID].usable)
                    {
                        PlayerPrefData.NewPaintOrAircraft1 = "";
                        PlayerPrefData.NewPaintOrAircraft2 = "";
                    }
                }
            }
            else if (shopInfo.Type == 3)
            {
                txt_aircraftName.gameObject.SetActive(false);
                txt_skinAircraftName.gameObject.SetActive(true);
                if (string.IsNullOrEmpty(awardInfo.trialTime))
                {
                    txt_skinTrialText.gameObject.SetActive(false);
                }
                // For type 3 the ItemID is a skin id, and its aircraft id is the part before the
                // last underscore, e.g. jet_red gives jet. The preview loads that aircraft with
                // the skin applied.
                string skinId = shopInfo.ItemID;
                string aircraftId = skinId.Substring(0, skinId.LastIndexOf('_'));
                AircraftConfig aircraftInfo = ConfigManager.GetAircraftConfig(aircraftId);
                txt_skinAircraftName.text = "((STR|awardNameLeft))" + aircraftInfo.ShowName + "((STR|awardNameRight))";
                txt_skinName.text = shopInfo.Name;
                m_AircraftPreview.Load(aircraftInfo.ID, 0, false, true);
                AircraftSkin aircraftItems = m_AircraftPreview.GetAircraftItems();
                aircraftItems.SetPaint(aircraftInfo.ID, skinId, string.Empty);
                // DictionaryVehicle maps an aircraft id to an index into VehicleDataList. The
                // equip handler is wired only when the player holds the aircraft and it is usable;
                // otherwise the button is hidden.
                if (Singleton<PlayerManager>.Instance.DictionaryVehicle.ContainsKey(aircraftId))
                {
                    int vehicleIndex = Singleton<PlayerManager>.Instance.DictionaryVehicle[aircraftId];
                    VehicleData vehicleData = Singleton<PlayerManager>.Instance.VehicleDataList[vehicleIndex];
                    if (vehicleData.usable)
                    {
                        btn_skinDetialEquip.onClick.RemoveAllListeners();
                        // vehicleIndex, skinId and aircraftId are captured locals, so the handler
                        // receives the values computed for this showing.
                        btn_skinDetialEquip.onClick.AddListener(() => OnAwardSkinClick(vehicleIndex, skinId, aircraftId));
                    }
                    else
                    {
                        btn_skinDetialEquip.gameObject.SetActive(false);
                    }
                }
                else
                {
                    btn_skinDetialEquip.gameObject.SetActive(false);
                }
                txt_awardPriceText.gameObject.SetActive(false);
                if (diamond > 0)
                {
                    btn_skinDetialEquip.gameObject.SetActive(false);
                    txt_awardPriceText.gameObject.SetActive(true);
                    txt_awardPriceText.text = string.Format(StringManager.GetString("((STR|awardSkinDiamondText))"), Utility.ColorText(Palette.Yellow_Common, diamond.ToString()));
                }
                if (gold > 0)
                {
                    btn_skinDetialEquip.gameObject.SetActive(false);
                    txt_awardPriceText.gameObject.SetActive(true);
                    txt_awardPriceText.text = string.Format(StringManager.GetString("((STR|awardSkinGoldText))"), Utility.ColorText(Palette.Yellow_Common, gold.ToString()));
                }
                // Same pref clearing as the aircraft branch, but checked against PlayerManager's
                // vehicle data instead of dictionaryVehicle.
                if (diamond == 0 && gold == 0)
                {
                    if (!Singleton<PlayerManager>.Instance.DictionaryVehicle.ContainsKey(aircraftInfo.ID)
                        || !Singleton<PlayerManager>.Instance.VehicleDataList[Singleton<PlayerManager>.Instance.DictionaryVehicle[aircraftInfo.ID]].usable)
                    {
                        PlayerPrefData.NewPaintOrAircraft1 = "";
                        PlayerPrefData.NewPaintOrAircraft2 = "";
                    }
                }
            }
            // Wired after both type branches, so the avatar button gets its handler whatever the
            // item type.
            btn_avatarBtn.onClick.RemoveAllListeners();
            btn_avatarBtn.onClick.AddListener(() => OnAwardAvatarClick(avatarInfo));
        }

        // The first wait is 1.5 s before the award mask is lifted; the second is 2 s more before
        // the content is revealed.
        yield return new WaitForSeconds(1.5f);
        SetAwardMask(false);
        yield return new WaitForSeconds(2f);

        if (obj_awardEffect)
        {
            obj_awardEffect.SetActive(false);
        }
        tra_awardTitle.gameObject.SetActive(false);
        // Only the layout chosen above becomes opaque and clickable; the other stays inactive.
        if (hasEmoji)
        {
            tra_emojiAward.GetComponent<CanvasGroup>().alpha = 1f;
            tra_emojiAward.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        else
        {
            tra_itemAward.GetComponent<CanvasGroup>().alpha = 1f;
            tra_itemAward.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        // The coin sound plays only when gold is above zero, but both currency effects are hidden
        // either way.
        if (gold > 0)
        {
            GameMain.PlaySound(GlobalVar.AudioId.Coin, false);
        }
        tra_goldEffect.gameObject.SetActive(false);
        tra_diamondEffect.gameObject.SetActive(false);
    }
}
