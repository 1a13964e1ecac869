// Stand-in for UnityEngine.CanvasGroup (Unity engine): a UI group's alpha and raycast flags as plain state, nothing is drawn.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float alphaValue = 1f;
        [SerializeField] bool blocksRaycastsValue = true;
        [SerializeField] bool ignoreParentGroupsValue;

        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get => blocksRaycastsValue; set => blocksRaycastsValue = value; }
        public bool ignoreParentGroups { get => ignoreParentGroupsValue; set => ignoreParentGroupsValue = value; }
    }
}
