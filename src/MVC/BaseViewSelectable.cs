using UnityEngine;
using Norvonor.LPEngine.Actions;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// An item of a view that the selection moves between; each direction names its neighbour.
    /// </summary>
    public class BaseViewSelectable : MonoBehaviour
    {
        [SerializeField]
        private BaseViewSelectable _up;
        [SerializeField]
        private BaseViewSelectable _down;
        [SerializeField]
        private BaseViewSelectable _left;
        [SerializeField]
        private BaseViewSelectable _right;

        /// <summary>
        /// Shown while this item is selected.
        /// </summary>
        [SerializeField]
        private GameObject _highlight;

        /// <summary>
        /// The interact input counts as handled only when this action is assigned.
        /// </summary>
        [SerializeField]
        private BaseAction _onInteract;

        /// <summary>
        /// Gives the neighbour in the direction pressed this frame; true when there is one.
        /// </summary>
        public virtual bool OnSelectedUpdate(out BaseViewSelectable next)
        {
            Vector2 direction = GameManager.INPUT.GetDirectionDown();
            next = direction.y > 0 ? _up : direction.y < 0 ? _down : direction.x < 0 ? _left : direction.x > 0 ? _right : null;
            return next != null;
        }

        public virtual void OnSelect()
        {
            _highlight.SetActive(true);
        }

        public virtual void OnDeselect()
        {
            _highlight.SetActive(false);
        }

        public virtual bool OnInteract()
        {
            if (_onInteract != null)
            {
                _onInteract.DoAction();
                return true;
            }
            return false;
        }

        public virtual void OnViewOpened(BaseView view)
        {
        }
    }
}
