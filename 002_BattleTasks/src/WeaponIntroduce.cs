/*
 * Shows a fading popup with a skill's icon, name and description the first two times the player's
 * aircraft executes each skill, and keeps the per-skill counts across sessions. Start builds the
 * UI references and loads the counts from a saved string. OnSkillChanged updates the counts and
 * runs the fade. OnDestroy writes the counts back in "name.count;" form.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class WeaponIntroduce : MonoBehaviour
{
    UnityEngine.UI.Image m_TopIcon;
    Text m_SkillName;
    Text m_SkillDescribe;
    Dictionary<string, int> skillNum;
    CanvasGroup m_CanvasGroup;
	private void Start()
	{
        // In thunder attack sub-mode, setup stops here, so no listener is added and skillNum stays
        // null, which OnDestroy checks before saving.
        if (GameInfo.subMode == Protocols.GameSubMode.GSM_THUNDER_ATTACK)
        {
            return;
        }
        transform.Find("TopPanel").gameObject.SetActive(true);
        m_CanvasGroup = transform.Find("TopPanel").gameObject.AddComponent<CanvasGroup>();
        m_TopIcon = transform.Find("TopPanel/TopContainer/SkillIcon").GetComponent<Image>();
        m_SkillName = transform.Find("TopPanel/TopContainer/SkillName").GetComponent<Text>();
        m_SkillDescribe = transform.Find("BottomPanel/BottomContainer/SkillDescribe").GetComponent<Text>();
        // The panel starts invisible, and only the fade in OnSkillChanged reveals it.
        m_CanvasGroup.alpha = 0;

        Aircraft.Self.onSkillChanged.AddListener(OnSkillChanged);
        skillNum = StringToDictionary(PlayerPrefData.WeaponIntroduce);
        if (skillNum == null)
        {
            skillNum = new Dictionary<string, int>();
        }
    }

    private void OnSkillChanged(string skill, SkillSlot slot, SkillAction action)
    {
        if (action != SkillAction.Excute)
        {
            return;
        }

        // The first execution stores 0 and raises it to 1, the second raises it to 2, and from the
        // third on the method returns early.
        if (skillNum.ContainsKey(skill) == false)
        {
            skillNum.Add(skill, 0);
        }
        else if (skillNum[skill] >= 2)
        {
            return;
        }
        skillNum[skill] = skillNum[skill] + 1;

        var config = ConfigManager.GetSkillConfig(skill);
        m_TopIcon.sprite = AtlasManager.LoadSprite(config.IconUI);
        m_SkillName.text = config.Name;
        m_SkillDescribe.text = config.Desc;

        // Running tweens are killed first so a new skill restarts the timing: fade in over 0.5s if
        // not already fully shown, then fade out 5.5s later.
        m_CanvasGroup.DOKill(false);
        if (m_CanvasGroup.alpha != 1)
            m_CanvasGroup.DOFade(1, 0.5f);
        m_CanvasGroup.DOFade(0, 0.5f).SetDelay(5.5f);
    }

    private void OnDestroy()
    {
        if (skillNum == null)
            return;
        PlayerPrefData.WeaponIntroduce = DictionaryToString(skillNum);
    }

    private Dictionary<string, int> StringToDictionary(string skillNum)
    {
        // An empty saved string returns null, which Start replaces with an empty dictionary.
        if (skillNum == string.Empty)
            return null;
        Dictionary<string, int> strToDic = new Dictionary<string, int>();
        string[] keyValue = skillNum.Split(';');
        foreach (string temp in keyValue)
        {
            if (temp == string.Empty)
                continue;
            // Each entry has the form "name.count".
            string[] value = temp.Split('.');
            string key = value[0];
            int keyNum = int.Parse(value[1]);
            strToDic.Add(key, keyNum);
        }
        return strToDic;
    }
    private string DictionaryToString(Dictionary<string,int> dic)
    {
        string dicToStr = string.Empty;
        foreach (var item in dic)
        {
            // This writes the same "name.count;" form that StringToDictionary parses.
            dicToStr += item.Key + "." + item.Value + ";";
        }
        return dicToStr;
    }
    void Update()
    {
        
    }
}
