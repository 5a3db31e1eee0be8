using System;
using UnityEngine;

using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Basiv implementation of a 'View'. Not practical use, mostly for reference.
    /// </summary>
    public class BasicView : BaseView
    {
        /// <summary>
        /// Actual Game Object to Toggle to show the view
        /// </summary>
        [SerializeField]
        private GameObject _root;

        /// <summary>
        /// Root object for each view to hold. Facilitates navigation between different Views.
        /// </summary>
        [SerializeField]
        private BaseStartSelectableProvider _startSelectableProvider;
        /// <summary>
        /// The back input counts as handled only when this action is assigned.
        /// </summary>
        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onBackButton;
        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onViewOpened;
        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onViewClosed;


        /// <summary>
        /// Associated Context
        /// </summary>
        private BaseViewContext _context;
        public override BaseViewContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Initial Selectable to interact with when the view is opened.
        /// </summary>
        public override BaseViewSelectable StartSelectable
        {
            get{ return _startSelectableProvider == null ? null : _startSelectableProvider.StartSelectable; }
        }

        /// <summary>
        /// Unique Identifier for Loopups.
        /// </summary>
        [SerializeField]
        private string _key;
        public override string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Caches the associated context, and disables the root object.
        /// </summary>
        /// <param name="context"></param>
        public override void Init(BaseViewContext context)
        {
            _context = context;
            _root.SetActive(false);
        }

        public override void Open(Action onOpen)
        {
            _root.SetActive(true);

            // Completion is reported before the selectables are notified, so the context already
            // treats this as the active view when they react.
            if (onOpen != null) { onOpen(); }

            var selectables = GetComponentsInChildren<BaseViewSelectable>();
            foreach (var selectable in selectables)
            {
                selectable.OnViewOpened(this);
            }
            if (_onViewOpened != null)
            {
                _onViewOpened.DoAction();
            }
        }

        public override void Close(Action onClose)
        {
            _root.SetActive(false);

            // Closes instantly, so the context's next view opens within this call.
            if (onClose != null) { onClose(); }

            if (_onViewClosed != null)
            {
                _onViewClosed.DoAction();
            }
        }

        public override bool OnBackButton()
        {
            if (_onBackButton != null)
            {
                _onBackButton.DoAction();
                return true;
            }
            return false;
        }

        public override void ForceClosed()
        {
            // Unlike Close, this skips the closed action.
            _root.SetActive(false);
        }

        public override void UpdateSelectable(BaseViewSelectable newActiveSelectable)
        {
            if (_startSelectableProvider != null)
            {
                _startSelectableProvider.OnSelectableUpdated(newActiveSelectable);
            }
        }
    }
}
