/*
 * Handles the shop panel's button callbacks, which hide or show child objects, clear award items
 * and play the click sound, plus two helpers that set the money type and open the coin panel.
 * Small state classes carry data into callbacks. BoxItemState.Select stores the chosen box id,
 * shows the item root, exchange button and tips, and starts WaitToFly. CardPreviewRoutine is a
 * hand-written coroutine: its first step dresses the preview under m_Tran6 and shows it, then
 * after a 0.05 second wait it freezes the effect animators and particles. AwardState reacts to an
 * award reply by hiding the exchange button, starting the fly animation, reporting analytics and
 * refreshing data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;

public partial class ShopPanel : UIControllerBase
{
    /// <summary>
    /// Hides the gold button and clears the award items. Unity's Destroy is deferred to the end of
    /// the frame, so childCount does not shrink during the loop and GetChild(i) with rising i
    /// reaches every child.
    /// </summary>
    void GoldButton()
    {
        m_TranGoldButton.gameObject.SetActive(false);
        for (int i = 0; i < m_TranAwardItems.childCount; i++)
            Destroy(m_TranAwardItems.GetChild(i).gameObject);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Has the same effect as GoldButton; only the order of the sound and the clearing differs.
    /// </summary>
    private void DiamondButton()
    {
        m_TranGoldButton.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        for (int i = 0; i < m_TranAwardItems.childCount; i++)
            Destroy(m_TranAwardItems.GetChild(i).gameObject);
    }

    /// <summary>
    /// Deactivating a child does not detach it, so childCount stays fixed and the index loop hides
    /// every child under the award rect.
    /// </summary>
    void LotteryButton()
    {
        m_TranAwardPanel.gameObject.SetActive(false);
        int i = 0;
        while (i < m_TranAwardRect.childCount)
        {
            m_TranAwardRect.GetChild(i).gameObject.SetActive(false);
            i++;
        }
    }

    void VipButton()
    {
        // The VIP button stays disabled until BoxItemState.Select enables it again.
        m_ButtonVip.enabled = false;
        m_TranSlot3.gameObject.SetActive(true);
        m_TranTopRect.gameObject.SetActive(true);
        SetVehicleList();
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    void OpenExchangeButton()
    {
        // Turns off the item root and tips that Select turned on, and hides the preview under
        // m_Tran6.
        m_TranItemRoot.gameObject.SetActive(false);
        m_Tran6.gameObject.SetActive(false);
        SetTipsActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    void OpenDiamondsButton()
    {
        // Unity's overloaded bool check is false for a destroyed object, so the preview is only
        // hidden and SetTipsActive only called while it still exists.
        if (m_Tran6.gameObject)
        {
            m_Tran6.gameObject.SetActive(false);
            SetTipsActive(false);
        }

        m_Transform0.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Uses the same existence guard as OpenDiamondsButton before hiding the preview and tips.
    /// </summary>
    void CloseVipButton()
    {
        if (m_Tran6.gameObject)
        {
            m_Tran6.gameObject.SetActive(false);
            SetTipsActive(false);
        }

        m_TranSlot3.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    private static void GoldPanel()
    {
        // The shared moneyType on the UIManager singleton is written first, so it is already set
        // when ShowUI runs; DiamondPanel differs only in the value.
        UIManager.Instance.moneyType = MoneyType.Gold;
        UIManager.ShowUI(UIInfo.CoinPanel, true);
    }

    private static void DiamondPanel()
    {
        UIManager.Instance.moneyType = MoneyType.Diamond;
        UIManager.ShowUI(UIInfo.CoinPanel, true);
    }

    /// <summary>
    /// SetSize only stores the value; ApplySize copies it to text.fontSize, so text must be
    /// assigned before ApplySize is called.
    /// </summary>
    private sealed class FontSizeState
    {
        internal int size;
        internal Text text;

        internal int GetSize()
        {
            return size;
        }

        internal void SetSize(int x)
        {
            size = x;
        }

        internal void ApplySize()
        {
            text.fontSize = size;
        }
    }

    /// <summary>
    /// One instance is shared by the BoxItemState objects, which read the box id list and the
    /// owning panel from it.
    /// </summary>
    private sealed class BoxListState
    {
        internal RepeatedField<string> boxList;
        internal ShopPanel panel;
    }

    private sealed class BoxItemState
    {
        /// <summary>
        /// Must be a valid position in boxes.boxList, because the RepeatedField indexer throws on
        /// an out-of-range index.
        /// </summary>
        internal int index;
        internal RandItemConfig randItemConfig;
        internal BoxListState boxes;

        internal void Select()
        {
            ShopPanel panel = boxes.panel;
            panel.m_SelectedBoxId = boxes.boxList[index];
            panel.m_ButtonVip.enabled = true;
            panel.m_TranItemRoot.gameObject.SetActive(true);
            panel.m_ButtonExchange.gameObject.SetActive(true);
            panel.SetTipsActive(true);
            // The coroutine runs on the panel, so its lifetime is tied to that MonoBehaviour.
            panel.StartCoroutine(panel.WaitToFly(panel.m_SelectedBoxId));
            panel.m_TextTitle0.text = randItemConfig.Name;
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
    }

    /// <summary>
    /// A two-step state machine. State 0 runs ShowCards, yields WaitForSeconds(0.05) and moves to
    /// state 1. State 1 runs StopEffects and ends. State -1 means finished.
    /// </summary>
    private sealed class CardPreviewRoutine : IEnumerator, IDisposable, IEnumerator<object>
    {
        internal MeshRenderer mainRenderer;
        internal Transform model;
        internal MeshRenderer modelRenderer;
        internal Animator modelAnimator;
        internal Animation modelAnimation;
        internal MeshRenderer dayRenderer;
        internal MeshRenderer lightRenderer;
        internal MeshRenderer wholeRenderer;
        internal MeshRenderer normalLightRenderer;
        internal MeshRenderer eyesRenderer;
        internal MeshRenderer stepRenderer;
        internal MeshRenderer earsRenderer;
        internal MeshRenderer backbeatRenderer;
        internal string id;
        internal ShopPanel panel;
        internal object current;
        internal bool disposed;
        internal int state;

        public bool MoveNext()
        {
            int previous = state;
            // The state is set to -1 before dispatch, so an exception in a step leaves the routine
            // finished instead of repeating that step.
            state = -1;
            switch (previous)
            {
                case 0:
                    ShowCards();
                    current = new WaitForSeconds(0.05f);
                    // If Dispose ran during ShowCards, the state stays -1 and the next MoveNext
                    // returns false without calling StopEffects.
                    if (!disposed)
                        state = 1;
                    return true;
                case 1:
                    StopEffects();
                    return false;
                default:
                    return false;
            }
        }

        private void ShowCards()
        {
            Transform root = panel.m_Tran6;
            // Each lookup expects the named child to exist; a missing one makes Find return null
            // and the following GetComponent call throws.
            mainRenderer = root.Find(Name.Ui.Element).GetComponent<MeshRenderer>();
            model = root.Find(Name.Ui.Extent);
            modelRenderer = model.GetComponent<MeshRenderer>();
            modelAnimator = modelRenderer.transform.GetComponent<Animator>();
            modelAnimation = modelRenderer.transform.GetComponent<Animation>();
            dayRenderer = root.Find(Name.Ui.Day).GetComponent<MeshRenderer>();
            lightRenderer = root.Find(Name.Ui.Light).GetComponent<MeshRenderer>();
            wholeRenderer = root.Find(Name.Ui.Whole).GetComponent<MeshRenderer>();
            normalLightRenderer = root.Find(Name.Ui.NormalLight).GetComponent<MeshRenderer>();
            eyesRenderer = dayRenderer.transform.Find(Name.Ui.Eyes).GetComponent<MeshRenderer>();
            stepRenderer = lightRenderer.transform.Find(Name.Ui.Step).GetComponent<MeshRenderer>();
            earsRenderer = wholeRenderer.transform.Find(Name.Ui.Ears).GetComponent<MeshRenderer>();
            backbeatRenderer = normalLightRenderer.transform.Find(Name.Ui.Backbeat).GetComponent<MeshRenderer>();

            // The selected id gets m_Material0 on the main and model renderers, m_Material1 on the
            // four outer renderers and m_Material2 on their nested children. Any other id gets
            // m_Material3 everywhere and turns on the model's Animator and Animation.
            if (id == Name.Ui.Selected)
            {
                mainRenderer.material = panel.m_Material0;
                for (int i = 0; i < modelRenderer.materials.Length; i++)
                    modelRenderer.materials[i].CopyPropertiesFromMaterial(panel.m_Material0);

                dayRenderer.material = panel.m_Material1;
                lightRenderer.material = panel.m_Material1;
                wholeRenderer.material = panel.m_Material1;
                normalLightRenderer.material = panel.m_Material1;
                eyesRenderer.material = panel.m_Material2;
                stepRenderer.material = panel.m_Material2;
                earsRenderer.material = panel.m_Material2;
                backbeatRenderer.material = panel.m_Material2;
            }
            else
            {
                mainRenderer.material = panel.m_Material3;
                for (int i = 0; i < modelRenderer.materials.Length; i++)
                    modelRenderer.materials[i].CopyPropertiesFromMaterial(panel.m_Material3);

                dayRenderer.material = panel.m_Material3;
                lightRenderer.material = panel.m_Material3;
                wholeRenderer.material = panel.m_Material3;
                normalLightRenderer.material = panel.m_Material3;
                eyesRenderer.material = panel.m_Material3;
                stepRenderer.material = panel.m_Material3;
                earsRenderer.material = panel.m_Material3;
                backbeatRenderer.material = panel.m_Material3;
                modelAnimator.enabled = true;
                modelAnimation.enabled = true;
            }

            panel.m_Tran6.gameObject.SetActive(true);
        }

        private void StopEffects()
        {
            for (int i = 0; i < panel.m_EffectAnimators.Length; i++)
                panel.m_EffectAnimators[i].speed = 0f;

            for (int i = 0; i < panel.m_EffectParticles.Length; i++)
                panel.m_EffectParticles[i].Stop();

            // For the selected id, model animation is switched off after the wait. For other ids
            // it stays on from ShowCards.
            if (id == Name.Ui.Selected)
            {
                modelAnimator.enabled = false;
                modelAnimation.enabled = false;
            }
        }

        object IEnumerator<object>.Current
        {
            get
            {
                return current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// After this call MoveNext returns false in every state, so Unity stops stepping the
        /// routine.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            state = -1;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
    }

    private sealed class AwardState
    {
        internal Dictionary<string, VehicleData> dictionaryVehicle;
        internal ShopPanel panel;

        /// <summary>
        /// Only Success and NotEnough are handled; any other error code is ignored.
        /// </summary>
        internal void OnAward(AckGetAward ack)
        {
            switch (ack.error_code)
            {
                case ItemError.Success:
                    // The exchange button is hidden before the fly coroutine starts, and
                    // RefreshData runs in the same frame, before that coroutine's later frames.
                    panel.m_ButtonExchange.gameObject.SetActive(false);
                    panel.StartCoroutine(panel.AwardGirlFlyToCar(ack.award_list, ack.diamond, ack.gold, dictionaryVehicle));
                    GameAnalytics.GetAward(ack.award_list);
                    panel.RefreshData();
                    break;
                case ItemError.NotEnough:
                    Debug.LogError(Name.Ui.Log);
                    break;
            }
        }
    }
}
