// Stand-in for Unity's UI controls (UnityEngine.UI): the state that the game's code sets and reads.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Button : Component
    {
    }
}
