/*
 * Shows short floating text messages. Awake loads the Popup_Hint prefab once. Each Hint call
 * clones it under this object, sets its text, fades its CanvasGroup from 1 to 0 over _fadeTime,
 * then destroys the clone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using DG.Tweening;

public class HintPopup : MonoBehaviour
{
    private GameObject sample;
    private Tween tween;
    float _delay = 1.5f;
    float _fadeTime = 1f;

    private void Awake()
    {
        sample = AssetManager.Load(ResourcePath.UIItemPath + "Popup_Hint") as GameObject;
    }

    public void Hint(string text)
    {
        GameObject go;

        go = UnityEngine.Object.Instantiate(sample);
        go.transform.SetParent(transform, false);
        go.transform.Find("BG/Text").GetComponent<Text>().text = text;
        go.GetComponent<CanvasGroup>().DORestart();
        go.GetComponent<CanvasGroup>().alpha = 1;
        go.GetComponent<CanvasGroup>().DOFade(0, _fadeTime).SetEase(Ease.InExpo).OnComplete(delegate ()
        {
            Destroy(go);
        });
    }
}
