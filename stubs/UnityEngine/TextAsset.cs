// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a file under Resources/.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
