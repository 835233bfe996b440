/*
 * Queues medal-award notices for the local player and shows them one at a time as a sliding
 * banner. Create caches the child widgets, records the resting position and panel height, and
 * subscribes TipMedal to two new-medal events. TipMedal enqueues the config and activates the
 * panel. Each UpdateChild call either hides the panel on an empty queue or starts the Medal
 * coroutine for the head entry, unless an animation is still running.
 */
using System.Collections;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngineExt;

/// <summary>
/// 勋章获得提示
/// </summary>
public class MedalTipPanel : UIControllerBase
{
    /// <summary>
    /// 一个判断当前是否正在动画的Bool变量
    /// </summary>
    bool animationIsPlaying;                                                    
    /// <summary>
    /// 这是一个表示获得勋章的文字，只有一句，例如恭喜获得新的勋章
    /// </summary>
    Text setMedalTex;
    /// <summary>
    /// 这是一个表示获得具体哪个勋章的文字
    /// </summary>
    Text specificalMedalTex;
    /// <summary>
    /// 这是表示勋章的等级类型的图片
    /// </summary>
    Image flagImage;
    /// <summary>
    /// 一个存储要弹出来的勋章的队列
    /// </summary>
    List<MedalConfig> List;

    public MedalTipPanel()
    {
    }
    /// <summary>
    /// 创建
    /// </summary>
    public override void Create()
    {
        base.Create();

        flagImage = transform.Find("Flag").GetComponent<Image>();
        specificalMedalTex = transform.Find("GetTaskTxt").GetComponent<Text>();
        setMedalTex = transform.Find("Title").GetComponent<Text>();

        UIManager.SetPanelToPop(this.transform);

        // Resting position; Medal raises the panel by m_Height from here and then returns it.
        airborne = transform.localPosition;
        var rect = base.GetComponent<RectTransform>().rect;
        m_Height = rect.height;

        List = new List<MedalConfig>();
        animationIsPlaying = false;

        Singleton<BattleRoom>.Instance.onNewMedalEvent.AddListener(TipMedal);
        Singleton<PlayerManager>.Instance.onNewMedalEvent.AddListener(TipMedal);
    }
    /// <summary>
    /// 根据medal_id提示成就
    /// </summary>
    /// <param name="medal"></param>
    public void TipMedal(NtfNewMedal medal)
    {
        // Medals for other players are dropped, so only the local player's are queued.
        if (medal.playerID != Singleton<PlayerManager>.Instance.PlayerID)
            return;
        List.Add(ConfigManager.GetMedalConfig(medal.medal_id));
        gameObject.SetActive(true);
    }

    float m_Height;
    Vector3 airborne;

    /// <summary>
    /// 队列
    /// </summary>
    public override void UpdateChild()
    {
        base.UpdateChild();
        // The flag is set when Medal starts and cleared only in the return tween's OnComplete, so
        // only one coroutine runs at a time.
        if (animationIsPlaying)
            return;

        if (List.Count == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(Medal(List[0]));
        }
    }

    /// <summary>
    /// 勋章获得队列
    /// </summary>
    IEnumerator Medal(MedalConfig medalConfig)
    {
        animationIsPlaying = true;

        // Removing the entry before yielding stops the next UpdateChild from starting the same
        // medal again.
        List.Remove(medalConfig);

        flagImage.overrideSprite = medalConfig.Icon.LoadSprite();

        string Str = string.Empty;

        if (StringManager.Language != "CHT")
        {
            Str = medalConfig.ShowName;
        }
        else
        {
            // For CHT each character gets a trailing space, so a three-character name becomes six
            // characters.
            char[] charArray = medalConfig.ShowName.ToCharArray();

            for (int i = 0; i < charArray.Length; i++)
            {
                Str += charArray[i]+" ";
            }
        }
        specificalMedalTex.text = Str;

        transform.DOLocalMoveY(airborne.y+m_Height, 0.5f, false).SetEase(Ease.InOutCubic);

        // The 0.5s rise runs during this wait, so the banner stays up for about 2s before its 0.5s
        // descent.
        yield return new WaitForSeconds(2.5f);

        transform.DOLocalMoveY(airborne.y, 0.5f, false).SetEase(Ease.InOutCubic).
            OnComplete(()=>animationIsPlaying = false);
    }

    public override void Hide()
    {
        base.Hide();
        // These remove the listeners added in Create, so no new medals are queued after Hide.
        Singleton<BattleRoom>.Instance.onNewMedalEvent.RemoveListener(TipMedal);
        Singleton<PlayerManager>.Instance.onNewMedalEvent.RemoveListener(TipMedal);
    }
}
