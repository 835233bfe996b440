using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Chart point whose object name carries its entry index after "point" (BrokenLinePopup names them so); hovering or
/// pressing it shows that entry's score and rank.
/// </summary>
public class UpdataScoreData : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IEventSystemHandler
{
	private BrokenLinePopup brokenLinePopup;
	public void OnPointerEnter(PointerEventData eventData)
	{
		// Throws if the name is shorter than five characters or its tail is not an integer.
		int rankIndex = int.Parse(base.transform.name.Substring(5));
		if (brokenLinePopup == null)
		{
			brokenLinePopup = Utility.FindInParents<BrokenLinePopup>(base.gameObject);
		}
		brokenLinePopup.UpdataScoreAndRank(rankIndex);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		int rankIndex;
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
		rankIndex = int.Parse(base.transform.name.Substring(5));
		if (brokenLinePopup == null)
		{
			brokenLinePopup = Utility.FindInParents<BrokenLinePopup>(base.gameObject);
		}
		brokenLinePopup.UpdataScoreAndRank(rankIndex);
	}
	private void Awake()
	{
		brokenLinePopup = Utility.FindInParents<BrokenLinePopup>(base.gameObject);
	}
}
