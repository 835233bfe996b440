/*
 * Loading screen that animates a progress bar and percentage from load-progress events, shows a
 * map name or map background, and swaps in a random tip every five seconds or when the tip is
 * tapped. OnEnable resets the display and subscribes OnLoadProgress, and OnDisable unsubscribes.
 * When progress reaches 1, a coroutine waits, destroys the scene manager's planet object if one
 * exists, and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingPanelForPve : MonoBehaviour
{
    Slider m_slider;
    Transform m_tips;
    Text m_text, m_mapName;
    /// <summary>
    /// Tweened in step with the slider so the percentage text follows the same curve as the bar.
    /// </summary>
    float m_virtualTime = 0;
    /// <summary>
    /// Seconds since the last tip change; OnEnable does not reset it.
    /// </summary>
    float m_time=0;
    Image mapImage;

    public void Awake()
    {
        m_slider = transform.Find("SliderLoadRate").GetComponent<Slider>();
        m_tips = transform.Find("Tips");
        m_text = transform.Find("Text").GetComponent<Text>();
        m_mapName = transform.Find("mapName").GetComponent<Text>();
        m_tips.GetComponent<Button>().onClick.AddListener(TipsClick);
        mapImage = transform.Find("mapImage").GetComponent<Image>();
  
    }
    public void OnEnable()
    {
        // Shows a fresh tip at once instead of whatever was left from the previous load.
        TipsClick();
        m_slider.value = 0;
        m_virtualTime = 0;
        m_text.text = "Loading";
        m_mapName.text = string.Empty;

        // Paired with RemoveListener in OnDisable, so enabling the panel again does not add a
        // second subscription.
        UIManager.Instance.loadingProgress.AddListener(OnLoadProgress);

        if (SingletonTemplate<MySceneManager>.Inst().m_lastType == SceneType.Main || SingletonTemplate<MySceneManager>.Inst().m_lastType == SceneType.Login)
        {
            m_slider.gameObject.SetActive(true);
            m_text.gameObject.SetActive(true);

            Font font = AssetManager.Load<Font>("font/panel/KeaniaOne-Regular.ttf");
            m_mapName.font = font;
            m_mapName.text = ConfigManager.GetMapConfig(SingletonTemplate<MySceneManager>.Instance.mapID).ShowName;
        }
        else
        {
            m_text.gameObject.SetActive(false);
            m_slider.gameObject.SetActive(false);

            //临时处理
            if (!string.IsNullOrEmpty(SingletonTemplate<MySceneManager>.Instance.mapID))
            {
                var mapConfig = ConfigManager.GetMapConfig(SingletonTemplate<MySceneManager>.Instance.mapID);
                if (mapConfig != null)
                {
                    mapImage.overrideSprite = AssetManager.Load<Sprite>(mapConfig.PlanetBackground);
                }
                mapImage.gameObject.SetActive(true);
            }
        }
    }
    public void OnDisable()
    {
        UIManager.Instance.loadingProgress.RemoveListener(OnLoadProgress);
        mapImage.gameObject.SetActive(false);
    }
    public void Update()
    {
        m_time += Time.deltaTime;
        // Returns until five seconds have built up; at 60 fps that is about 300 frames per tip.
        if (m_time - 5f < 0)
        {
            return;
        }
        TipsClick();
        m_time = 0;
    }
    void OnLoadProgress(float progress, float time)
    {
        Debug.Log(progress + "___");
        m_slider.DOValue(progress, time);
        // SetProgressText runs on each tween step; 0.437 shows "43%" because the int cast
        // truncates.
        DOTween.To(() => m_virtualTime, x => m_virtualTime = x, progress, time).OnUpdate(SetProgressText);
        if (progress == 1)
        {
            // Going from Battle to Main hides the panel without waiting; other paths wait for the
            // tween so the bar is seen to fill.
            if (SingletonTemplate<MySceneManager>.Instance.m_lastType == SceneType.Battle && SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Main)
            {
                StartCoroutine(SetInActive(0));
            }
            else
            {
                StartCoroutine(SetInActive(time));
            }
        }
    }
    IEnumerator SetInActive(float waitTime)
    {
        yield return new WaitForSeconds(waitTime + 0.1f);
        if (SingletonTemplate<MySceneManager>.Instance.m_planetGameobject)
        {
            Destroy(SingletonTemplate<MySceneManager>.Instance.m_planetGameobject);
        }
        // Deactivating triggers OnDisable, which unsubscribes and hides mapImage.
        this.gameObject.SetActive(false);
    }

    void TipsClick()
    {
        var tips = ConfigManager.GetTipsIds();
        // The int overload excludes the upper bound, so id stays within 0 to Length-1.
        var id = Random.Range(0, tips.Length);

        var desc = ConfigManager.GetTipsConfig(tips[id]).Desc;
        m_tips.Find("Text").GetComponent<Text>().text = desc;
    }

    void SetProgressText()
    {
        m_text.text = ((int)(m_virtualTime * 100)) + "%";
    }
}
