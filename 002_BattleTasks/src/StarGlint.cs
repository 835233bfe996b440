/*
 * Twinkles seven child star images and flickers a "stuff" image. Each frame, Update sets the stuff
 * alpha from Perlin noise and starts a fade cycle for any star whose flag is set. A cycle clears
 * the flag, fades the star in and then out with random durations, and sets the flag again at the
 * end, so each star loops on its own timing.
 */
using System;
using System.Collections.Generic;
using UnityEngineExt;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarGlint : MonoBehaviour {
    List<Image> stars = new List<Image>();
    Image[] starsArray;
    List<bool> bool_stars = new List<bool>();
    Image stuff;
    // Use this for initialization
    void Start () {
        stuff = this.transform.Find ("stuff").GetComponent<Image> ();
        stars.Clear ();
        for (int i = 0; i < 7; i++)
        {
            stars.Add (this.transform.Find ("star"+i).GetComponent<Image>());
            // Every flag starts true, so all stars begin their first cycle on the first Update;
            // Update indexes bool_stars and starsArray with the same i, so both must keep the same
            // length.
            bool_stars.Add (true);
        }
        starsArray = stars.ToArray ();
        // Flags follow the array order after Shuffle, not the number in the child's name.
        starsArray.Shuffle ();
    }
    void double_s_tar(Image image,float posX,int index){
        // A zero duration sets alpha to 0.2 at once, so each cycle starts from a dim star.
        DG.Tweening.ShortcutExtensions46.DOFade(image, 0.2f, 0f);
        var fadeInTime = UnityEngine.Random.Range(1f, 3f);
        var s = new
        {
            star = image,
            num2 = UnityEngine.Random.Range(1f, 2f),
            index = index
        };
        TweenCallback callback2 = delegate()
        {
            DG.Tweening.ShortcutExtensions46.DOFade(s.star, 0f, s.num2).OnComplete(delegate ()
            {
                // The flag is set again only after the fade-out, so Update never starts a second
                // cycle on a star that is still fading.
                this.bool_stars[s.index] = true;
            });
        };
        DG.Tweening.ShortcutExtensions46.DOFade(s.star, 1f, fadeInTime).OnComplete(callback2);
    }
    // Update is called once per frame
    void Update () {
        // Sampling noise along Time.time gives an alpha that changes smoothly from frame to frame.
        var num = Mathf.PerlinNoise (0f, Time.time);
        stuff.color = new UnityEngine.Color(1f,1f,1f,num);
        for (int i = 0; i < starsArray.Length; i++)
        {
            if (bool_stars[i])
            {
                bool_stars[i] = false;
                double_s_tar(starsArray[i], i * 0.2f + 0.2f, i);
            }
        }
    }
}
