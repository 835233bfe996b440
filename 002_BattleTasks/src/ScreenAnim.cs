/*
 * Cross-fades two stacked UI images through a sequence of sprites, paced by an AnimationCurve.
 * InitAnim loads the sprites, makes both images transparent and derives the time scale and
 * per-sprite step from the curve's last key. A coroutine then enables Update after a delay. Each
 * frame Update sets opposite alphas on the two images and, once the curve passes the next step,
 * loads the next sprite into the image that matches the index parity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenAnim : MonoBehaviour
{
    private Image Plane;
    private Image PlaneLogo;

    private bool ReadyToLoop;
    private bool firstKeyIsTransparent;


    private List<Sprite> AnimList = new List<Sprite>();

    private float TotalAnimTime;
    private float CurrentTime;
    private int SpriteIndex;

    [SerializeField]
    public AnimationCurve m_curve;  //播放的曲线，其中横坐标是时间（0-1），纵坐标是图片顺序[-1,1]

    private float keyTime;

    private float spriteChangeTime;

    private Color planeColor;
    private Color LogoColor;

    private float cur;
    private void Awake()
    {
        Plane = transform.Find(StringResources.Plane).GetComponent<Image>();
        PlaneLogo = transform.Find("PlaneLogo").GetComponent<Image>();
        // Keeps the logo drawn above Plane during the cross-fade.
        PlaneLogo.transform.SetAsLastSibling();
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (!ReadyToLoop)
        {
            return;
        }
        if (SpriteIndex > AnimList.Count)
        {
            return;
        }

        CurrentTime += Time.smoothDeltaTime;
        // Distance left to the next step, as a fraction of one step. For example, a last key value
        // of 4 with 4 sprites gives a step of 1, so at SpriteIndex 1 with the curve at 0.25, cur
        // is 0.75.
        cur = (spriteChangeTime * SpriteIndex - m_curve.Evaluate(CurrentTime * keyTime)) / spriteChangeTime;

        // Unless firstKeyIsTransparent is set, the image holding the current sprite stays fully
        // opaque for indices 0 and 1.
        if (!firstKeyIsTransparent && SpriteIndex <= 1)
        {
            cur = 0;
        }

        if (SpriteIndex % 2 == 0)
        {
            planeColor = new Color(1, 1, 1, cur);
            LogoColor = new Color(1, 1, 1, 1 - cur);
        }
        else if (SpriteIndex % 2 == 1)
        {
            planeColor = new Color(1, 1, 1, 1 - cur);
            LogoColor = new Color(1, 1, 1, cur);
        }
        Plane.color = planeColor;
        PlaneLogo.color = LogoColor;

        // Waits until the curve reaches the next step, unless the animation time is exceeded.
        if (m_curve.Evaluate(CurrentTime * keyTime) < spriteChangeTime * SpriteIndex && !(CurrentTime > TotalAnimTime))
        {
            return;
        }

        if (SpriteIndex < 1 && PlaneLogo.gameObject.activeSelf)
        {
            PlaneLogo.gameObject.SetActive(false);
        }
        else
        {
            PlaneLogo.gameObject.SetActive(true);
        }

        // Even indices go to Plane and odd ones to PlaneLogo, with the index wrapping over the
        // list.
        Sprite current = AnimList[SpriteIndex % AnimList.Count];
        if (SpriteIndex % 2 == 0)
        {
            Plane.overrideSprite = current;
        }
        else if (SpriteIndex % 2 == 1)
        {
            PlaneLogo.overrideSprite = current;
        }
        SpriteIndex++;

        // Restarts the curve time while SpriteIndex keeps counting.
        if (CurrentTime > TotalAnimTime)
        {
            CurrentTime = 0;
        }
    }

    public void InitAnim(string atlasPath, float animTime, int spriteNum, float delayTime = 0, bool firstKeyIsTransparent = false)
    {
        int i;
        Sprite sprite;
        Keyframe[] keys;
        float keyTotalTime;
        float Value;

        // Sprites load only on the first call, stopping at the first missing atlasPath + i.
        if (AnimList.Count == 0)
        {
            for (i = 0; i < spriteNum; i++)
            {
                sprite = UnityEngineExt.AtlasManager.LoadSprite(atlasPath + i);
                if (sprite == null)
                {
                    if (i < 1)
                    {
                        Debug.LogError("error AnimList.Count must >= 1");
                    }
                    break;
                }
                AnimList.Add(sprite);
            }
        }

        TotalAnimTime = animTime;//动画示意总时间
        this.firstKeyIsTransparent = firstKeyIsTransparent;

        Plane.color = new Color(1, 1, 1, 0);
        PlaneLogo.color = new Color(1, 1, 1, 0);

        if (AnimList.Count > 0)
        {
            Plane.overrideSprite = AnimList[0];
            PlaneLogo.overrideSprite = AnimList[0];
        }
        Plane.SetNativeSize();
        PlaneLogo.SetNativeSize();

        //动画曲线上总时间
        keys = m_curve.keys;

        keyTotalTime = keys[keys.Length - 1].time;

        //动画曲线上总值 （应该等于动画曲线上一共有多少张图，使用lerp函数，一般多用于0-1之间）
        Value = keys[keys.Length - 1].value;

        spriteChangeTime = Value / AnimList.Count;

        // Maps real seconds onto curve time, so a last key at time 1 with animTime 2 gives 0.5.
        keyTime = keyTotalTime / TotalAnimTime;

        StartCoroutine(WaintToReadyForSecondFrame(delayTime));
    }

    IEnumerator WaintToReadyForSecondFrame(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        ReadyToLoop = true;
        SpriteIndex = 0;
    }


}
