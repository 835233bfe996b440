/*
 * Two-button confirmation popup. Create finds the buttons, their images and the message text under
 * Content, and preloads two button sprites. GetInfo then sets the message, stores one action per
 * button and chooses which sprite each button shows. A click on either button closes the panel
 * through UIManager, runs the action stored for that button if it is not null, and plays the
 * Inside sound. GetInfo must come after Create, because it writes to the components that Create
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using System;

public class ChoosePopup : UIControllerBase
{
    private Button cancel;
    private Button confirm;
    private Text textField;

    private Action callback;
    private Action refuseCallback;

    private Image imgCancel;
    private Image imgConfirm;

    private Sprite _confirmSprite;
    private Sprite _cancelSprite;

    public ChoosePopup()
    {
    }

    public override void Create()
    {
        base.Create();

        cancel = transform.Find("Content/BtnCancel").GetComponent<Button>();
        imgCancel = cancel.GetComponent<Image>();
        confirm = transform.Find("Content/BtnConfirm").GetComponent<Button>();
        imgConfirm = confirm.GetComponent<Image>();
        textField = transform.Find("Content/Text").GetComponent<Text>();

        cancel.onClick.AddListener(OnClickYes);
        confirm.onClick.AddListener(OnClickNo);

        _confirmSprite = AtlasManager.LoadSprite("Atlas/CommonAtlas/BtnPurpleS");
        _cancelSprite = AtlasManager.LoadSprite("Atlas/CommonAtlas/BtnGreenS");
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// When changeBtnColor is true the two sprites swap buttons. Both branches set overrideSprite
    /// on both images, so a reused popup never keeps the colours from the previous call.
    /// </summary>
    public void GetInfo(string str, Action action, Action refuseAction, bool changeBtnColor = false)
    {
        if(changeBtnColor)
        {
            imgCancel.overrideSprite = _confirmSprite;
            imgConfirm.overrideSprite = _cancelSprite;
        }
        else
        {
            imgCancel.overrideSprite = _cancelSprite;
            imgConfirm.overrideSprite = _confirmSprite;
        }
        callback = action;
        refuseCallback = refuseAction;
        textField.text = str;
    }

    /// <summary>
    /// This is the shared body for the click paths. The parameterless overloads at the end pass in
    /// the stored action, because onClick listeners take no arguments.
    /// </summary>
    private void OnClickYes(Action a)
    {
        UIManager.CloseUI(panelInfo);
        if(a != null)
        {
            a();
        }

        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OnClickNo(Action a)
    {
        UIManager.CloseUI(panelInfo);
        if(a != null)
        {
            a();
        }

        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OnClickYes()
    {
        OnClickYes(callback);
    }

    private void OnClickNo()
    {
        OnClickNo(refuseCallback);
    }
}
