/*
 * Shows a loading screen: a random tip that changes every five seconds or on click, and a slider
 * tweened to each progress value that UIManager.loadingProgress reports, with the panel hiding
 * itself once progress reaches 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
public class LoadingPanel : MonoBehaviour {
    Slider slider;
    Transform loadTip;//加载提示
    Text loadPro;//进度值
    float timer = 0;
    public void Awake() {

        slider = transform.Find("slider").GetComponent<Slider>();
        loadTip = transform.Find("LoadTip");
        loadPro = transform.Find("loadPro").GetComponent<Text>();
        loadTip.GetComponent<Button>().onClick.AddListener(ChangeTipAndPic);
    }
    public void OnEnable() {
        ChangeTipAndPic();
        UIManager.Instance.loadingProgress.AddListener(OnProgressUpdate);
    }

    public void OnDisable() {
        UIManager.Instance.loadingProgress.RemoveListener(OnProgressUpdate);
        // Unsubscribing and resetting here means the next time the panel is shown it starts from
        // 0%.
        slider.value = 0;
        loadPro.text = "0%";
    }

    public void Update() {
        timer += Time.deltaTime;
        if (timer - 5 >= 0) {
            ChangeTipAndPic();
            timer = 0;
        }
    }

    void OnProgressUpdate(float progress, float sec) {
        Debug.Log(progress + "-----------------这是进度");
        // Tweens over sec seconds, and UpdateValue refreshes the label each step, truncating, so
        // 0.456 shows "45%".
        slider.DOValue(progress, sec).OnUpdate(UpdateValue);
        if (progress == 1) {
            StartCoroutine(Delay(sec));
        }
    }
    IEnumerator Delay(float sec) {
        // Waits until the tween has finished, plus a small margin, so 100% is visible before
        // hiding.
        yield return new WaitForSeconds(sec + 0.1f);//进度值进度条显示100%
        gameObject.SetActive(false);

    }
    void ChangeTipAndPic() {
        string[] tipIds = ConfigManager.GetTipsIds();
        // The int overload excludes the max, so index stays within the array.
        int index = Random.Range(0, tipIds.Length);
        string str = ConfigManager.GetTipsConfig(tipIds[index]).Desc;
        loadTip.transform.Find("LoadTipText").GetComponent<Text>().text = str;
    }
    void UpdateValue() {
        loadPro.text = ((int)(slider.value * 100)) + "%";
    }


}
