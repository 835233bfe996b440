/*
 * Lets the player rearrange the on-screen control buttons for one of four layouts selected by
 * PlayerPrefData.ControlMode (0 to 3), then keep the result or restore the defaults. Create caches
 * the Transforms under four layout roots and wires the two buttons. Each Show first copies the
 * active layout's current button positions into empty Standard* entries as its defaults. One frame
 * later it activates only that layout's root and moves its buttons to the working positions.
 * Positions move between Transform.position and PlayerPrefData as strings through
 * Utility.Vector3ToString and StringToVector3. Confirming writes the on-screen positions back and
 * closes the panel, while reset moves the buttons to the Standard* positions without writing
 * anything.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class SetControlBtnPanel : UIControllerBase
{
    /// <summary>
    /// enter1 saves and closes, and reset restores the defaults on screen; both are wired once in
    /// InitListen.
    /// </summary>
    Button enter1;
    Button reset;
    /// <summary>
    /// Caption naming the active layout; InitControlBtnPos sets it per ControlMode.
    /// </summary>
    Text text_CurSpeed;

    Transform leftContrlParent;//左摇杆
    /// <summary>
    /// The roots map to modes like this: leftContrlParent is mode 2, rightContrlParent (child
    /// "middlelayout") is mode 3, speedUp2ContrlParent is mode 1 and speedUp1ContrlParent is mode
    /// 0.
    /// </summary>
    Transform rightContrlParent;
    Transform speedUp2ContrlParent;
    Transform speedUp1ContrlParent;

    /// <summary>
    /// Mode-2 buttons, saved in the LeftControl* entries and defaulted from the
    /// StandardLeftControl* entries.
    /// </summary>
    Transform leftControlCurLeft;
    Transform leftControlCurRight;
    Transform leftControlCurCenter;//左摇杆中心位置
    Transform leftControlCurSpeedup;

    /// <summary>
    /// Mode-3 buttons, saved in the RightControl* entries and defaulted from the
    /// StandardRightControl* entries.
    /// </summary>
    Transform rightControlCurLeft;
    Transform rightControlCurRight;
    Transform rightControlCurCenter;//右摇杆中心位置
    Transform rightControlCurSpeedup;

    /// <summary>
    /// Mode-1 buttons. The 0 and 1 suffixes match the Pos0 and Pos1 entries, not the child names:
    /// Create maps them to CurLeft4, CurLeft3, CurCenter3 and CurCenter4.
    /// </summary>
    Transform speedUp2CurLeft0;
    Transform speedUp2CurLeft1;
    Transform speedUp2CurRight0;
    Transform speedUp2CurRight1;
    /// <summary>
    /// In every group, the SpeedUp fields are the ones RefreshVisible shows or hides.
    /// </summary>
    Transform speedUp2CurSpeedUpLeft;
    Transform speedUp2CurSpeedUpRight;

    /// <summary>
    /// Mode-0 buttons, saved in the SpeedUp1_* entries.
    /// </summary>
    Transform speedUp1CurLeft;
    Transform speedUp1CurRight;
    Transform speedUp1CurSpeedUpLeft;
    Transform speedUp1CurSpeedUpRight;

    /// <summary>
    /// Runs before any Show. RefreshCustomLayout, InitControlBtnPos, ResetLayout and SaveLastLayout
    /// all dereference these fields without null checks.
    /// </summary>
    public override void Create()
    {
        base.Create();

        // Transform.Find returns null for a missing path, so renaming a child in the prefab leaves
        // its field null. The first GetComponent or position access on it then throws.
        enter1 = transform.Find("panel/enter1").GetComponent<Button>();
        reset = transform.Find("panel/reset").GetComponent<Button>();
        text_CurSpeed = transform.Find("panel/curspeed").GetComponent<Text>();

        leftContrlParent = transform.Find("leftcontrol");
        rightContrlParent = transform.Find("middlelayout");
        speedUp2ContrlParent = transform.Find("SpeedUp2");
        speedUp1ContrlParent = transform.Find("SpeedUp1");

        leftControlCurLeft = leftContrlParent.Find("CurLeft");
        leftControlCurRight = leftContrlParent.Find("CurRight");
        leftControlCurCenter = leftContrlParent.Find("CurCenter");
        leftControlCurSpeedup = leftContrlParent.Find("CurSpeedUp");

        rightControlCurLeft = rightContrlParent.Find("CurLeft");
        rightControlCurRight = rightContrlParent.Find("CurRight");
        rightControlCurCenter = rightContrlParent.Find("CurCenter");
        rightControlCurSpeedup = rightContrlParent.Find("CurSpeedUp");

        // The numbering of the child names does not follow the field suffixes; keep this mapping
        // in sync with the SpeedUp2 save and reset code.
        speedUp2CurLeft0 = speedUp2ContrlParent.Find("CurLeft4");
        speedUp2CurLeft1 = speedUp2ContrlParent.Find("CurLeft3");
        speedUp2CurRight0 = speedUp2ContrlParent.Find("CurCenter3");
        speedUp2CurRight1 = speedUp2ContrlParent.Find("CurCenter4");
        speedUp2CurSpeedUpLeft = speedUp2ContrlParent.Find("CurCenterLeft");
        speedUp2CurSpeedUpRight = speedUp2ContrlParent.Find("CurCenterRight");

        speedUp1CurLeft = speedUp1ContrlParent.Find("CurLeft");
        speedUp1CurRight = speedUp1ContrlParent.Find("CurRight");
        speedUp1CurSpeedUpLeft = speedUp1ContrlParent.Find("CurCenterLeft");
        speedUp1CurSpeedUpRight = speedUp1ContrlParent.Find("CurCenterRight");

        // Listeners are added in Create rather than Show because AddListener does not deduplicate.
        // Adding them on every opening would make one click save or reset several times.
        InitListen();
        // Show calls this again, so a change to SpeedUpMode after Create is picked up on the next
        // opening.
        RefreshVisible();
    }

    /// <summary>
    /// The order matters: defaults are seeded before the delayed layout step parses them, and
    /// visibility is refreshed on every opening.
    /// </summary>
    public override void Show()
    {
        base.Show();
        // Must come before the coroutine. On the first opening for a mode, the working entries are
        // still empty until this call fills them, so InitControlBtnPos would otherwise parse empty
        // strings.
        RefreshCustomLayout();
        // Started, not called directly, so its body runs on the next frame, after this method has
        // returned.
        StartCoroutine(InitControlBtnPos());
        RefreshVisible();
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Applies to all four layouts regardless of ControlMode. For example, SpeedUpMode 1 hides all
    /// six speed-up buttons, while 0 or a negative value shows all six.
    /// </summary>
    void RefreshVisible()
    {
        if (PlayerPrefData.SpeedUpMode > 0)
        {
            leftControlCurSpeedup.gameObject.SetActive(false);
            rightControlCurSpeedup.gameObject.SetActive(false);
            speedUp2CurSpeedUpLeft.gameObject.SetActive(false);
            speedUp2CurSpeedUpRight.gameObject.SetActive(false);
            speedUp1CurSpeedUpLeft.gameObject.SetActive(false);
            speedUp1CurSpeedUpRight.gameObject.SetActive(false);
        }
        else
        {
            leftControlCurSpeedup.gameObject.SetActive(true);
            rightControlCurSpeedup.gameObject.SetActive(true);
            speedUp2CurSpeedUpLeft.gameObject.SetActive(true);
            speedUp2CurSpeedUpRight.gameObject.SetActive(true);
            speedUp1CurSpeedUpLeft.gameObject.SetActive(true);
            speedUp1CurSpeedUpRight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Seeds defaults for the active mode only. When a Standard* entry is empty, the button's
    /// current world position becomes both the Standard* default and the working position. Other
    /// modes are seeded the first time the panel is shown with them selected, and a ControlMode
    /// outside 0 to 3 writes nothing.
    /// </summary>
    void RefreshCustomLayout()
    {
        switch (PlayerPrefData.ControlMode)
        {
            case 0:
                // Only the left entry is tested, yet four entries are written. The speed-up pair
                // has its own test below, so its default is filled even when the others already
                // exist.
                if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp1_ControlLeftPos))
                {
                    PlayerPrefData.StandardSpeedUp1_ControlLeftPos = Utility.Vector3ToString(speedUp1CurLeft.position);
                    PlayerPrefData.StandardSpeedUp1_ControlRightPos = Utility.Vector3ToString(speedUp1CurRight.position);
                    PlayerPrefData.SpeedUp1_ControlLeftPos = PlayerPrefData.StandardSpeedUp1_ControlLeftPos;
                    PlayerPrefData.SpeedUp1_ControlRightPos = PlayerPrefData.StandardSpeedUp1_ControlRightPos;
                }
                if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos))
                {
                    PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp1CurSpeedUpLeft.position);
                    PlayerPrefData.StandardSpeedUp1_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp1CurSpeedUpRight.position);
                    PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos = PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos;
                    PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos = PlayerPrefData.StandardSpeedUp1_ControlSpeedUpRightPos;
                }
                break;
            case 1:
                // Only LeftPos0 is tested as the marker for all four mode-1 movement entries.
                if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlLeftPos0))
                {
                    PlayerPrefData.StandardSpeedUp2_ControlLeftPos0 = Utility.Vector3ToString(speedUp2CurLeft0.position);
                    PlayerPrefData.StandardSpeedUp2_ControlRightPos0 = Utility.Vector3ToString(speedUp2CurRight0.position);
                    PlayerPrefData.StandardSpeedUp2_ControlLeftPos1 = Utility.Vector3ToString(speedUp2CurLeft1.position);
                    PlayerPrefData.StandardSpeedUp2_ControlRightPos1 = Utility.Vector3ToString(speedUp2CurRight1.position);
                    PlayerPrefData.SpeedUp2_ControlLeftPos0 = PlayerPrefData.StandardSpeedUp2_ControlLeftPos0;
                    PlayerPrefData.SpeedUp2_ControlRightPos0 = PlayerPrefData.StandardSpeedUp2_ControlRightPos0;
                    PlayerPrefData.SpeedUp2_ControlLeftPos1 = PlayerPrefData.StandardSpeedUp2_ControlLeftPos1;
                    PlayerPrefData.SpeedUp2_ControlRightPos1 = PlayerPrefData.StandardSpeedUp2_ControlRightPos1;
                }
                if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos))
                {
                    PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp2CurSpeedUpLeft.position);
                    PlayerPrefData.StandardSpeedUp2_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp2CurSpeedUpRight.position);
                    PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos = PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos;
                    PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos = PlayerPrefData.StandardSpeedUp2_ControlSpeedUpRightPos;
                }
                break;
            case 2:
                // Tests the left button and also captures the rocker center, so all three movement
                // defaults for mode 2 are written together.
                if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlLeftPos))
                {
                    PlayerPrefData.StandardLeftControlLeftPos = Utility.Vector3ToString(leftControlCurLeft.position);
                    PlayerPrefData.StandardLeftControlRightPos = Utility.Vector3ToString(leftControlCurRight.position);
                    PlayerPrefData.StandardLeftControlRockerPos = Utility.Vector3ToString(leftControlCurCenter.position);
                    PlayerPrefData.LeftControlLeftPos = PlayerPrefData.StandardLeftControlLeftPos;
                    PlayerPrefData.LeftControlRightPos = PlayerPrefData.StandardLeftControlRightPos;
                    PlayerPrefData.LeftControlRockerPos = PlayerPrefData.StandardLeftControlRockerPos;
                }
                // The speed-up default is seeded on its own, just like the other modes' speed-up
                // pairs.
                if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlSpeedUpPos))
                {
                    PlayerPrefData.StandardLeftControlSpeedUpPos = Utility.Vector3ToString(leftControlCurSpeedup.position);
                    PlayerPrefData.LeftControlSpeedUpPos = PlayerPrefData.StandardLeftControlSpeedUpPos;
                }
                break;
            case 3:
                if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlLeftPos))
                {
                    PlayerPrefData.StandardRightControlLeftPos = Utility.Vector3ToString(rightControlCurLeft.position);
                    PlayerPrefData.StandardRightControlRightPos = Utility.Vector3ToString(rightControlCurRight.position);
                    PlayerPrefData.StandardRightControlRockerPos = Utility.Vector3ToString(rightControlCurCenter.position);
                    PlayerPrefData.RightControlLeftPos = PlayerPrefData.StandardRightControlLeftPos;
                    PlayerPrefData.RightControlRightPos = PlayerPrefData.StandardRightControlRightPos;
                    PlayerPrefData.RightControlRockerPos = PlayerPrefData.StandardRightControlRockerPos;
                }
                if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlSpeedUpPos))
                {
                    PlayerPrefData.StandardRightControlSpeedUpPos = Utility.Vector3ToString(rightControlCurSpeedup.position);
                    PlayerPrefData.RightControlSpeedUpPos = PlayerPrefData.StandardRightControlSpeedUpPos;
                }
                break;
        }
    }

    /// <summary>
    /// Called only from Create.
    /// </summary>
    void InitListen()
    {
        enter1.onClick.AddListener(SaveControlBtnPos);
        reset.onClick.AddListener(ResetControlBtnPos);
    }

    /// <summary>
    /// Moves the current mode's buttons to the Standard* positions captured by RefreshCustomLayout.
    /// Nothing is written, so the working entries keep the old layout until SaveLastLayout runs.
    /// </summary>
    void ResetLayout()
    {
        switch (PlayerPrefData.ControlMode)
        {
            case 0:
                speedUp1CurLeft.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp1_ControlLeftPos);
                speedUp1CurRight.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp1_ControlRightPos);
                speedUp1CurSpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos);
                speedUp1CurSpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp1_ControlSpeedUpRightPos);
                break;
            case 1:
                speedUp2CurLeft0.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlLeftPos0);
                speedUp2CurLeft1.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlLeftPos1);
                speedUp2CurRight0.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlRightPos0);
                speedUp2CurRight1.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlRightPos1);
                speedUp2CurSpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos);
                speedUp2CurSpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.StandardSpeedUp2_ControlSpeedUpRightPos);
                break;
            case 2:
                leftControlCurLeft.position = Utility.StringToVector3(PlayerPrefData.StandardLeftControlLeftPos);
                leftControlCurRight.position = Utility.StringToVector3(PlayerPrefData.StandardLeftControlRightPos);
                leftControlCurCenter.position = Utility.StringToVector3(PlayerPrefData.StandardLeftControlRockerPos);
                leftControlCurSpeedup.position = Utility.StringToVector3(PlayerPrefData.StandardLeftControlSpeedUpPos);
                break;
            case 3:
                rightControlCurLeft.position = Utility.StringToVector3(PlayerPrefData.StandardRightControlLeftPos);
                rightControlCurRight.position = Utility.StringToVector3(PlayerPrefData.StandardRightControlRightPos);
                rightControlCurCenter.position = Utility.StringToVector3(PlayerPrefData.StandardRightControlRockerPos);
                rightControlCurSpeedup.position = Utility.StringToVector3(PlayerPrefData.StandardRightControlSpeedUpPos);
                break;
        }
    }

    /// <summary>
    /// Runs one frame after Show: it activates the current mode's root, sets the caption and places
    /// each button at its working position.
    /// </summary>
    IEnumerator InitControlBtnPos()
    {
        // Waiting one frame means this runs after Show returns. Any position set during that frame
        // is overwritten below.
        yield return null;
        // All four roots are hidden first so that at most one is active after the switch. For a
        // ControlMode outside 0 to 3, none is reactivated and the caption keeps its old text.
        leftContrlParent.gameObject.SetActive(false);
        rightContrlParent.gameObject.SetActive(false);
        speedUp2ContrlParent.gameObject.SetActive(false);
        speedUp1ContrlParent.gameObject.SetActive(false);

        switch (PlayerPrefData.ControlMode)
        {
            case 0:
                speedUp1ContrlParent.gameObject.SetActive(true);
                // Each mode has its own caption id, looked up through StringManager.
                text_CurSpeed.text = StringManager.GetString("3623");
                // The working entries hold either the seeded default or the last saved layout. For
                // example, a button saved at world position (120, 80, 0) is parsed back here and
                // reassigned.
                speedUp1CurLeft.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlLeftPos);
                speedUp1CurRight.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlRightPos);
                speedUp1CurSpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos);
                speedUp1CurSpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos);
                break;
            case 1:
                speedUp2ContrlParent.gameObject.SetActive(true);
                text_CurSpeed.text = StringManager.GetString("3611");
                speedUp2CurLeft0.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlLeftPos0);
                speedUp2CurLeft1.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlLeftPos1);
                speedUp2CurRight0.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlRightPos0);
                speedUp2CurRight1.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlRightPos1);
                speedUp2CurSpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos);
                speedUp2CurSpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos);
                break;
            case 2:
                leftContrlParent.gameObject.SetActive(true);
                text_CurSpeed.text = StringManager.GetString("3615");
                // Mode 2 restores the rocker center along with the left, right and speed-up
                // buttons.
                leftControlCurLeft.position = Utility.StringToVector3(PlayerPrefData.LeftControlLeftPos);
                leftControlCurRight.position = Utility.StringToVector3(PlayerPrefData.LeftControlRightPos);
                leftControlCurCenter.position = Utility.StringToVector3(PlayerPrefData.LeftControlRockerPos);
                leftControlCurSpeedup.position = Utility.StringToVector3(PlayerPrefData.LeftControlSpeedUpPos);
                break;
            case 3:
                rightContrlParent.gameObject.SetActive(true);
                text_CurSpeed.text = StringManager.GetString("3619");
                rightControlCurLeft.position = Utility.StringToVector3(PlayerPrefData.RightControlLeftPos);
                rightControlCurRight.position = Utility.StringToVector3(PlayerPrefData.RightControlRightPos);
                rightControlCurCenter.position = Utility.StringToVector3(PlayerPrefData.RightControlRockerPos);
                rightControlCurSpeedup.position = Utility.StringToVector3(PlayerPrefData.RightControlSpeedUpPos);
                break;
        }
    }

    /// <summary>
    /// The reverse of the placement step in InitControlBtnPos: each button's world position for the
    /// current mode is turned into a string and stored in the working entries. The Standard*
    /// defaults are untouched, so reset still returns to the captured defaults.
    /// </summary>
    void SaveLastLayout()
    {
        switch (PlayerPrefData.ControlMode)
        {
            case 0:
                // Reads the on-screen position, so it includes any moves made since Show and any
                // reset applied by ResetLayout.
                PlayerPrefData.SpeedUp1_ControlLeftPos = Utility.Vector3ToString(speedUp1CurLeft.position);
                PlayerPrefData.SpeedUp1_ControlRightPos = Utility.Vector3ToString(speedUp1CurRight.position);
                PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp1CurSpeedUpLeft.position);
                PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp1CurSpeedUpRight.position);
                break;
            case 1:
                PlayerPrefData.SpeedUp2_ControlLeftPos0 = Utility.Vector3ToString(speedUp2CurLeft0.position);
                PlayerPrefData.SpeedUp2_ControlLeftPos1 = Utility.Vector3ToString(speedUp2CurLeft1.position);
                PlayerPrefData.SpeedUp2_ControlRightPos0 = Utility.Vector3ToString(speedUp2CurRight0.position);
                PlayerPrefData.SpeedUp2_ControlRightPos1 = Utility.Vector3ToString(speedUp2CurRight1.position);
                PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp2CurSpeedUpLeft.position);
                PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp2CurSpeedUpRight.position);
                break;
            case 2:
                PlayerPrefData.LeftControlLeftPos = Utility.Vector3ToString(leftControlCurLeft.position);
                PlayerPrefData.LeftControlRightPos = Utility.Vector3ToString(leftControlCurRight.position);
                PlayerPrefData.LeftControlRockerPos = Utility.Vector3ToString(leftControlCurCenter.position);
                PlayerPrefData.LeftControlSpeedUpPos = Utility.Vector3ToString(leftControlCurSpeedup.position);
                break;
            case 3:
                PlayerPrefData.RightControlLeftPos = Utility.Vector3ToString(rightControlCurLeft.position);
                PlayerPrefData.RightControlRightPos = Utility.Vector3ToString(rightControlCurRight.position);
                PlayerPrefData.RightControlRockerPos = Utility.Vector3ToString(rightControlCurCenter.position);
                PlayerPrefData.RightControlSpeedUpPos = Utility.Vector3ToString(rightControlCurSpeedup.position);
                break;
        }
    }

    /// <summary>
    /// Handler for enter1: writes the layout, plays a sound and passes panelInfo to
    /// UIManager.CloseUI. The save comes first so the positions are read before the close call.
    /// </summary>
    void SaveControlBtnPos()
    {
        SaveLastLayout();
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        UIManager.CloseUI(panelInfo);
    }

    /// <summary>
    /// Handler for reset: it only restores the defaults on screen and leaves the panel open. A
    /// later Show reapplies the working entries, so the reset is lost unless enter1 saves it first.
    /// </summary>
    void ResetControlBtnPos()
    {
        ResetLayout();
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
}
