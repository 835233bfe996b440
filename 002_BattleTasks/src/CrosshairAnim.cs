/*
 * Grows the crosshair's rect by 30 units on each axis when the nitro skill fires, then lets it
 * shrink back after half the nitro cooldown. OnEnable subscribes to skill changes, and a nitro
 * change sets isExpanding and starts a coroutine that clears it. Update lerps the size by a
 * progress value that rises twice as fast as it falls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Configs;

public class CrosshairAnim : MonoBehaviour
{
    List<Transform> anchors = new List<Transform>();
    Vector2 originalSize, currentSize, expandedSize;
    float progress, nitroCooldown;
    bool isExpanding;
    Coroutine resetRoutine;

    void Start()
    {
        originalSize = GetComponent<RectTransform>().sizeDelta;
        expandedSize = new Vector2(originalSize.x + 30, originalSize.y + 30);

        for (var i = 0; i < transform.childCount; ++i)
        {
            anchors.Add(transform.Find("maodian" + i));
        }

        // CD is divided by 1000, so a configured 4000 gives 4 seconds, and the crosshair stays
        // expanded for 2 seconds.
        nitroCooldown = ConfigManager.GetSkillConfig(Global.NitroID).CD / 1000f;
    }

    void OnEnable()
    {
        isExpanding = false;
        Aircraft.Self.onSkillChanged.AddListener(OnSkillChanged);
    }

    void OnDisable()
    {
        Aircraft.Self.onSkillChanged.RemoveListener(OnSkillChanged);
        // Stopping the pending reset here means it cannot fire while the crosshair is disabled.
        if (resetRoutine != null)
        {
            StopCoroutine(resetRoutine);
            resetRoutine = null;
        }
    }

    void OnSkillChanged(string id, SkillSlot skill, SkillAction action)
    {
        if (skill.Id == Global.NitroID)
        {
            isExpanding = true;
            resetRoutine = StartCoroutine(ResetExpandAfterDelay());
        }
    }

    IEnumerator ResetExpandAfterDelay()
    {
        yield return new WaitForSeconds(nitroCooldown * .5f);
        isExpanding = false;
    }

    void Update()
    {
        UpdateSize();
    }

    void UpdateSize()
    {
        if (isExpanding)
        {
            if (progress <= 1)
            {
                // Progress can step past 1 (or below 0 when shrinking), but Vector2.Lerp clamps t
                // to 0..1, so the size stops at the expanded or original size. At 16 per second,
                // growth takes about 1/16 s.
                progress += Time.smoothDeltaTime * 16;
            }
            currentSize = Vector2.Lerp(originalSize, expandedSize, progress);
            transform.GetComponent<RectTransform>().sizeDelta = currentSize;
            return;
        }

        if (progress >= 0)
        {
            // At 8 per second, shrinking from full size back to the original takes about 1/8 s.
            progress -= Time.smoothDeltaTime * 8;
        }
        currentSize = Vector2.Lerp(originalSize, expandedSize, progress);
        transform.GetComponent<RectTransform>().sizeDelta = currentSize;
    }
}
