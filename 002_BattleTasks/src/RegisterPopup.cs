/*
 * Drives a sign-up popup. Create finds the child controls and wires their UI events once. Show and
 * Hide attach and detach the ServerConnectManager result handlers for each time the popup is open,
 * and Hide also resets the form. Submitting checks the ID, password and confirmation locally, then
 * calls ServerConnectManager.Login with a GameQuickLogin mode chosen from platform_uid, which
 * GetInfo fills from a '|'-separated string. Server replies come back through the attached events
 * and set error text on a field label, except a successful account upgrade, which closes the
 * popup.
 */
using System;
using Protocols;
using SharpServer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Sign-up popup. Each field clears its own error label while typing and checks its value when
/// editing ends, and server replies from ServerConnectManager write their error next to the matching field.
/// </summary>
public class RegisterPopup : UIControllerBase
{
    /// <summary>
    /// Root transform that every Find in Create searches under.
    /// </summary>
    private Transform view;
    /// <summary>
    /// Each InputField below is paired with the Text after it, which holds that field's error
    /// message; an empty text means no error is shown.
    /// </summary>
    private Button btn_Regist;
    private InputField uid_Enter;
    private Text uid_Text;
    private InputField pw_Enter;
    private Text pw_Text;
    private InputField check_pw_Enter;
    private Text check_pw_Text;
    private InputField affiliate_Enter;
    private Text affiliate_Text;
    private Button btn_Close;
    private InputField email_Enter;
    private Text email_Text;
    private InputField email_Pw_Enter;
    private Text email_Pw_Text;
    private InputField email_Check_Pw_Enter;
    private Text email_Check_Pw_Text;
    private Toggle btn_Agreement;
    private Button popup_Agreement;

    // Sent as the register request's personName, which takes no null; GetInfo may not reach it.
    private string nickname = string.Empty;
    private string affiliate;
    /// <summary>
    /// Third '|'-separated part from GetInfo; SendRegister compares it to pick the login mode.
    /// </summary>
    private string platform_uid;

