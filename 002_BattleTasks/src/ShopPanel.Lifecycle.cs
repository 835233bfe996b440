using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Configs;
using DG.Tweening;
using Protocols;
using System;
using Google.Protobuf.Collections;

public partial class ShopPanel : UIControllerBase
{
    private void RegisterListeners()
    {
        m_ToggleTab0.onValueChanged.AddListener(OnAircraftToggleChanged);
        m_ToggleTab1.onValueChanged.AddListener(OnWingmanToggleChanged);
        m_ToggleTab2.onValueChanged.AddListener(OnDIYToggleChanged);
        m_ToggleTab3.onValueChanged.AddListener(OnRechargeToggleChanged);
        m_TranGoldButton.GetComponent<Button>().onClick.AddListener(GoldButton);
        m_ButtonDiamond.onClick.AddListener(DiamondButton);
        m_ButtonLottery.onClick.AddListener(LotteryButton);
        m_ButtonExchange.onClick.AddListener(OpenExchangeButton);
        m_ButtonVip.onClick.AddListener(VipButton);
        m_ButtonDiamonds.onClick.AddListener(OpenDiamondsButton);
        m_ButtonCloseVip.onClick.AddListener(CloseVipButton);
    }

    /// <summary>
    /// 设置商城面板显示哪些按钮
    /// </summary>
    /// <param name="vehicleState"></param>
    /// <param name="givenState"></param>
    private void SetShopPanelBtn(bool vehicleState, bool givenState, bool boxState)
    {
        m_TranVehicleBtn.gameObject.SetActive(vehicleState);
        m_TranGivenBtn.gameObject.SetActive(givenState);
        m_TranBoxBtn.gameObject.SetActive(boxState);
    }

    private void SetContainerAnimation(Text textTxt, int lastDiamondOrGold)
    {
        Text text = textTxt;
        int size = text.fontSize;
        // Tweens from the text's font size, not its shown number, to the target over 0.2 seconds,
        // rewriting the label each step.
        DOTween.To(() => size, x => size = x, lastDiamondOrGold, 0.2f).OnUpdate(
            delegate() {
                text.text = "" + size;
            });
    }

    private void SetVehicleList()
    {
        Transform parent = null;
        // Opening the list clears the new-box flag and its marker, so Show only lights the marker
        // again after the flag is set back to "1".
        PlayerPrefData.NewBox = "0";
        m_TranTab3Tip.gameObject.SetActive(false);
        // More than three boxes use the first container, three or fewer use the second; only the
        // chosen one stays active.
        if (Singleton<PlayerManager>.Instance.BoxList.Count > 3)
        {
            parent = m_TranSlotContent;
            m_TranSlotContent.gameObject.SetActive(true);
            m_TranTopContent.gameObject.SetActive(false);
        }
        else
        {
            parent = m_TranTopContent;
            m_TranSlotContent.gameObject.SetActive(false);
            m_TranTopContent.gameObject.SetActive(true);
        }
        var boxList = Singleton<PlayerManager>.Instance.BoxList;
        m_ShownBoxItems.Clear();
        for (int i = 0; i < boxList.Count; i++)
        {
            // Copy of the loop index so each click handler keeps its own slot instead of the final
            // loop value.
            int index = i;
            var tempItem = ConfigManager.GetRandItemConfig(boxList[index]);
            GameObject tempObj = null;
            // The pool only grows; items beyond the current box count are reused on later calls
            // and hidden by the loop below.
            if (m_BoxItemPool.Count < boxList.Count)
            {
                tempObj = Instantiate(m_PropItemPrefab);
                m_BoxItemPool.Add(tempObj);
            }
            Transform itemTrans = m_BoxItemPool[index].transform;
            itemTrans.gameObject.SetActive(true);
            itemTrans.SetParent(parent, false);
            itemTrans.Find("VehicleName").GetComponent<Text>().text = tempItem.Name;
            Transform icon = itemTrans.Find("Icon");
            Transform vipMark = itemTrans.Find("VIPXinTiao");
            // The special box shows its highlight mark in place of the normal icon.
            if (boxList[index] == GlobalMsg.instance.decreeBox)
            {
                icon.gameObject.SetActive(false);
                vipMark.gameObject.SetActive(true);
            }
            else
            {
                icon.gameObject.SetActive(true);
                vipMark.gameObject.SetActive(false);
            }
            // Pooled buttons keep handlers from earlier calls, so they are cleared before binding
            // the current box.
            m_BoxItemPool[index].GetComponent<Button>().onClick.RemoveAllListeners();
            m_BoxItemPool[index].GetComponent<Button>().onClick.AddListener(delegate
            {
                BlindBoxDetailEvent(index, tempItem);
            });
        }
        // Hides pooled slots left over from a larger earlier list, e.g. 5 pooled items and 3 boxes
        // hides slots 3 and 4.
        for (int i = boxList.Count; i < m_BoxItemPool.Count; i ++)
        {
            m_BoxItemPool[i].gameObject.SetActive(false);
        }
        // With no boxes the grid stays empty, so a single placeholder is created once and reused;
        // later calls only toggle its visibility.
        if (boxList.Count == 0)
        {
            if (m_EmptyBoxItem == null)
            {
                m_EmptyBoxItem = Instantiate(m_PropItemPrefab);
                m_EmptyBoxItem.transform.SetParent(parent, false);
            }
            else
            {
                m_EmptyBoxItem.gameObject.SetActive(true);
            }
            Text tipText = m_EmptyBoxItem.transform.Find("VehicleName").GetComponent<Text>();
            tipText.text = StringManager.GetString("添加好友");
        }
        else if (m_EmptyBoxItem != null)
        {
            m_EmptyBoxItem.gameObject.SetActive(false);
        }
    }

