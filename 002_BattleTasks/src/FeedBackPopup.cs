/*
 * Feedback form with a content field and a phone field. Create finds the inputs and buttons under
 * Panel and wires up the confirm and cancel clicks. Confirm needs non-blank content; without it,
 * it shows the UI_208 hint and keeps the form open. With valid content it reads the phone number,
 * plays a sound, shows the UI_251 hint and closes the panel. Cancel only closes the panel, and
 * Hide empties both fields so the form opens blank the next time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class FeedBackPopup : UIControllerBase
{
    private Button cancel;
    private Button confirm;
    private InputField contentInput;
    private InputField phoneInput;

    public FeedBackPopup()
    {
    }

    public override void Create()
    {
        base.Create();

        contentInput = transform.Find("Panel/ContentInput").GetComponent<InputField>();
        confirm = transform.Find("Panel/BtnConfirm").GetComponent<Button>();
        cancel = transform.Find("Panel/BtnCancel").GetComponent<Button>();
        phoneInput = transform.Find("Panel/PhoneInput").GetComponent<InputField>();
        OnCreateModule();
    }

    private void OnCreateModule()
    {
        confirm.onClick.AddListener(OnConfirm);
        cancel.onClick.AddListener(OnCancel);
    }

    /// <summary>
    /// Returns true only when the text is non-empty and Utility.StringIsNotBlank accepts it.
    /// </summary>
    private bool ContentFieldCheck()
    {
        bool result = false;

        if (contentInput.text.Length > 0)
        {
            if (Utility.StringIsNotBlank(contentInput.text))
            {
                result = true;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Accepts lengths from 5 to 12 inclusive, counting characters rather than digits: "1234" fails
    /// and "123456789012" passes.
    /// </summary>
    private bool PhoneFieldCheck()
    {
        bool result = false;

        if (phoneInput.text.Length >= 5)
        {
            if (phoneInput.text.Length <= 12)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();

        contentInput.text = string.Empty;
        phoneInput.text = string.Empty;
    }

    private void OnConfirm()
    {
        long num = 0L;

        if (ContentFieldCheck() == false)
        {
            UIManager.ShowPopup(PopupType.HintPopup, "UI_208");

            return;
        }

        if (phoneInput.text.Length > 0)
        {
            // TryParse leaves num at 0 when the text is not a valid long, for example when it
            // contains letters.
            long.TryParse(phoneInput.text, out num);
        }

        if (PhoneFieldCheck() == false)
        {
            num = 0L;
        }

        GameMain.PlaySound(GlobalVar.AudioId.Inside);

        UIManager.ShowPopup(PopupType.HintPopup, "UI_251");

        UIManager.CloseUI(UIInfo.FeedbackPopup);
    }

    private static void OnCancel()
    {
        UIManager.CloseUI(UIInfo.FeedbackPopup);

        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
}
