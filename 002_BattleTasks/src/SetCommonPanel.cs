/*
 * Builds a column of text lines and images under the "Container" child from an array of strings,
 * reusing pooled instances between calls. Entries starting with "--" are image specs and all
 * others are text; text starting with "<a" becomes a clickable link. SetItem counts each kind,
 * grows the two pools, fills them in array order through SetTxt and SetImage, then hides unused
 * pool entries. Awake must run first so the container and both prefabs are loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetCommonPanel : MonoBehaviour
{
    Transform m_Trans;
    GameObject TxtObj;
    GameObject HypObj;
    /// <summal>
    /// 文本对象缓冲区
    /// </summal>
    List<GameObject> objSetList = new List<GameObject>();
    /// <summal>
    /// 图片对象缓冲区
    /// </summal>
    List<GameObject> imageSetList = new List<GameObject>();
    void Awake()
    {
        m_Trans = this.transform.Find("Container");
        TxtObj = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + "TxtObj") as GameObject;
        HypObj = UnityEngineExt.AssetManager.Load(ResourcePath.UIItemPath + "HypeLinkObj") as GameObject;
    }
    public void SetItem(string[] arr)
    {
        int txtCount = 0;
        int imgCount = 0;
        for (int g = 0; g < arr.Length; g++)
        {
            if (!arr[g].StartsWith("--"))
            {
                txtCount++;
            }
            else
            {
                imgCount++;
            }
        }
        // The pools only grow and are never trimmed, so a later shorter array reuses the first
        // entries. For example, {"Title", "--img:...", "Body"} needs two text objects and one
        // image object.
        while (objSetList.Count < txtCount)
        {
            GameObject item = Instantiate<GameObject>(TxtObj);
            objSetList.Add(item);
        }
        while (imageSetList.Count < imgCount)
        {
            GameObject item = Instantiate<GameObject>(HypObj);
            imageSetList.Add(item);
        }
        int txtIndex = 0;
        int hypIndex = 0;
        for (var j = 0; j < arr.Length; j++)
        {
            if (!arr[j].StartsWith("--"))
            {
                SetTxt(arr[j], objSetList[txtIndex], j);
                txtIndex++;
                continue;
            }
            SetImage(arr[j], imageSetList[hypIndex]);
            hypIndex++;
        }
        // Leftover pooled objects from an earlier, longer array are deactivated rather than
        // destroyed.
        for (int n = txtCount; n < objSetList.Count; n++)
        {
            objSetList[n].gameObject.SetActive(false);
        }
        for (int n = imgCount; n < imageSetList.Count; n++)
        {
            imageSetList[n].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// index is the entry's position in the whole array, not among text entries, so only a text
    /// entry at position 0 gets the larger font.
    /// </summary>
    void SetTxt(string str, GameObject text, int index)
    {
        text.transform.SetParent(m_Trans, false);
        text.gameObject.SetActive(true);
        Button thisButton = text.GetComponent<Button>();
        // Pooled buttons keep listeners from earlier calls, so they are cleared first; otherwise a
        // reused object could still open an old link.
        thisButton.onClick.RemoveAllListeners();
        Text content = text.GetComponent<Text>();
        string TxtStr = string.Empty;
        // For a link, the URL is taken between the first and last double quote, and the label
        // between the first '>' and the last '<'. For example, <a href="x">Play</a> gives the URL
        // x and the label Play.
        if (str.StartsWith("<a"))
        {
            AudioPlayer audioPlayer = new AudioPlayer();
            int urlStart = str.IndexOf('"');
            int urlEnd = str.LastIndexOf('"');
            audioPlayer.URL = str.Substring(urlStart + 1, urlEnd - urlStart - 1);
            int staIndex = str.IndexOf(">");
            int endIndex = str.LastIndexOf("<");
            TxtStr = str.Substring(staIndex + 1, endIndex - (staIndex + 1));
            thisButton.onClick.AddListener(audioPlayer.audioObj1);
        }
        else
        {
            TxtStr = str;
        }
        content.text = TxtStr;
        Font font = UnityEngineExt.AssetManager.Load<Font>("Fonts/Font2");
        Font font2 = UnityEngineExt.AssetManager.Load<Font>("Fonts/Font1");
        content.fontStyle = FontStyle.Normal;
        if (index != 0)
        {
            content.font = font;
            content.fontSize = 35;
        }
        else
        {
            content.font = font2;
            content.fontSize = 40;
        }
        // Text width follows the container's current width.
        Rect rect = m_Trans.GetComponent<RectTransform>().rect;
        content.GetComponent<LayoutElement>().preferredWidth = rect.width;
    }
    void SetImage(string str, GameObject go)
    {
        string imageStr = string.Empty;
        float size = 0;
        // This strips every "&quot;/" before any index is searched, so all offsets refer to the
        // cleaned string.
        string subStr = str.Replace("&quot;/", string.Empty);
        int startIdx = subStr.IndexOf("img:");
        int selecIndex = subStr.IndexOf("sz:");
        int indexStr = subStr.IndexOf("/>");
        // There are three cases: with no "sz:", the image fills the container width; otherwise the
        // size and name are cut out around whichever of "img:" or "sz:" comes later.
        if (selecIndex < 0)
        {
            //如果搜索不到说明 没有sz标签 image尺寸需要适配为
            imageStr = subStr.Substring(startIdx + 4, indexStr - (startIdx + 4)).Replace("\"/", string.Empty);
            Rect rect = m_Trans.GetComponent<RectTransform>().rect;
            size = rect.width;
        }
        else if (startIdx >= selecIndex)
        {
            //如果搜索到说明 有sz标签 取出图片size尺寸
            imageStr = subStr.Substring(startIdx + 4, indexStr - (startIdx + 4)).Replace("\"/", string.Empty);
            // The size text starts six characters after where "sz:" begins and runs up to "img:"
            // or "/>".
            size = float.Parse(subStr.Substring(selecIndex + 6, startIdx - (selecIndex + 6)));
        }
        else
        {
            //如果搜索到说明 有sz标签 取出图片size尺寸
            imageStr = subStr.Substring(startIdx + 4, selecIndex - (startIdx + 4)).Replace("\"/", string.Empty);
            size = int.Parse(subStr.Substring(selecIndex + 6, indexStr - (selecIndex + 6)));
        }
        go.transform.SetParent(m_Trans, false);
        go.gameObject.SetActive(true);
        Image img = go.GetComponent<Image>();
        Sprite img2 = UnityEngineExt.AtlasManager.LoadSprite(imageStr);
        img.overrideSprite = img2;
        Rect spriteRect = img2.rect;
        // The height keeps the sprite's aspect ratio: a 200×100 sprite shown at size 300 has a
        // ratio of 2, so its height is 150.
        float imageLength = spriteRect.width / img2.rect.height;
        img.GetComponent<LayoutElement>().preferredWidth = size;
        img.GetComponent<LayoutElement>().preferredHeight = size / imageLength;
    }
    /// <summary>
    /// Each link gets its own instance, so every button's handler opens its own URL and then plays
    /// the sound.
    /// </summary>
    private sealed class AudioPlayer
    {
        internal string URL;
        internal void audioObj1()
        {
            Application.OpenURL(URL);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
    }
}
