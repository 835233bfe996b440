/*
 * Builds a tabbed settings screen. On creation it creates an instance of the shared settings
 * prefab inside the panel content. It also wires each tab toggle to a size tween, a label restyle
 * and the matching settings page. The last toggle turned on is remembered in m_curTog, so Show can
 * turn it on again. Show and Hide also move the settings button through
 * Utility.PanelTitleAnimation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExternalSettingPanel : UIControllerBase
{
    Transform m_togGroup;
    Transform m_panelContent;
    Transform m_panel;
    Transform m_rootContent;
    SystemSettingPrefab m_systemSetting;
    Transform m_settingBtn;

    Toggle m_curTog;   //当前保活的tog，在显示界面的时候用来显示选中状态。

    /// <summary>
    /// Y of the settings button, read in Create before the button is first animated toward -32;
    /// Show passes this value back as the target.
    /// </summary>
    float m_btnOriPosY;

    public ExternalSettingPanel() : base()
    {
    }

    public override void Create()
    {
        AspectRatioFitter aspect = transform.Find("AllContent").GetComponent<AspectRatioFitter>();
        aspect.enabled = true;
        base.Create();
        m_togGroup = transform.Find("TogGroup");
        m_panel = transform.Find("Panel");
        m_panelContent = m_panel.Find("PanelContent");
        // The instance is parented with worldPositionStays false, so it keeps its prefab-local
        // layout inside PanelContent.
        m_rootContent = GameObject.Instantiate(UnityEngineExt.AssetManager.Load("Assets/Scripts/UI/Prefab/SystemSettingPrefab.prefab") as GameObject).transform;
        m_systemSetting = m_rootContent.GetComponent<SystemSettingPrefab>();
        m_rootContent.SetParent(m_panelContent, false);
        UIManager.ReplaceString(m_rootContent.gameObject);
        m_settingBtn = transform.Find("SettingBtn");
        InitButtonAnim();
        m_btnOriPosY = m_settingBtn.transform.position.y;
        Utility.PanelTitleAnimation(m_settingBtn, -32f, false);
    }

    void InitButtonAnim()
    {
        List<Tweener> m_tweener = new List<Tweener>();
        // Children come in TogBgN/TogN pairs, so half the child count is the tab count; for
        // example, six children give tabs 0, 1 and 2.
        for (int i = 0; i < m_togGroup.childCount / 2; i++)
        {
            // Copy of the loop variable, so each listener closure keeps its own tab index rather
            // than the final value of i.
            int index = i;
            // From() makes the tween run from zero preferred size up to the background's current
            // size. Auto-kill is turned off below, so the same tween can be played forward and
            // backward on every toggle change.
            Tweener tweener = m_togGroup.Find("TogBg" + index).GetComponent<LayoutElement>().DOPreferredSize(new Vector2(0, 0), 0.2f).From();
            m_tweener.Add(tweener);
            m_tweener[index].SetAutoKill(false);
            // Only tab 0's tween is left running at creation; the others start paused until their
            // toggle turns on.
            if (index != 0)
            {
                m_tweener[index].Pause();
            }
            Toggle tog = m_togGroup.Find("Tog" + index).GetComponent<Toggle>();
            tog.onValueChanged.AddListener((isOn) =>
            {
                Text lab = m_togGroup.Find("Tog" + index + "/Background/Label").GetComponent<Text>();
                if (isOn)
                {
                    m_tweener[index].PlayForward();
                    Utility.SetFontSizeAnimAndColor(lab, 55, new Color(1.0f, 1.0f, 1.0f, 1.0f));
                    // The selected tab is made non-interactable, so clicking it again cannot
                    // switch it off; it becomes clickable again once another tab takes over.
                    tog.interactable = false;
                    m_curTog = tog;
                }
                else
                {
                    m_tweener[index].PlayBackwards();
                    Utility.SetFontSizeAnimAndColor(lab, 42, new Color(1.0f, 1.0f, 1.0f, 0.3f));
                    tog.interactable = true;
                }
                // Indices 0, 1 and 2 map to the system, control and senior pages; a tab with a
                // higher index would animate but open no page.
                if (index == 0)
                {
                    m_systemSetting.OpenSystemPage(isOn);
                }
                else if (index == 1)
                {
                    m_systemSetting.OpenControlPage(isOn);
                }
                else if (index == 2)
                {
                    m_systemSetting.OpenSeniorPage(isOn);
                }
            });
        }
    }

    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_settingBtn, m_btnOriPosY, true);
        // Setting isOn raises onValueChanged only when the value changes, so a remembered tab that
        // is already on is left as it is.
        if(m_curTog == null)
        {
            m_togGroup.Find("Tog1/Background").GetComponent<Toggle>().isOn = true;
        }
        else
        {
            m_curTog.isOn = true;
        }
    }

    public override void Hide()
    {
        base.Hide();
        Utility.PanelTitleAnimation(m_settingBtn, -32f, false);
    }
}
