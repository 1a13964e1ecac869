// Stand-in for UnityEngine.AnimationClip (Unity engine): a plain named holder with a length, no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
