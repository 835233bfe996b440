/*
 * Shows a short text hint on the "Root" child and then fades it out. When the fade finishes, the
 * whole GameObject is destroyed, so each instance displays one hint.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using DG.Tweening;

public class VersionServerHint : MonoBehaviour
{
    private Transform _root;
    private Tween _tween;
    private float _stayTime = 1.5f;
    private float _fadeTime = 0.5f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        _root = transform.Find("Root");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hint(string text)
    {
        _root.transform.Find("Text").GetComponent<Text>().text = text;
        _root.GetComponent<CanvasGroup>().DORestart(false);
        // Setting alpha to 1 makes every hint start fully visible before the new fade.
        _root.GetComponent<CanvasGroup>().alpha = 1;

        // With InExpo the alpha stays close to 1 for most of the 0.5 s and then drops quickly.
        // OnComplete then destroys the object.
        _root.GetComponent<CanvasGroup>().DOFade(0, _fadeTime).SetEase(Ease.InExpo).OnComplete(DestroyCurrentWindow);
    }

    private void DestroyCurrentWindow()
    {
        Destroy(gameObject);
    }
}
