/*
 * Shows an overlay that fades in after a delay while its "LoopImage" child spins without end.
 * Awake builds a paused fade tween and starts the rotation, and Start replays that fade with a 0.5
 * s delay.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class UILockPanelVersionServer : MonoBehaviour
{
    private Transform _loopImage;
    private Tween _fadeInTween;

    public UILockPanelVersionServer()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        _loopImage = transform.Find("LoopImage");
        // Auto-kill is off so the tween still exists when Start calls Restart on it.
        _fadeInTween = GetComponent<CanvasGroup>().DOFade(1, 0.5f).SetAutoKill(false);
        _fadeInTween.Pause();
        // Incremental loops add another -30 degrees on z every 0.1 s, about 300 degrees per
        // second.
        _loopImage.DOLocalRotate(new Vector3(0, 0, -30), 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        _fadeInTween.SetDelay(0.5f).Restart();
    }
}
