using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

/// <summary>
/// An emoji in the emoji panel's list: the emoji it shows, its icon and its toggle, read by the
/// slot it is dropped on.
/// </summary>
public class EmojiItem : MonoBehaviour
{
    public EmojiConfig m_emojiConfig;
    public Sprite m_icoSprite;
    public Toggle m_tog;

    public void SetContent(EmojiConfig config)
    {
        m_emojiConfig = config;
        m_icoSprite = AtlasManager.LoadSprite(config.Icon);
        m_tog = GetComponent<Toggle>();
    }
}
