using DG.Tweening;
using UnityEngine;

/// <summary>
/// The controller on the root of every panel view. UIManager calls Create once after the view is
/// instantiated, then Show and Hide as the panel opens and closes; UpdateChild runs every frame
/// while the panel is active.
/// </summary>
public class UIControllerBase : MonoBehaviour
{
    [HideInInspector]
    public UIPanelData panelInfo;

    public virtual void Create()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides a panel that a newly opened one covers, then runs the callback.
    /// </summary>
    public virtual void PreHide(TweenCallback callback)
    {
        Hide();
        if (callback != null)
        {
            callback();
        }
    }

    public virtual void UpdateChild()
    {
    }

    private void Update()
    {
        UpdateChild();
    }
}
