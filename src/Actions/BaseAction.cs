using UnityEngine;

namespace Norvonor.LPEngine.Actions
{
    /// <summary>
    /// A component that does one thing when invoked, so views and contexts can trigger behaviour
    /// set up on other objects.
    /// </summary>
    public abstract class BaseAction : MonoBehaviour
    {
        public abstract void DoAction();
    }
}
