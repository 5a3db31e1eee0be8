/*
 * Opens a view by key on a context, and runs an optional follow-up action once that view reports
 * it has opened.
 */
using UnityEngine;

using Norvonor.LPEngine.Actions;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Action for Opening Views from invocation.
    /// </summary>
    public class OpenViewAction : BaseAction
    {
        [KeyedStringDropdown(typeof(BaseView))]
        [SerializeField]
        private string _key;

        [Header("Optional:")]
        [SerializeField]
        private BaseViewContext _context;

        [SerializeField]
        private BaseAction _onViewOpened;

        public override void DoAction()
        {
            // With no context assigned, the nearest one on this object or its parents is found and
            // kept, so later calls reuse it. If none is found, the action does nothing.
            if (_context == null)
            {
                _context = gameObject.GetComponentInParent<BaseViewContext>();
            }

            if (_context != null)
            {
                _context.OpenView(_key, OnViewOpened);
            }
        }

        private void OnViewOpened()
        {
            if (_onViewOpened != null)
            {
                _onViewOpened.DoAction();
            }
        }
    }
}
