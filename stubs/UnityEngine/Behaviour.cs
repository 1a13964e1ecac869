// Stand-in for UnityEngine.Behaviour (Unity engine): plain, no rendering.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (this is MonoBehaviour behaviour)
                    Lifecycle.AfterEnabledChange(behaviour);
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }
}
