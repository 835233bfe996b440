namespace UnityEngine.UI
{
    /// <summary>
    /// Tunes the colour of the graphic on its object: Brightness scales it (1 keeps it) and
    /// Satruation blends it from grey (0) to full colour (1).
    /// </summary>
    public class ColorTune : MonoBehaviour
    {
        float m_brightness = 1f;
        float m_saturation = 1f;
        Color m_baseColor;
        Graphic m_graphic;

        public float Brightness
        {
            get { return m_brightness; }
            set { m_brightness = value; Apply(); }
        }

        public float Satruation
        {
            get { return m_saturation; }
            set { m_saturation = value; Apply(); }
        }

        void Apply()
        {
            if (m_graphic == null)
            {
                m_graphic = GetComponent<Graphic>();
                if (m_graphic == null)
                    return;
                m_baseColor = m_graphic.color;
            }
            float grey = m_baseColor.grayscale;
            Color c = Color.Lerp(new Color(grey, grey, grey, m_baseColor.a), m_baseColor, m_saturation);
            m_graphic.color = new Color(c.r * m_brightness, c.g * m_brightness, c.b * m_brightness, m_baseColor.a);
        }
    }
}
