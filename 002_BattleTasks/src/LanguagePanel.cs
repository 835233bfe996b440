/*
 * Shows a language picker that builds one button per configured language and switches the game's
 * language when the player picks one. Awake caches the panel's own button and content holder and
 * loads the language configs in the order ConfigManager lists their ids. SetLanguagePanel fills
 * the list the first time it is called. Picking a different language either applies it at once in
 * the Login scene or asks for confirmation first, then reloads Login.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class LanguagePanel : MonoBehaviour
{
	Transform m_transform;
	Button m_btnConfirm;
	Transform m_tfContent;

	List<LanguageConfig> m_LanguageConfigs = new List<LanguageConfig>();

	void Awake()
	{
		m_transform = transform;
		m_btnConfirm = m_transform.GetComponent<Button>();
		m_tfContent = m_transform.Find("Viewport/Content");
	
		m_LanguageConfigs.Clear();
		string[] ids = ConfigManager.GetLanguageIds();
		for (int i = 0; i < ids.Length; i++)
		{
			var config = ConfigManager.GetLanguageConfig(ids[i]);
			m_LanguageConfigs.Add(config);
		}

		// Clearing first means the confirm button holds exactly one OnClickConfirm handler.
		m_btnConfirm.onClick.RemoveAllListeners();
		m_btnConfirm.onClick.AddListener(OnClickConfirm);
	}
	
	public void SetLanguagePanel()
	{
		m_transform.SetAsLastSibling();
		// The list is built only once; later calls just bring the panel to the front.
		if (m_tfContent.childCount != 0)
			return;

		GameObject item = AssetManager.Load(ResourcePath.UIItemPath + "LanguageSelectedItem") as GameObject;
		
		long userId = Singleton<PlayerManager>.Instance.PlayerID;

		for (int i = 0; i < m_LanguageConfigs.Count; i++)
		{
			// A per-iteration copy, so each click handler keeps its own language index rather than
			// the loop's final value.
			int index = i;

			GameObject go = GameObject.Instantiate(item);
			go.transform.SetParent(m_tfContent, false);
			
			var text = go.transform.Find("Text").GetComponent<Text>();
			string name = m_LanguageConfigs[index].Name;
			text.text = name;

			text.GetComponent<Button>().onClick.AddListener(()=>
			{
				int index2 = index;
				GameMain.PlaySound(GlobalVar.AudioId.Inside);
				// Picking the language already stored just closes the panel.
				if (PlayerPrefData.Language == m_LanguageConfigs[index2].ID)
				{
					// already selected
					m_transform.gameObject.SetActive(false);
				}
				else
				{
                    if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Login)
					{
						m_transform.gameObject.SetActive(false);
						Singleton<PlayerManager>.Instance.SwitchLanguage();
						PlayerPrefData.Language = m_LanguageConfigs[index2].ID;
						SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Login);
					}
					else
					{
						// Outside Login, the switch runs only if the player accepts the popup.
						UIManager.ShowPopup(PopupType.ChoosePopup,
							StringManager.GetString("setting_reload_language_msg"),
							()=>
							{
								int index3 = index2;
								m_transform.gameObject.SetActive(false);
								Singleton<PlayerManager>.Instance.SwitchLanguage();
								PlayerPrefData.Language = m_LanguageConfigs[index3].ID;
								SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Login);
							});
					}
				}
				
			});
		}

		// Only the last item's "Selected" marker is hidden.
		var findSelectedTr = m_tfContent.GetChild(m_tfContent.childCount - 1).Find("Selected");
		findSelectedTr.gameObject.SetActive(false);
	}

	void OnClickConfirm()
	{
		m_transform.gameObject.SetActive(false);
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
	}
}
