// Stand-in for the Unity engine: the UnityEngine.UI components the game's views use.
namespace UnityEngine.UI;

public abstract class UIBehaviour : MonoBehaviour { }

public abstract class Graphic : UIBehaviour
{
    public virtual Material material { get; set; }
    public bool raycastTarget { get; set; } = true;
}

public abstract class MaskableGraphic : Graphic { }

public class Image : MaskableGraphic
{
    public Sprite sprite { get; set; }
}

public class Text : MaskableGraphic
{
    public virtual string text { get; set; } = "";
    public Font font { get; set; }
}

public class Selectable : UIBehaviour { }

public class InputField : Selectable
{
    public string text { get; set; } = "";
}

public class Slider : Selectable
{
    float m_value;

    // Kept between the default minValue and maxValue, 0 and 1.
    public float value { get => m_value; set => m_value = System.Math.Clamp(value, 0f, 1f); }
}

public class ScrollRect : UIBehaviour
{
    public RectTransform content;
    public float verticalNormalizedPosition { get; set; } = 1f;
}
