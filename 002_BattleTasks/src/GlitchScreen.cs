/*
 * Drives a glitch overlay built from UI Images. Start clones a BackgroundFlash child into listB
 * and a FlashTruth child into listA, giving each strip a random height, alpha and vertical
 * position. Play shows everything and sends listA strips into endless DOTween chains, some
 * jittering in place and the rest falling and respawning. It also starts one MoveFlash coroutine
 * per listB block and stores each handle in listCoroutine. Stop hides both lists in five widening
 * batches, killing tweens and stopping coroutines by matching index, so Start must run before Play
 * and Play before Stop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GlitchScreen : MonoBehaviour
{
    /// <summary>
    /// Display resolution cached in Start; every position and range below is derived from it in
    /// local UI units.
    /// </summary>
    private Resolution res = new Resolution();

    private List<GameObject> listA = new List<GameObject>();
    private readonly int AGENT;
    private List<GameObject> listB = new List<GameObject>();
    /// <summary>
    /// Entry i is the coroutine animating listB[i], because RandomPositionB adds them in list
    /// order; OnStop relies on that pairing.
    /// </summary>
    private List<Coroutine> listCoroutine = new List<Coroutine>();

    [SerializeField]
    public List<Color> m_Colors;
    private readonly float MINTIME;
    private readonly int MINSPLIT;
    private readonly float X_OFF;
    private readonly float Y_OFF;

    void Start()
    {
        //init
        res = Screen.currentResolution;
        var backgroundFlash = transform.Find("BackgroundFlash").gameObject;
        listB.Add(backgroundFlash);
        GameObject go;
        // SetParent with worldPositionStays false keeps the template's local layout on each clone;
        // listB ends with MINSPLIT entries when MINSPLIT is at least 1.
        for (int i = 0; i < MINSPLIT - 1; i++)
        {
            go = Instantiate(backgroundFlash);
            go.transform.SetParent(gameObject.transform, false);
            listB.Add(go);
        }
        var flashTruth = transform.Find("FlashTruth").gameObject;
        listA.Add(flashTruth);
        float rand_y;
        for (int i = 0; i < AGENT + 6; i++)
        {
            go = Instantiate(flashTruth);
            go.transform.SetParent(gameObject.transform, false);
            // The integer overload of Random.Range excludes its maximum, so clones start between
            // minus half the height and one unit below plus half.
            rand_y = Random.Range(-res.height / 2, res.height / 2);
            go.transform.localPosition = new Vector2(0, rand_y);
            listA.Add(go);
        }
        RectTransform rt;
        int rand_i;
        float alpha;
        Color c;
        Vector2 size;
        for (int i = 0; i < listA.Count; i++)
        {
            go = listA[i];
            // Each strip ends up 6, 7 or 8 units tall, white at 30 to 60 percent opacity.
            rand_i = Random.Range(6, 9);
            alpha = Random.Range(0.3f, 0.6f);
            c = new Color(1, 1, 1, alpha);
            go.GetComponent<Image>().color = c;
            rt = go.GetComponent<RectTransform>();
            size = rt.sizeDelta;
            size.y = rand_i;
            rt.sizeDelta = size;
        }
    }

    public void Play()
    {
        GameObject go;
        for (int i = 0; i < listA.Count; i++)
        {
            go = listA[i];
            go.SetActive(true);
            // The first AGENT strips jitter around their spot, and the rest fall off the bottom
            // and respawn.
            if (i < AGENT) MoveTruth1(go);
            else MoveTruth2(go);
        }

        RandomPositionB();
    }

    public void Stop()
    {
        StartCoroutine(OnStop());
    }

    IEnumerator OnStop()
    {
        var randomSpac = 5;
        var start_a = 0;
        var start_b = 0;
        int split_a, split_b;
        for (int step = 0; step < randomSpac; step++)
        {
            // Cumulative cut-offs: with 10 strips the batches end at 2, 4, 6, 8 and 10.
            split_a = (int)((float)listA.Count * (float)(step + 1) / randomSpac);
            split_b = (int)((float)listB.Count * (float)(step + 1) / randomSpac);
            // The last step forces the full count so float truncation cannot leave trailing items
            // visible.
            if (step == 4)
            {
                split_a = listA.Count;
                split_b = listB.Count;
            }

            for (int i = start_a; i < split_a; i++)
            {
                listA[i].SetActive(false);
                // Killing the transform's tweens also stops the OnComplete chains in MoveTruth1
                // and MoveTruth2, which would otherwise restart forever.
                DOTween.Kill(listA[i].transform);
            }

            for (int i = start_b; i < split_b; i++)
            {
                listB[i].SetActive(false);
                // The guard covers blocks that never got a coroutine, such as when Stop runs
                // before Play.
                if (i < listCoroutine.Count) StopCoroutine(listCoroutine[i]);
            }

            start_a = split_a;
            start_b = split_b;
            // The pauses grow from 0.2 to 0.6 seconds, about 2 seconds in total.
            yield return new WaitForSeconds(0.1f * (step + 2));
        }

        // Clearing keeps indices aligned with listB for the next Play.
        listCoroutine.Clear();
    }

    void MoveTruth1(GameObject go)
    {
        var truth = res.height * 0.2f;
        Vector3 pos = go.transform.localPosition;
        // The target window is ±20% of the height, clamped to the screen: with height 1080 and y
        // 400, it runs from 184 to 540 (616 clamped).
        var min = pos.y - truth < -res.height * 0.5f ? -res.height * 0.5f : pos.y - truth;
        var max = pos.y + truth > res.height * 0.5f ? res.height * 0.5f : pos.y + truth;
        var callback = Random.Range(min, max);

        var pos_e = Random.Range(0.1f, 0.3f);

        // Each finished tween schedules the next one, so the strip keeps moving until OnStop kills
        // it.
        go.transform.DOLocalMoveY(callback, pos_e).SetEase(Ease.Linear).OnComplete(() => MoveTruth1(go));
    }

    void MoveTruth2(GameObject go)
    {
        // Both bounds sit at or below the bottom edge, so the strip always falls off-screen.
        var pos_y = Random.Range(-(float)res.height / 2f, (float)(-res.height / 2 - 100));
        var wait_random_time = Random.Range(0.7f, 1.5f);
        go.transform.DOLocalMoveY(pos_y, wait_random_time).SetEase(Ease.Linear).OnComplete(() =>
        {
            // The strip respawns somewhere in the upper half, then falls again.
            var random_pos_y = Random.Range(0f, (float)res.height);
            go.transform.localPosition = new Vector2(0, random_pos_y);
            MoveTruth2(go);
        });
    }

    void RandomPositionB()
    {
        for (int i = 0; i < listB.Count; i++)
        {
            listB[i].SetActive(true);
            listCoroutine.Add(StartCoroutine(MoveFlash(listB[i], Random.Range(0.1f, 0.3f))));
        }
    }

    IEnumerator RandomPos_(GameObject go, float time, bool randomPos)
    {
        while (true)
        {
            Vector2 pos = go.transform.localPosition;
            if (randomPos)
            {
                var truth = res.height * 0.2f;
                var cur_y = go.transform.localPosition.y;
                var min = cur_y - truth < -res.height * 0.5f ? -res.height * 0.5f : cur_y - truth;
                var max = cur_y + truth > res.height * 0.5f ? res.height * 0.5f : cur_y + truth;
                pos.y = pos.y + Random.Range(min, max);
            }
            else
            {
                var offset = Random.Range(res.height * 0.1f, res.height * 0.3f);
                float bottom = -res.height / 2 - 100;
                pos.y = pos.y - offset;
                if (pos.y < bottom) pos.y = -pos.y;
            }
            go.transform.localPosition = pos;
            yield return new WaitForSeconds(time);
        }
    }

    IEnumerator MoveFlash(GameObject go, float time)
    {
        while (true)
        {
            float sx, sy;
            sx = Random.Range(X_OFF, Y_OFF);
            sy = Random.Range(X_OFF, sx);
            // Re-draws the height until the block's area drops to MINTIME or below.
            while (sx * sy > MINTIME)
            {
                var max = Y_OFF * 0.9f;
                sy = Random.Range(X_OFF, max);
            }

            Vector2 outer_range = new Vector2(sx, sy);
            go.GetComponent<RectTransform>().sizeDelta = outer_range;

            Color color = m_Colors[Random.Range(0, m_Colors.Count)];
            go.GetComponent<Image>().color = color;

            // Subtracting half the resolution turns the draw into centre-origin coordinates
            // covering the whole screen.
            var x = Random.Range(0f, (float)res.width) - res.width / 2;
            var y = Random.Range(0f, (float)res.height) - res.height / 2;

            Vector2 pos_init = new Vector2(x, y);
            go.transform.localPosition = pos_init;

            yield return new WaitForSeconds(time);
        }
    }
}
