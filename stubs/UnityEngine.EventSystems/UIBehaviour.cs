// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): plain, no rendering.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