    /// <summary>
    /// Resolves every control from a child path returned by
    /// Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV. Each path must match a child under this
    /// transform, or GetComponent is called on null and throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Create()
    {
        base.Create();
        view = transform;
        uid_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83394)).GetComponent<InputField>();
        uid_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83430)).GetComponent<Text>();
        pw_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83566)).GetComponent<InputField>();
        pw_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83608)).GetComponent<Text>();
        check_pw_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83648)).GetComponent<InputField>();
        check_pw_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83704)).GetComponent<Text>();
        affiliate_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83464)).GetComponent<InputField>();
        affiliate_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83516)).GetComponent<Text>();
        email_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(84904)).GetComponent<InputField>();
        email_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(84938)).GetComponent<Text>();
        email_Pw_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(84970)).GetComponent<InputField>();
        email_Pw_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85012)).GetComponent<Text>();
        email_Check_Pw_Enter = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85052)).GetComponent<InputField>();
        email_Check_Pw_Text = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85106)).GetComponent<Text>();
        btn_Agreement = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85158)).GetComponent<Toggle>();
        btn_Close = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(84882)).GetComponent<Button>();
        popup_Agreement = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85196)).GetComponent<Button>();
        btn_Regist = view.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83758)).GetComponent<Button>();
        // Runs last because it dereferences every field assigned above. UI listeners are added
        // only here, not in Show, so Hide never removes them, and a second call to Create would
        // add each one again.
        AddListeners();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Show()
    {
        base.Show();
        // These listeners are on the shared ServerConnectManager singleton. Each one added here must be
        // removed in Hide, or reopening the popup will stack duplicate handlers that fire once per
        // stacked copy.
        SingletonTemplate<ServerConnectManager>.Instance.OnAccountEvent.AddListener(GetRegisterErrorCode);
        SingletonTemplate<ServerConnectManager>.Instance.OnUpgradeEvent.AddListener(HandlePreAccountUpgrade);
        SingletonTemplate<ServerConnectManager>.Instance.OnRegisterEvent.AddListener(HandlePreRegister);
        SingletonTemplate<ServerConnectManager>.Instance.OnAccountUpgradeEvent.AddListener(HandleAccountUpgrade);
        SingletonTemplate<ServerConnectManager>.Instance.OnVerifyCodeEvent.AddListener(HandleVerifyCodeError);
    }

    /// <summary>
    /// Removal works because a method group on this same instance compares equal to the delegate
    /// added in Show. The order of removal does not need to match the order of adding.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Hide()
    {
        base.Hide();
        SingletonTemplate<ServerConnectManager>.Instance.OnAccountEvent.RemoveListener(GetRegisterErrorCode);
        SingletonTemplate<ServerConnectManager>.Instance.OnAccountUpgradeEvent.RemoveListener(HandleAccountUpgrade);
        SingletonTemplate<ServerConnectManager>.Instance.OnUpgradeEvent.RemoveListener(HandlePreAccountUpgrade);
        SingletonTemplate<ServerConnectManager>.Instance.OnRegisterEvent.RemoveListener(HandlePreRegister);
        SingletonTemplate<ServerConnectManager>.Instance.OnVerifyCodeEvent.RemoveListener(HandleVerifyCodeError);
        // Runs after the server listeners are gone. Setting each InputField's text raises its
        // onValueChanged, so the label-clearing handlers also fire. Turning the toggle off raises
        // OnAgreementChanged when it was on, which disables the agreement button.
        ClearInputs();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ClearInputs()
    {
        uid_Enter.text = string.Empty;
        uid_Text.text = string.Empty;
        pw_Enter.text = string.Empty;
        pw_Text.text = string.Empty;
        check_pw_Enter.text = string.Empty;
        check_pw_Text.text = string.Empty;
        affiliate_Enter.text = string.Empty;
        affiliate_Text.text = string.Empty;
        email_Enter.text = string.Empty;
        email_Text.text = string.Empty;
        email_Pw_Enter.text = string.Empty;
        email_Pw_Text.text = string.Empty;
        btn_Agreement.isOn = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AddListeners()
    {
        btn_Regist.onClick.AddListener(OnRegistClick);
        btn_Close.onClick.AddListener(OnCloseClick);
        popup_Agreement.onClick.AddListener(OnSubmitClick);
        uid_Enter.onEndEdit.AddListener(OnUidEndEdit);
        uid_Enter.onValueChanged.AddListener(OnUidChanged);
        check_pw_Enter.onEndEdit.AddListener(OnCheckPasswordEndEdit);
        check_pw_Enter.onValueChanged.AddListener(OnCheckPasswordChanged);
        pw_Enter.onEndEdit.AddListener(OnPasswordEndEdit);
        pw_Enter.onValueChanged.AddListener(OnPasswordChanged);
        btn_Agreement.onValueChanged.AddListener(OnAgreementChanged);
        email_Enter.onEndEdit.AddListener(OnEmailEndEdit);
        email_Enter.onValueChanged.AddListener(OnEmailChanged);
        email_Pw_Enter.onEndEdit.AddListener(OnEmailPasswordEndEdit);
        email_Pw_Enter.onValueChanged.AddListener(OnEmailPasswordChanged);
        affiliate_Enter.onValueChanged.AddListener(OnAffiliateChanged);
    }

    /// <summary>
    /// Reads every input at call time. The e-mail password text becomes the last Login argument,
    /// and nickname stays empty unless GetInfo has run. The two branches differ only in mode:
    /// RegisterUpgrade when platform_uid equals the looked-up string, FillAccountRegister
    /// otherwise.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SendRegister()
    {
        string account = uid_Enter.text;
        string password = pw_Enter.text;
        AccountType type = AccountType.Normal;
        string emailPassword = email_Pw_Enter.text;

        // platform_uid is only assigned in GetInfo. Until GetInfo runs it is null, so the plain
        // register-and-login branch is taken; the platform branch registers and upgrades the guest account.
        if (platform_uid == Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85222))
        {
            SingletonTemplate<ServerConnectManager>.Instance.Login(PlayerPrefData.Ip, account, password, type, ServerConnectManager.GameQuickLogin.RegisterUpgrade, default(TemplateEnum), string.Empty, nickname, emailPassword);
        }
        else
        {
            SingletonTemplate<ServerConnectManager>.Instance.Login(PlayerPrefData.Ip, account, password, type, ServerConnectManager.GameQuickLogin.FillAccountRegister, default(TemplateEnum), string.Empty, nickname, emailPassword);
        }
    }

    /// <summary>
    /// Only AccountError.Exist is shown, on the ID label; any other code in the acknowledgement
    /// leaves all labels as they are.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandlePreRegister(AckPreRegister ack)
    {
        if (ack.error_code == AccountError.Exist)
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85228);
        }
    }

    /// <summary>
    /// Maps a server account error onto one field label. The ID label shows existing and illegal
    /// names, using the same message key as the local format check. Codes without a case are
    /// ignored.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void GetRegisterErrorCode(AccountError accountError)
    {
        switch (accountError)
        {
            case AccountError.Exist:
                uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85228);
                break;
            case AccountError.NickIllegal:
                uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83878);
                break;
            // AccountIllegal is written to the affiliate label, not the ID label.
            case AccountError.AccountIllegal:
                affiliate_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83820);
                break;
            // Both password and verify-code errors land on the e-mail password label, the field
            // whose text SendRegister passes as the last Login argument.
            case AccountError.PasswordIllegal:
                email_Pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85244);
                break;
            case AccountError.VerifyCodeNotEqual:
                email_Pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85264);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reports only VerifyCodeError.AccountExist, with the same message key the other
    /// already-exists handlers use; other values are ignored.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandleVerifyCodeError(VerifyCodeError error)
    {
        if (error == VerifyCodeError.AccountExist)
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85228);
        }
    }

    /// <summary>
    /// Success closes the popup through UIManager.CloseUI with this controller's panelInfo.
    /// NicknameExist is reported on the ID label, and other codes change nothing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandleAccountUpgrade(AckAccountUpgrade ack)
    {
        if (ack.error_code == AccountUpgradeError.Success)
        {
            UIManager.CloseUI(panelInfo, null);
        }
        else if (ack.error_code == AccountUpgradeError.NicknameExist)
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85228);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandlePreAccountUpgrade(AckPreAccountUpgrade ack)
    {
        if (ack.error_code == AccountUpgradeError.NicknameExist)
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85228);
        }
    }

    /// <summary>
    /// Expects at least three '|'-separated parts. For "a|b|c", affiliate is "a", nickname is "b"
    /// and platform_uid is "c", and any further parts are ignored. For "a|b", affiliate and
    /// nickname are set, then output[2] throws IndexOutOfRangeException and platform_uid keeps its
    /// old value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void GetInfo(string text)
    {
        string[] output = text.Split(new char[]
        {
            '|'
        });
        affiliate = output[0];
        nickname = output[1];
        platform_uid = output[2];
        Debug.Log(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85284) + output[1]);
    }

    /// <summary>
    /// The toggle gates popup_Agreement, the button wired to OnSubmitClick, so the fully checked
    /// submission is only reachable while the toggle is on. btn_Regist is not gated by it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnAgreementChanged(bool isOn)
    {
        popup_Agreement.interactable = isOn;
    }

    /// <summary>
    /// Each field works the same way. The end-of-edit handler sets an error when focus leaves the
    /// field, and the matching Changed handler clears the label at the next keystroke. Server
    /// errors written to the same label are cleared that way too.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnUidEndEdit(string text)
    {
        if (!SingletonTemplate<ServerConnectManager>.Instance.CheckaccountFormat(text))
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83878);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnUidChanged(string text)
    {
        uid_Text.text = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnAffiliateChanged(string text)
    {
        affiliate_Text.text = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPasswordEndEdit(string text)
    {
        if (!SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(text))
        {
            pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(74754);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPasswordChanged(string text)
    {
        pw_Text.text = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCheckPasswordChanged(string text)
    {
        check_pw_Text.text = string.Empty;
    }

    /// <summary>
    /// Compares against the password as it stands when the confirmation loses focus. Editing the
    /// password afterwards does not recheck this field, but OnSubmitClick compares the two again.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCheckPasswordEndEdit(string text)
    {
        if (text != pw_Enter.text)
        {
            check_pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83900);
        }
    }

    /// <summary>
    /// The result only sets the label; nothing here or in the submit path blocks a request on a
    /// failed e-mail check.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailEndEdit(string text)
    {
        if (!SingletonTemplate<ServerConnectManager>.Instance.CheckEmail(text))
        {
            email_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85298);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailChanged(string text)
    {
        email_Text.text = string.Empty;
    }

    /// <summary>
    /// Uses the same AssertNonItemLegality rule as the main password, but with its own message key.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailPasswordEndEdit(string text)
    {
        if (!SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(text))
        {
            email_Pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85318);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailPasswordChanged(string text)
    {
        email_Pw_Text.text = string.Empty;
    }

    /// <summary>
    /// All three checks are evaluated before branching, so one click can mark every failing field
    /// at once.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSubmitClick()
    {
        bool checkAccount = SingletonTemplate<ServerConnectManager>.Instance.CheckaccountFormat(uid_Enter.text);
        bool checkPassWord = SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(pw_Enter.text);
        bool samePassWord = pw_Enter.text == check_pw_Enter.text;

        // Only the ID, password and confirmation are checked before sending. The e-mail password goes
        // to the server as typed, as the verification code; the register request has no e-mail or affiliate field.
        if (checkAccount && checkPassWord && samePassWord)
        {
            SendRegister();
        }
        else
        {
            // Example: the ID passes, the password fails AssertNonItemLegality and the
            // confirmation differs. The password and confirmation labels get messages, and the ID
            // label keeps whatever it showed.
            if (!checkAccount)
            {
                uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83878);
            }
            if (!checkPassWord)
            {
                pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(74754);
            }
            if (!samePassWord)
            {
                check_pw_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83900);
            }
        }
        // The click sound plays whether or not the request was sent.
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Checks only the ID format. It sends the current password with an empty last argument and
    /// always uses FillAccountRegister, whatever platform_uid holds. The sound plays on both paths.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnRegistClick()
    {
        if (!SingletonTemplate<ServerConnectManager>.Instance.CheckaccountFormat(uid_Enter.text))
        {
            uid_Text.text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(83878);
        }
        else
        {
            SingletonTemplate<ServerConnectManager>.Instance.Login(PlayerPrefData.Ip, uid_Enter.text, pw_Enter.text, AccountType.Normal, ServerConnectManager.GameQuickLogin.FillAccountRegister, default(TemplateEnum), string.Empty, this.nickname, string.Empty);
        }
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Closes through the same UIManager.CloseUI call as a successful upgrade, then plays the click
    /// sound.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCloseClick()
    {
        UIManager.CloseUI(panelInfo, null);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }
}
