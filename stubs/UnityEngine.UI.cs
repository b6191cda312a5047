// Stand-in for Unity's UI package (UnityEngine.UI): a Text and an Image hold what they would draw;
// the example prints them.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}
