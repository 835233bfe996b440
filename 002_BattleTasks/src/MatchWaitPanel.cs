/*
 * Drives a matchmaking wait screen. Show resets both timers, hides the stop button and starts a
 * coroutine that turns the rotater 30 degrees about every 0.1 seconds. Update adds frame time to
 * the elapsed-wait text each frame and reveals the stop button once it has been hidden for more
 * than 4 seconds. Pressing stop asks PlayerManager to stop matching for the stored mode id and
 * plays a sound.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MatchWaitPanel : UIControllerBase
{
    //文字进度显示时间（无所谓）
    float waitTimeTotal = 0;
    Button btn_StopMatch;
    Transform rotater;
    Text txt_TimeWait;
    string tmpNickName = "";
    /// <summary>
    /// Mode id handed to StopMatch when the stop button is pressed.
    /// </summary>
    long tmpModeID;

    //蛰伏时间 
    readonly float sleepTime = 4.0f;
    float currStayTime = 0.0f;

    public override void Create()
    {
        base.Create();
        rotater = transform.Find("rotater");
        txt_TimeWait = transform.Find("TxtTimeWait").GetComponent<Text>();
        btn_StopMatch = transform.Find("btnStopMatch").GetComponent<Button>();
        btn_StopMatch.onClick.AddListener(OnStopMatch);
    }

    public override void Show()
    {
        base.Show();
        StartCoroutine(RotatorIEnum());
        waitTimeTotal = 0;
        currStayTime = 0;
        // Hiding the button here restarts Update's 4 second delay on every Show.
        btn_StopMatch.gameObject.SetActive(false);
    }

    //隐藏界面
    public override void Hide()
    {
        base.Hide();
    }

    void Update()
    {
        if (gameObject.activeSelf)
        {
            if (!btn_StopMatch.gameObject.activeSelf)
            {
                // At a steady 60 fps each frame adds about 0.0167, so the button appears after
                // roughly 241 frames.
                currStayTime += Time.smoothDeltaTime;
                if (currStayTime > sleepTime)
                {
                    btn_StopMatch.gameObject.SetActive(true);
                    currStayTime = 0;
                }
            }
        }
        waitTimeTotal += Time.smoothDeltaTime;
        // Elapsed time is formatted by GetTimeStr and coloured yellow after the fixed prefix.
        txt_TimeWait.text = "已等待 " + Utility.ColorText(Palette.Yellow_Common, Utility.GetTimeStr(waitTimeTotal, true, true));
    }

    IEnumerator RotatorIEnum()
    {
        float rotateTime = 0;
        while (true)
        {
            rotateTime += Time.smoothDeltaTime;
            // Steps of 30 degrees give a full turn every 12 steps, so about 1.2 seconds or a
            // little more per revolution.
            if (rotateTime > 0.1f)
            {
                Vector3 angles = rotater.localEulerAngles;
                angles.z += 30;
                rotater.localEulerAngles = angles;
                rotateTime = 0;
            }
            yield return 0;
        }
    }
    #region MatchWaiting
    public void GetTeamMatch()
    {
    }

    //停止匹配按钮事件
    void OnStopMatch()
    {
        Singleton<PlayerManager>.Instance.StopMatch(tmpModeID);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
    #endregion
}
