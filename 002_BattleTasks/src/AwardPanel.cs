/*
 * Award display panel run through UIManager: Create finds the Confirm button and wires it so a
 * click closes this panel; Show and Hide only defer to the base class.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Protocols;
using Google.Protobuf.Collections;

/// <summary>
/// 奖策显示界面
/// </summary>
public class AwardPanel : UIControllerBase
{
    private Button Confirm;
    public override void Create()
    {
        base.Create();
        // The button must sit at the child path cont/Confirm under this panel's transform for the
        // lookup to succeed.
        Confirm = transform.Find("cont/Confirm").GetComponent<Button>();
        Confirm.onClick.AddListener(OnCofirmClick);
    }
    public override void Show()
    {
        base.Show();
    }
    public override void Hide()
    {
        base.Hide();
    }
    public void SetPanel(RepeatedField<AwardItem> ltAwardItem)
    {

    }
    /// <summary>
    /// 确定按键
    /// </summary>
    void OnCofirmClick()
    {
        // Closing is requested from UIManager with this panel's own panelInfo rather than by
        // deactivating the object here.
        UIManager.CloseUI(panelInfo, null);
    }
}
