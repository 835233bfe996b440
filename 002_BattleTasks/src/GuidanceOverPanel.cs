/*
 * Shows the panel that ends the guidance, reveals its text after one second, and on a button click
 * (or a panel click once the text is visible) plays a sound and loads the main scene. Players
 * whose flags do not yet mark guidance as done first tell the server it is finished and report the
 * level to analytics.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using Protocols;
using UnityEngine.EventSystems;

public class GuidanceOverPanel : UIControllerBase, IPointerClickHandler
{
    Button gotoMainBtn;
    Text textPanel;

    public override void Create()
    {
        // The coroutine runs up to its first yield here, before textPanel is assigned below. It
        // only reads textPanel after the one-second wait, by which time Create has set it.
        StartCoroutine(ShowTextPanel());
        base.Create();
        textPanel = transform.Find("Text").GetComponent<Text>();
        gotoMainBtn = transform.Find("GotoMain").GetComponent<Button>();
        gotoMainBtn.onClick.AddListener(OnClick);
        textPanel.gameObject.SetActive(false);
        Aircraft.Self.OverloadFactor = 1;
    }

    IEnumerator ShowTextPanel()
    {
        yield return new WaitForSeconds(1f);
        textPanel.gameObject.SetActive(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on the panel do nothing during the first second, while the text is still hidden.
        if (textPanel.gameObject.activeSelf)
        {
            OnClick();
        }
    }


    void OnClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // This bitmask test is true only when every bit of PlayerState.Guided is set in the flags,
        // and such players skip the server call.
        if ((Singleton<PlayerManager>.Instance.PlayerData.flags & (long)PlayerState.Guided) == (long)PlayerState.Guided)
        {
            MySceneManager.Instance.LoadScene(SceneType.Main);
            return;
        }

        var requestBody = new ReqAckGuidance();
        requestBody.guidance_finshed = true;

        // The scene change waits for the server reply, and analytics records the current campaign
        // ID as finished.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqAckGuidance, ReqAckGuidance>(requestBody, (rsp) =>
        {
            GameAnalytics.FinishLevel(MySceneManager.Instance.m_campaignConfig.ID, true);
            MySceneManager.Instance.LoadScene(SceneType.Main);
        }, 5f);
    }
}
