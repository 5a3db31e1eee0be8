/*
 * Abstract contract for a screen that a BaseViewContext initialises, opens and closes, and to
 * which it routes selection and back-button input.
 */
using System;
using UnityEngine;

using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.MVC
{

    /// <summary>
    /// Base class for any 'Screens' of type 'View' to derive from.
    /// </summary>
    public abstract class BaseView : MonoBehaviour, IKeyed
    {
        public abstract BaseViewContext Context { get; }

        public abstract BaseViewSelectable StartSelectable { get; }

        public abstract string Key { get; }

        public abstract void Init(BaseViewContext context);

        /// <summary>
        /// The context opens a view only inside the old view's onClose, and records it as active
        /// only once onOpen is invoked.
        /// </summary>
        public abstract void Open(Action onOpen);
        public abstract void Close(Action onClose);
        public abstract bool OnBackButton();
        public abstract void ForceClosed();

        public abstract void UpdateSelectable(BaseViewSelectable newActiveSelectable);
    }
}
