/*
 * Single-button message popup: Create finds the confirm button and text under Content, GetInfo
 * sets the message and stores one action, and a click runs that action and then plays the Inside
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using System;

public class ErrorPopup : UIControllerBase
{
    private Button confirm;
    private Text textField;

    private Action callback;

    public ErrorPopup()
    {
    }

    public override void Create()
    {
        base.Create();

        confirm = transform.Find("Content/BtnConfirm").GetComponent<Button>();
        textField = transform.Find("Content/Text").GetComponent<Text>();

        confirm.onClick.AddListener(OnClickYes);
    }

    public void GetInfo(string str, Action action)
    {
        textField.text = str;
        callback = action;
    }

    private void OnClickYes(Action a)
    {
        a();
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OnClickYes()
    {
        OnClickYes(callback);
    }
}