    private void SetTipsActive(bool active)
    {
        m_TextTitle6.gameObject.SetActive(active);
        m_ButtonCancle.gameObject.SetActive(active);
        m_ButtonBuy1.gameObject.SetActive(active);
    }

    /// <summary>
    /// 所赠界面领取的所有物品展示
    /// </summary>
#if OTHER_PROGRAM
    // Written against another program's award API (GlobalData.ShowAward, AwardLabel,
    // AckGetAward.awardList/totalDiamond/totalGold); nothing calls it. Left out.
    private void GetAwardAnimation()
    {
        // Snapshot of vehicles taken before the request, keyed by id with the first entry kept for
        // duplicates, so the reward animation can compare against the state before the award.
        Dictionary<String, VehicleData> dictionaryVehicle = new Dictionary<String, VehicleData>();
        RepeatedField<VehicleData> templist = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < templist.Count; i++)
        {
            if (!dictionaryVehicle.ContainsKey(templist[i].id))
                dictionaryVehicle.Add(templist[i].id, templist[i]);
        }
        ReqGetAward tempReq = new ReqGetAward();

        tempReq.award_id = m_SelectedBoxId;


        // The award display and its follow-up coroutine run only when the reply arrives; 5f is
        // passed as the request's wait time.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqGetAward, AckGetAward>(tempReq, 
            msg => {
                GlobalData.instance.ShowAward(AwardLabel.Decree, msg.awardList, () =>
                {
                    StartCoroutine(AwardGirlFlyToCar(msg.awardList, msg.totalDiamond, msg.totalGold, dictionaryVehicle));
                });
            
        }, 5f);
    }
#endif


    IEnumerator AwardGirlFlyToCar()
    {
        yield return null;
    }

    private IEnumerator AwardGirlFlyToCar(RepeatedField<AwardItem> awardItemList,int diamond,int gold, Dictionary<String, VehicleData> dictionaryVehicle)
    {
        // The award view reads what was won from the panel.
        this.awardItemList = awardItemList;
        this.diamond = diamond;
        this.gold = gold;
        this.dictionaryVehicle = dictionaryVehicle;
        yield return ShowAwardInfo();
    }

    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_TranPanelRect, m_PanelRectPosY, true);
        if (PlayerPrefData.NewBox == "1")
        {
            m_TranTab3Tip.gameObject.SetActive(true);
        }
        else
        {
            m_TranTab3Tip.gameObject.SetActive(false);
        }
        RefreshData();

        // Setting isOn false then true makes onValueChanged fire even when the toggle was already
        // on, so the tab content is rebuilt on every Show.
        if (GlobalData.instance.shopTog != null)
        {
            GlobalData.instance.shopTog.GetComponent<Toggle>().isOn = false;
            GlobalData.instance.shopTog.GetComponent<Toggle>().isOn = true;
        }
        else
        {
            m_ToggleTab0.GetComponent<Toggle>().isOn = false;
            m_ToggleTab0.GetComponent<Toggle>().isOn = true;
        }

        // Listeners added here are removed in Hide; keeping Show and Hide paired stops handlers
        // piling up across repeated opens.
        Singleton<PlayerManager>.Instance.onEmojiData.AddListener(RefreshData);
        Singleton<PlayerManager>.Instance.onWingmanDataEvent.AddListener(Refresh131);
    }

    public override void Hide()
    {
        base.Hide();
        Utility.PanelTitleAnimation(m_TranPanelRect, -32, false);
        Singleton<PlayerManager>.Instance.onEmojiData.RemoveListener(RefreshData);
        Singleton<PlayerManager>.Instance.onWingmanDataEvent.RemoveListener(Refresh131);
    }

    public override void UpdateChild()
    {
        base.UpdateChild();
        // Counts each positive timer down by frame time and refreshes after every change; timers
        // at zero or below are left alone.
        for (int i = 0; i < PermanentTime.Count; i++)
        {
            if (PermanentTime[i] > 0)
            {
                PermanentTime[i] -= Time.deltaTime;
                RefreshWingMan();
            }
        }
    }

    IEnumerator WaitToFly(string id)
    {
        UnityEngine.Debug.Log(id);
        yield return null;
    }

    private void SetAnim()
    {
        // Resumes every animator at normal speed and restarts all listed effects.
        for (int i = 0; i < m_EffectAnimators.Length; i++)
        {
            m_EffectAnimators[i].speed = 1;
        }
        for (int j = 0; j < m_EffectParticles.Length; j++)
        {
            m_EffectParticles[j].Play();
        }
    }
}
