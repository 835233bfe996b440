/*
 * Runs a two-button confirm popup whose text and callbacks come from GetInfo. Awake caches the
 * children "OkBtn", "CloseBtn" and "InfoText", sets the button labels and loads a red and a green
 * sprite. GetInfo needs those cached references, so it has to run after Awake. OK runs its
 * callback and leaves the popup open; refuse runs its callback and then destroys the popup's
 * GameObject.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

public class VersionHintPopup : MonoBehaviour
{
    private Button _okBtn;
    private Button _refuseBtn;
    private Text _infoText;
    private Action _okCb;
    private Action _refuseCb;
    private Image _okBtnImg;
    private Image _refuseBtnImg;
    private Sprite _redBtn;
    private Sprite _greenBtn;

    public VersionHintPopup()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        _okBtn = transform.Find("OkBtn").GetComponent<Button>();
        _okBtnImg = _okBtn.GetComponent<Image>();
        _refuseBtn = transform.Find("CloseBtn").GetComponent<Button>();
        _refuseBtnImg = _refuseBtn.GetComponent<Image>();
        _infoText = transform.Find("InfoText").GetComponent<Text>();
        // Both listeners read the callback fields when clicked, so a later GetInfo call replaces
        // what the buttons do.
        _okBtn.onClick.AddListener(OkFunc);
        _refuseBtn.onClick.AddListener(RefuseFunc);
        _okBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("UPDATE");
        _refuseBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("UPDATE_CANCEL");

        // These sprites are used only as overrideSprite in GetInfo.
        _redBtn = Resources.Load<Sprite>("Picture/StoreImage/RedBtn");
        _greenBtn = Resources.Load<Sprite>("Picture/StoreImage/GreenBtn");

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetInfo(string str, Action action, Action refuseAction, bool changeBtnColor = false)
    {
        _infoText.text = str;
        _okCb = action;
        _refuseCb = refuseAction;
        if (changeBtnColor)
        {
            _okBtnImg.overrideSprite = _redBtn;
            _refuseBtnImg.overrideSprite = _greenBtn;
        }
        else
        {
            _okBtnImg.overrideSprite = _greenBtn;
            _refuseBtnImg.overrideSprite = _redBtn;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoActionIfActionNotNull(Action a)
    {
        if (a != null)
        {
            a();
        }
    }

    /// <summary>
    /// The callback runs before Destroy is called, and Unity removes the object only after the
    /// current frame's update.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DestroyCurrentWindow(Action a)
    {
        if (a != null)
        {
            a();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The popup stays open, so OK can be pressed more than once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OkFunc()
    {
        DoActionIfActionNotNull(_okCb);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefuseFunc()
    {
        DestroyCurrentWindow(_refuseCb);
    }
}
