/*
 * Drives a popup for resetting an account password by e-mail. Create looks up the input fields,
 * error labels and buttons under the popup's transform by fixed child paths, then wires their
 * listeners. Each input clears its error label while it is edited and checks its value again when
 * editing ends. The code button asks the shared ServerConnectManager for a verification code, and
 * the OK button checks the e-mail, password and repeat before it asks for the change. Show
 * subscribes to the manager's result events and Hide unsubscribes and empties every field, so
 * results reach only a visible popup.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Protocols;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngineExt;
public class ChangePasswordPopup : UIControllerBase {

    private Transform _parent;

    private InputField _passwordInput;
    private Text _passwordErrorText;

    private InputField _passwordAgainInput;
    private Text _passwordAgainErrorText;

    private Button _okButton;

    private InputField _verifyCodeInput;
    private Text _verifyCodeErrorText;

    private InputField _emailInput;
    private Text _emailErrorText;

    private Button _cancelButton;

    private Button _verifyCodeButton;

    /// <summary>
    /// Server address set by GetInfo and passed to both the verification-code request and
    /// ChangePassword; it stays null until GetInfo is called.
    /// </summary>
    private string _ip;


    /// <summary>
    /// The Find paths must match the popup's hierarchy; if a child is missing, Find returns null,
    /// GetComponent throws, and RegisterEvent is never reached.
    /// </summary>
    public override void Create() {
        base.Create();

        _parent = transform;

        _passwordInput = _parent.Find("Frame/PasswordInput/Input").GetComponent<InputField>();
        _passwordErrorText = _parent.Find("Frame/PasswordInput/ErrorText").GetComponent<Text>();
        
        _passwordAgainInput = _parent.Find("Frame/PasswordAgainInput/Input").GetComponent<InputField>();
        _passwordAgainErrorText = _parent.Find("Frame/PasswordAgainInput/ErrorText").GetComponent<Text>();

        _okButton = _parent.Find("Frame/SureButton").GetComponent<Button>();

        _verifyCodeInput = _parent.Find("Frame/VerifyCodeInput/Input").GetComponent<InputField>();
        _verifyCodeErrorText = _parent.Find("Frame/VerifyCodeInput/ErrorText").GetComponent<Text>();

        _emailInput = _parent.Find("Frame/EmailInput/Input").GetComponent<InputField>();
        _emailErrorText = _parent.Find("Frame/EmailInput/ErrorText").GetComponent<Text>();

        _cancelButton = _parent.Find("Frame/CancelButton").GetComponent<Button>();

        _verifyCodeButton = _parent.Find("Frame/VerifyCodeInput/Button").GetComponent<Button>();

        RegisterEvent();
    }

    private void RegisterEvent() {
        _cancelButton.onClick.AddListener(() => {
            UIManager.CloseUI(panelInfo);
            GameMain.PlaySound(GlobalVar.AudioId.Inside);
        });

        _emailInput.onEndEdit.AddListener((string text) => {
            if (!SingletonTemplate<ServerConnectManager>.Instance.CheckEmail(text)) {
                _emailErrorText.text = "Login.StillError";
            }
        });
        // Clearing the label on every change and setting it only when editing ends means an error
        // shows for the last finished value, not while the user is typing.
        _emailInput.onValueChanged.AddListener((val) => {
            _emailErrorText.text = "";
        });

        _verifyCodeInput.onValueChanged.AddListener((val) => {
            _verifyCodeErrorText.text = "";
        });
        
        _passwordInput.onEndEdit.AddListener((string text) => {
            if (!SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(text)) {
                _passwordErrorText.text = "ChangePasswordPopup.StillPasswordError";
            }
        });
        _passwordInput.onValueChanged.AddListener((val) => {
            _passwordErrorText.text = "";
        });


        _passwordAgainInput.onValueChanged.AddListener((val) => {
            _passwordAgainErrorText.text = "";
        });
        _passwordAgainInput.onEndEdit.AddListener((string text) => {
            // The repeat is compared with the password field's text at the moment this field
            // finishes editing; later edits to the first field are not checked again here, only by
            // the OK button.
            if (_passwordInput.text != text) {
                _passwordAgainErrorText.text = "ChangePasswordPopup.StillPasswordAgainError";
            }
        });

        _verifyCodeButton.onClick.AddListener(() => {
            GameMain.PlaySound(GlobalVar.AudioId.Inside);
            // The request goes out without checking the e-mail format first; a bad address is
            // reported back through OnVerifyCodeEvent, handled in VerificationCodeError.
            SingletonTemplate<ServerConnectManager>.Instance.Login(_ip, _emailInput.text,
                _passwordInput.text, AccountType.Email,
                ServerConnectManager.GameQuickLogin.GetVerifycode, TemplateEnum.English,
                "", "", "");
        });

        _okButton.onClick.AddListener(OnCkickOkButtonListener);
    }

    /// <summary>
    /// Maps verification-code failures to labels: MaxSend marks the code field,
    /// EmailAndNameNotError marks the e-mail field, and any other value leaves the labels as they
    /// are.
    /// </summary>
    void VerificationCodeError(VerifyCodeError r) {
        switch (r) {
            case VerifyCodeError.MaxSend:
                _verifyCodeErrorText.text = "ChangePasswordPopup.SendMaxError";
                break;
            case VerifyCodeError.EmailAndNameNotError:
                _emailErrorText.text = "ChangePasswordPopup.EmailStillError";
                break;
            default:
                break;
        }
    }

    public override void Show() {
        base.Show();

        // Listeners on the shared ServerConnectManager are added here and removed in Hide, so only a shown
        // popup reacts to results; adding them again without a Hide would run each handler twice.
        SingletonTemplate<ServerConnectManager>.Instance.OnVerificationErrorEvent.AddListener(OnChangePasswordFailed);
        SingletonTemplate<ServerConnectManager>.Instance.OnChangePasswordEvent.AddListener(OnChangePasswordResult);
        SingletonTemplate<ServerConnectManager>.Instance.OnVerifyCodeEvent.AddListener(VerificationCodeError);
    }

    public override void Hide() {
        base.Hide();

        SingletonTemplate<ServerConnectManager>.Instance.OnVerificationErrorEvent.RemoveListener(OnChangePasswordFailed);

        SingletonTemplate<ServerConnectManager>.Instance.OnChangePasswordEvent.RemoveListener(OnChangePasswordResult);

        SingletonTemplate<ServerConnectManager>.Instance.OnVerifyCodeEvent.RemoveListener(VerificationCodeError);

        // Clearing on hide means the next Show starts with empty fields and no leftover error
        // messages.
        ClearText();
    }

    /// <summary>
    /// Must be called before the user presses the code or OK button, since both requests read the
    /// stored address.
    /// </summary>
    public void GetInfo(string ip) {
        _ip = ip;
    }

    void OnCkickOkButtonListener() {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);

        var email = SingletonTemplate<ServerConnectManager>.Instance.CheckEmail(_emailInput.text);
        var password = SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(_passwordInput.text);
        // Plain string equality, so a difference in letter case or a trailing space counts as a
        // mismatch.
        var passwordAgain = (_passwordInput.text == _passwordAgainInput.text);

        // The verification code is not checked here; it goes to the server as typed, even when
        // empty.
        if (email && password && passwordAgain) {
            SingletonTemplate<ServerConnectManager>.Instance.ChangePassword(_emailInput.text, _verifyCodeInput.text, _passwordInput.text, _ip);
            return;
        }

        // Each failed check sets its own label, so several errors can show at once; for example, a
        // valid e-mail with a bad password and a mismatched repeat marks only the password and
        // repeat fields.
        if (!email) {
            _emailErrorText.text = "Login.StillError";
        }
        if (!password) {
            _passwordErrorText.text = "ChangePasswordPopup.StillPasswordError";
        }
        if (!passwordAgain) {
            _passwordAgainErrorText.text = "ChangePasswordPopup.StillPasswordAgainError";
        }
    }

    /// <summary>
    /// Subscribed to OnVerificationErrorEvent; it reacts only to SameAccount, with the same message
    /// OnChangePasswordResult uses for that value.
    /// </summary>
    void OnChangePasswordFailed(ChangePasswordError a) {
        if (a == ChangePasswordError.SameAccount) {
            _verifyCodeErrorText.text = "ChangePasswordPopup.ReInput";
        }
    }

    void OnChangePasswordResult(ChangePasswordError a) {
        switch (a) {
            case ChangePasswordError.Sucess:
                // Success closes the popup through UIManager; any value other than Sucess or
                // SameAccount shows nothing.
                UIManager.CloseUI(panelInfo);
                break;
            case ChangePasswordError.SameAccount:
                _verifyCodeErrorText.text = "ChangePasswordPopup.ReInput";
                break;
            default:
                break;
        }
    }


    void ClearText() {
        _passwordErrorText.text = string.Empty;
        _emailErrorText.text = string.Empty;
        _passwordAgainErrorText.text = string.Empty;
        _verifyCodeErrorText.text = string.Empty;
        _emailInput.text = string.Empty;
        _verifyCodeInput.text = string.Empty;
        _passwordInput.text = string.Empty;
        _passwordAgainInput.text = string.Empty;
    }
}
