using UnityEngine;
using UnityEngine.EventSystems;

public class ClickUpEvent : MonoBehaviour, IPointerUpHandler
{
    #region Methods

    void Awake()
    {
        // Assumes a PlanePaintPanel above this object; without one Update fails on release.
        mPanel = GetComponentInParent<PlanePaintPanel>();
    }

    // DeltaPos 에 대한 마우스 업 이벤트 가져오기
    public void OnPointerUp(PointerEventData eventData)
    {
        mPointer = eventData;
    } 

    private void Update()
    {
        // The up event only arms this; the work runs in Update while the left button's release is
        // still reported this frame, after the event has been handled.
        if(null != mPointer)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // Color Change
                mPanel.ChangeSliderColor();

                /* 마지막 움직임 반영 안되는 문제 해결을 위해
                 * 마우스 업 이벤트가 처리 된 다음 해당 프레임에서
                 * 팔레트 색 반영 하도록 구현
                 */

                if (mPanel.RIsChanged)
                {
                    // Each pending channel is applied once, then its flag is cleared so a later
                    // release does not resend it. Channel index: 0 red, 1 green, 2 blue.
                    mPanel.OnValueChanged(mPanel.RColor, 0);
                    mPanel.RIsChanged = false;
                }

                if (mPanel.GIsChanged)
                {
                    mPanel.OnValueChanged(mPanel.GColor, 1);
                    mPanel.GIsChanged = false;
                }

                if (mPanel.BIsChanged)
                {
                    mPanel.OnValueChanged(mPanel.BColor, 2);
                    mPanel.BIsChanged = false;
                }

                //init
                mPointer = null;
            }
           
        }
    }
    #endregion Methods

    #region Variables

    private PlanePaintPanel mPanel = null;

    // DeltaPos 에 대한 마우스 업 이벤트
    private PointerEventData mPointer = null;

    #endregion Variables

}
