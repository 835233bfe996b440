/*
 * Builds and drives the floating title above one aircraft: its name text, crown health bar,
 * protection ring and wing effect, plus the emoji "firework" shown for wins, kills and deaths.
 * Init has to run before Start and LateUpdate, because it fills the fields they use and builds the
 * per-event emoji map and the sprite cache. Start colours the title by side and subscribes to the
 * aircraft's buffer and battle-state events, which toggle parts of the title. Each LateUpdate then
 * places, scales, fades and tints it from camera distance and lock-on state. The kill and death
 * methods share a kill streak and a list of killers.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Protocols;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngineExt;

public class AircraftTitle : MonoBehaviour
{
	private Aircraft m_aircraft;

	private GameObject m_wing;
	private GameObject m_crown;
	private GameObject m_text;
	private Material m_originalTitleMat;
	private Material m_originalTitleCol;
	private GameObject m_ring;
	private Material m_ringMat;
	private GameObject m_bloodbody;

	private int m_continueKill;
	/// <summary>
	/// Ids of aircraft that killed this one, with no duplicates; a later kill of one of them counts
	/// as revenge and removes it.
	/// </summary>
	private List<long> m_killedList;
	/// <summary>
	/// Emoji id per event type, keyed by the slot's position in the '|'-separated setting; empty
	/// slots get no entry.
	/// </summary>
	private Dictionary<EmojiType, string> m_battlePlayerInfoFirework = new Dictionary<EmojiType, string>();
	/// <summary>
	/// Sprite cache keyed by emoji id, filled once by LoadIcons and read by PlayFirework.
	/// </summary>
	private Dictionary<string, Sprite> m_icons = new Dictionary<string, Sprite>();
	private Renderer m_bloodMeterRender;
	private Vector2[] m_originalUV;

	private float m_targetTimer;
	private bool m_hasTarget;
	private float m_lockWarningTime;
	private Color m_originalColor;
	private Color m_targetColor;
	/// <summary>
	/// The entity found as locked last frame; comparing against it detects when a lock starts or
	/// ends.
	/// </summary>
	private Entity m_target;

	public void Init(Player_InitData data, Aircraft airPlane)
	{
		m_aircraft = airPlane;
		m_wing = base.transform.Find("New_Particle_04_Start").gameObject;
		m_text = base.transform.Find("Textname").gameObject;
		// Reading .material gives this renderer its own instance, so the colour changes later
		// affect only this title.
		m_originalTitleMat = m_text.GetComponent<MeshRenderer>().material;
		m_originalTitleMat.shader = Shader.Find("");

		TextMesh m_titleText = m_text.GetComponent<TextMesh>();
		m_titleText.text = airPlane.Name;

		m_crown = base.transform.Find("biaotililiang/wangguan").gameObject;
		m_originalTitleCol = m_crown.GetComponent<MeshRenderer>().material;
		m_ring = base.transform.Find("Protection/Ring").gameObject;
		m_ring.SetActive(false);
		m_ringMat = m_ring.GetComponent<MeshRenderer>().material;

		GUIStyle testStyle = new GUIStyle();
		testStyle.font = m_titleText.font;
		testStyle.fontSize = m_titleText.fontSize;
		testStyle.fontStyle = m_titleText.fontStyle;
		Vector2 stringSizeInPixels = testStyle.CalcSize(new GUIContent(airPlane.Name));

		var parAd = m_text.transform.Find("Nameadd");
		// Widens the name backing to fit the measured text, e.g. a 80-pixel name gives an x scale
		// of 80/10 + 0.4 = 8.4.
		parAd.localScale = new Vector3(stringSizeInPixels.x / 10f + 0.4f, 1.2f, 1f);

		m_continueKill = 0;
		m_killedList = new List<long>();

		m_bloodbody = base.transform.Find("biaotililiang").gameObject;
		Material originalTitleColMat = UnityEngineExt.AssetManager.Load<Material>("UI/Materials/Blood/BloodYellow_Mar");
		m_bloodMeterRender = m_bloodbody.GetComponent<MeshRenderer>();
		Material replacedMat = m_bloodMeterRender.material;
		this.m_bloodMeterRender.material = originalTitleColMat;
		// The per-renderer instance created by the read above is no longer used once the loaded
		// material replaces it.
		Destroy(replacedMat);

		Mesh mesh = m_bloodbody.GetComponent<MeshFilter>().mesh;
		this.m_originalUV = mesh.uv;

		if (m_aircraft.IsSelfPlayer())
		{
			m_bloodbody.transform.localPosition = Vector3.zero;
		}
		// The blood bar starts hidden for every aircraft; only the self player's is first moved to
		// the title's local origin.
		m_bloodbody.SetActive(false);

		string[] strs = new string[6];

		if (m_aircraft.IsAIPlayer())
		{
			strs = new string[6];
		}
		else if (m_aircraft.IsNetPlayer())
		{
			// A net player is matched by name; with no match strs keeps six empty slots, so no
			// emoji is registered.
			foreach (var player in SingletonTemplate<MySceneManager>.Instance.playerList)
			{
				if (player.name == m_aircraft.name)
				{
					strs = player.firework.Split(new char[] { '|' });
					break;
				}
			}
		}
		else if (m_aircraft.IsSelfPlayer())
		{
			strs = Singleton<PlayerManager>.Instance.EmojiUsing.Split(new char[] { '|' });
		}

		for (int i = 0; i < strs.Length; i++)
		{
			if (string.IsNullOrEmpty(strs[i]))
			{
				continue;
			}
			// Slot index becomes the EmojiType, e.g. "a||b" registers type 0 as "a" and type 2 as
			// "b".
			m_battlePlayerInfoFirework.Add((EmojiType)i, strs[i]);
		}

		LoadIcons();
	}

	void Start()
	{
		if (m_aircraft.IsSelfPlayer())
		{
			m_originalColor = Color.white;
		}
		else if (m_aircraft.IsMyEnemy())
		{
			m_originalColor = Utility.UIColor(Palette.lightRad_Battle);
		}
		else
		{
			m_originalColor = Utility.UIColor(Palette.Lightblue_Battle); 
		}
		m_originalTitleMat.color = m_originalColor;
		m_originalTitleCol.color = m_originalColor;
		// Start reads m_aircraft and the materials without a null check, so Init must already have
		// run.
		m_aircraft.onBuferStateChanged.AddListener(HealthyPropertyChanged); 
		m_aircraft.onStateChanged.AddListener(TitleProcess);  
	}

	/// <summary>
	/// Only Stealth is handled: gaining it hides the wing and losing it shows the wing again; other
	/// buffer states are ignored.
	/// </summary>
	void HealthyPropertyChanged(BufferState b_, bool healthyed)
	{
		switch (b_)
		{
			case BufferState.Stealth:
				if (healthyed)
				{ 
					m_wing.SetActive(false);
				}
				else
				{
					m_wing.SetActive(true);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Leaving Die hides the blood bar. Entering EndFormation hides the wing. For other aircraft,
	/// dying deactivates the whole title, which also stops its LateUpdate. Any other new state
	/// reactivates it, since this listener lives on the aircraft and still fires.
	/// </summary>
	void TitleProcess(Aircraft aircraft, BattleState olds, BattleState news)
	{
		if (olds == BattleState.Die)
		{
			m_bloodbody.SetActive(false);
		}

		if (news == BattleState.EndFormation)
		{
			m_wing.SetActive(false);
		}

		if (aircraft.IsSelfPlayer())
		{
			if (news == BattleState.Die)
			{
				m_continueKill = 0;
			}
		}
		else if (news == BattleState.Die)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	void LateUpdate()
	{
		ShowBlood();
	}

	void ShowBlood()
	{
		if (m_aircraft == null)
		{
			return;
		}

		if (GameInfo.Recoding)
		{
			return;
		}

		if (GameInfo.PreviewMode)
		{
			return;
		}

		if (m_aircraft.IsSelfPlayer())
		{
			if (m_aircraft.State == BattleState.PreStart)
			{
				m_text.SetActive(true);
			}
			else
			{
				m_text.SetActive(false);
			}
		}
		else if (GameInfo.StrafeMode)
		{
			// Deactivating here stops further LateUpdate calls; only a state change through
			// TitleProcess turns the title back on.
			gameObject.SetActive(false);
		}

		// States outside NotStart..Fly, or stealth, hide the wing and skip all positioning for this frame.
		if (m_aircraft.State < BattleState.NotStart || m_aircraft.State > BattleState.Fly || m_aircraft.HasState(BufferState.Stealth))
		{
			m_wing.SetActive(false);
		}
		else
		{
			float scaleMaxMagnitude = 40f;

			Vector3 diff = m_aircraft.transform.position - Camera.main.transform.position;
			float mag = diff.magnitude;

			float bloodRangeMin = 20f;
			float bloodRange = 5f;
			float bloodRangeMax = 300f;
			float distance = mag;

			// Alpha fades in over 20–25 units and out over 300–320, e.g. distance 22.5 gives 0.5 ×
			// 1 = 0.5, distance 310 gives 1 × 0.5 = 0.5, and 20 or below or 320 or above gives 0.
			float bloodMagnitude = Mathf.InverseLerp(bloodRangeMin, bloodRangeMin + bloodRange, distance) * Mathf.InverseLerp(bloodRangeMin + bloodRangeMax, bloodRangeMax, distance);

			Color titleColor = m_originalTitleMat.color;
			float scalePow = 0.3f;
			float lerpDuration = 0.1f;

			Entity testEntity = null;
			// The title counts as locked if it is the self player's gun target or target, but a
			// different non-null Target cancels a gun-target match.
			if (m_aircraft.IsMyEnemy())
			{
				if (Aircraft.Self.GunTarget == m_aircraft)
				{
					testEntity = m_aircraft;
				}

				if (Aircraft.Self.Target == m_aircraft)
				{
					testEntity = m_aircraft;
				}
				else if (Aircraft.Self.Target != null)
				{
					testEntity = null;
				}

				if (testEntity == m_aircraft)
				{
					if (testEntity != m_target)
					{
						m_lockWarningTime = Time.time;
						m_targetColor = m_originalTitleMat.color;
					}

					// Color.Lerp clamps, so the tint to light red finishes in 0.1 s; at 0.05 s the
					// colour is halfway and scalePow is 0.55.
					float lerpTime = Time.time - m_lockWarningTime;
					titleColor = Color.Lerp(m_targetColor, new Color(1f, 0.5f, 0.5f, 1f), lerpTime / lerpDuration);
					scalePow = Mathf.Lerp(0.3f, 0.8f, lerpTime / lerpDuration);
				}
				else
				{
					// The fade back only restarts when this aircraft was locked last frame, so an
					// unlocked title keeps easing toward m_originalColor.
					if (testEntity != m_target && m_target == m_aircraft)
					{
						m_lockWarningTime = Time.time;
						m_targetColor = m_originalTitleMat.color;
					}

					float lerpTime = Time.time - m_lockWarningTime;
					titleColor = Color.Lerp(m_targetColor, m_originalColor, lerpTime / lerpDuration);
					scalePow = Mathf.Lerp(0.8f, 0.3f, lerpTime / lerpDuration);
				}
			}

			m_originalTitleMat.color = titleColor;
			m_originalTitleCol.color = titleColor;
			m_target = testEntity;

			// Titles within 40 units keep factor 1; at 160 units with scalePow 0.3 it is 4^0.3 ≈
			// 1.52, and locking raises the exponent toward 0.8.
			float factor = Mathf.Max(1, Mathf.Pow(mag / scaleMaxMagnitude, scalePow));

			float scaleRangeMax = 1f;
			if (m_aircraft.IsSelfPlayer() && m_aircraft.IsFlying())
			{
				scaleRangeMax = 5f;
			}

			Vector3 lossyScale = m_aircraft.transform.lossyScale;
			// Dividing by the aircraft's lossyScale per axis offsets the aircraft's own scale, so
			// factor alone sets the title's size.
			transform.localScale = factor * new Vector3(1f / lossyScale.x, 1f / lossyScale.y, 1f / lossyScale.z);
			// Height above the aircraft is scaleRangeMax + 2 × factor, e.g. 1 + 2 × 1.52 ≈ 4.04
			// units.
			transform.position = m_aircraft.transform.position + Vector3.up * (scaleRangeMax + factor * 2f);
			transform.rotation = Camera.main.transform.rotation;

			if (GameInfo.subMode != GameSubMode.TeamMatch)
			{
				Color textColor = m_originalTitleMat.color;
				textColor.a = bloodMagnitude;
				m_originalTitleMat.color = textColor;

				if (!m_aircraft.IsSelfPlayer())
				{
					Color bloodColor = m_bloodMeterRender.material.color;
					bloodColor.a = bloodMagnitude;
					m_bloodMeterRender.material.color = bloodColor;
					m_ringMat.color = bloodColor;
				}
			}

			float h = m_aircraft.HP / m_aircraft.MaxHP;
			// The crown shows only while health is partial and the aircraft was hit in the last 8
			// s; e.g. 25 of 100 HP sets _Height to 0.25.
			if (!GameInfo.StrafeMode && h > 0f && h < 1f && Time.time - m_aircraft.BeHitTime < 8f)
			{
				m_crown.SetActive(true);
				m_originalTitleCol.SetFloat("_Height", h);

				if (m_aircraft.State != BattleState.PreStart && GameInfo.subMode != GameSubMode.TeamMatch)
				{
					Color crownColor = m_originalTitleCol.color;
					crownColor.a = bloodMagnitude;
					m_originalTitleCol.color = crownColor;
				}
			}
			else
			{
				m_crown.SetActive(false);
			}

			m_wing.SetActive((bloodMagnitude > 0));
		}

		if (m_hasTarget)
		{
			// When the countdown passes zero it resets to 4 s and turns the blood bar 90° about Y
			// over 0.5 s, then hides it.
			m_targetTimer -= Time.smoothDeltaTime;
			if (m_targetTimer < 0f)
			{
				m_targetTimer = 4f;
				m_hasTarget = false;
				m_bloodbody.transform.DOLocalRotate(new Vector3(0f, 90f, 0f), 0.5f, RotateMode.Fast).OnComplete(HideBloodBody);
			}
		}
	}

    #region //Win fireworks
    public void WinFirework(Image image)
	{
		if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.Win))
		{
			PlayFirework(m_battlePlayerInfoFirework[EmojiType.Win], image);
		}
	}
	#endregion

    #region //Kill fireworks
    /// <summary>
    /// Each kill picks one emoji in priority order: first blood flag, a streak of 4 or more since
    /// the last death, revenge on a listed killer, then a plain kill. The killed id is then removed
    /// from the killer list, so revenge fires once per death.
    /// </summary>
    public void KillFirewaork(long killedId, Image image)
    {
		m_continueKill++;

		if (GlobalData.instance.firstBlood)
		{
			if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.FirstBlood))
			{
				PlayFirework(m_battlePlayerInfoFirework[EmojiType.FirstBlood], image);
			}
		}
		else if (m_continueKill >= 4)
		{
			if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.QuadraKill))
			{
				PlayFirework(m_battlePlayerInfoFirework[EmojiType.QuadraKill], image);
			}
		}
		else if (m_killedList.Contains(killedId))
		{
			if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.Revenge))
			{
				PlayFirework(m_battlePlayerInfoFirework[EmojiType.Revenge], image);
			}
		}
		else if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.Kill))
		{
			PlayFirework(m_battlePlayerInfoFirework[EmojiType.Kill], image);
		}

		if (m_killedList.Contains(killedId))
		{
			m_killedList.Remove(killedId);
		}
	}
	#endregion	

	#region //Died fireworks
	/// <summary>
	/// The default -1 means no known killer, so only the streak is reset.
	/// </summary>
	public void DieFirewaork(Image image, long killerId = -1)
	{
		m_continueKill = 0;

		if (killerId == -1)
		{
			return;
		}

		if (m_battlePlayerInfoFirework.ContainsKey(EmojiType.Killed))
		{ 
			PlayFirework(m_battlePlayerInfoFirework[EmojiType.Killed], image);
		}

		if (!m_killedList.Contains(killerId))
		{
			m_killedList.Add(killerId);
		}
	}
	#endregion

	#region //Specified fireworks
	/// <summary>
	/// Stops quietly in OffMode, for an empty id, at EndFormation or without a config. Otherwise
	/// the id must already be in m_icons, which LoadIcons fills only for ids that have a config.
	/// </summary>
	public void PlayFirework(string fireworkId, Image image)
	{
		if (GameInfo.subMode == GameSubMode.OffMode) 
		{
			return;
		}

		if (string.IsNullOrEmpty(fireworkId))
		{
			Debug.LogWarning("未找到烟花图标：");
			return;
		}
        
        if (m_aircraft.State == BattleState.EndFormation) 
		{
			return;
		}

		EmojiConfig item = ConfigManager.GetEmojiConfig(fireworkId); 
		if (item == null)
		{
			Debug.LogWarning("未找到烟花：" + fireworkId);
			return;
		}

		Sprite sprite = m_icons[fireworkId];
		image.sprite = sprite;
	}
	#endregion
    
	/// <summary>
	/// Emoji ids shared by several event types load one sprite, since the cache is keyed by id.
	/// </summary>
	private void LoadIcons()
    {
        foreach (var item in m_battlePlayerInfoFirework)
        {
			string emoji = m_battlePlayerInfoFirework[item.Key];
			var itemX = ConfigManager.GetEmojiConfig(emoji);
			if (itemX == null) continue;
			var texture2D = AtlasManager.LoadSprite(itemX.Icon);
            if (!m_icons.ContainsKey(emoji))
            {
                m_icons.Add(emoji, texture2D);
            }
        }
    }

	void OnDestroy()
	{
		m_originalTitleMat = null;
		m_originalTitleCol = null;
		m_ringMat = null;
	}

	/// <summary>
	/// Called when the blood bar's hide rotation finishes.
	/// </summary>
	private void HideBloodBody()
	{
		m_bloodbody.SetActive(false);
	}
}
