using DG.Tweening;
using UnityEngine;

public class CandyDynamic : BaseDynamic
{
    Transform m_CandyLabel;

    // Start is called before the first frame update
    protected override void StartDynamic()
    {
        m_CandyLabel = TerrainBlock.Find("Candy Label");

        // Kills earlier tweens on the label so a second start does not stack rotations.
        m_CandyLabel.DOKill();

        Vector3 euler = m_CandyLabel.eulerAngles;

        float x = euler.x;

        euler = m_CandyLabel.eulerAngles;
        float y = euler.y;

        // Starts at -40 degrees about Z and swings linearly to +40 over 2 seconds, back and forth
        // forever.
        m_CandyLabel.rotation = Quaternion.Euler(x, y, -40.0f);
        m_CandyLabel.DORotate(new Vector3(x, y, 40.0f), 2.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    // Update is called once per frame
    protected override void UpdateDynamic()
    {
    }
}
