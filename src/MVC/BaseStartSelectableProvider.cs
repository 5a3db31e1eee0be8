using UnityEngine;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Gives a view the selectable to start on: the assigned one, until a newer selection is
    /// recorded, so a view opens again on its last selection.
    /// </summary>
    public class BaseStartSelectableProvider : MonoBehaviour
    {
        [SerializeField]
        private BaseViewSelectable _startSelectable;
        public BaseViewSelectable StartSelectable
        {
            get { return _startSelectable; }
        }

        public void OnSelectableUpdated(BaseViewSelectable selectable)
        {
            _startSelectable = selectable;
        }
    }
}
