/*
 * Owns a set of keyed views under one root object and keeps one active view, moving a single
 * selection between selectables and feeding it interact and back-button input each frame.
 * EnterContext shows the root, builds the key lookup once and opens the start view. ExitContext
 * closes the active view and runs the exit action. ForceClosed force-closes the view without that
 * action. Opening a view closes the current one first, and records the new view only when it
 * reports it has opened; a flag blocks other opens meanwhile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Manages Views of UI
    /// </summary>
    public class BaseViewContext : MonoBehaviour
    {
        /// <summary>
        /// The pause key checked in Update; while it is paused, the context takes no input.
        /// </summary>
        public const string PAUSE_LOCK = "CONTEXT_PAUSE_LOCK";

        /// <summary>
        /// Root object for housing all views
        /// </summary>
        [SerializeField]
        private GameObject _contextRoot;

        /// <summary>
        /// All Registered View
        /// </summary>
        [SerializeField]
        private BaseView[] _views;

        /// <summary>
        /// Initial View To Show on Enter
        /// </summary>
        [SerializeField]
        private BaseView _startView;

        /// <summary>
        /// Entities to play various different SFX
        /// </summary>
        [SerializeField]
        private ContextSoundPlayer _contextSoundPlayer;


        [SerializeField]
        private bool _enterContextOnStart;

        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onContextEnteredAction;

        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onContextExitedAction;


        #region cached


        /// <summary>
        /// Is Context Activated / Entered
        /// </summary>
        private bool _isOpen;
        /// <summary>
        /// Force-closes each open context found in the scene, so their exit actions do not run,
        /// though OnContextClosed does.
        /// </summary>
        public static void CloseAllContexts()
        {
            foreach (var context in FindObjectsOfType<BaseViewContext>())
            {
                if (context != null &&
                    context._isOpen)
                {
                    context.ForceClosed();
                }
            }
        }

        /// <summary>
        /// Invoked by EnterContext right after GoHome returns, which can come before the start view
        /// finishes opening if its Open completes later.
        /// </summary>
        public Action OnContextOpened
        {
            get { return _onContextEntered; }
            set { _onContextEntered = value; }
        }
        private Action _onContextEntered;

        public Action OnContextClosed
        {
            get { return _onContextExited; }
            set { _onContextExited = value; }
        }

        /// <summary>
        /// Callback For Context Exited
        /// </summary>
        private Action _onContextExited;

        #endregion

        #region Optimizations

        /// <summary>
        /// Internal cache for accessing views quickly.
        /// </summary>
        private Dictionary<string, BaseView> _viewDict;

        /// <summary>
        /// The Selectable in which player is currently interacting with.
        /// </summary>
        private BaseViewSelectable _activeSelection;

        /// <summary>
        /// The active view
        /// </summary>
        private BaseView _activeView;

        /// <summary>
        /// FLAG that is flipped when opening a view.
        /// </summary>
        private bool _isOpeningView;

        /// <summary>
        /// Flip flag for Initial Setup
        /// </summary>
        private bool _isInitialized;

        [SerializeField]
        private float _interactionDelay = 0.02f;

        /// <summary>
        /// Timer Value for controlling open/process speed.
        /// </summary>
        private float _interactDelayTimer;

        #endregion

        protected void Start()
        {
            // The root is hidden before any entry, so the context starts closed unless it is
            // entered here.
            _contextRoot.SetActive(false);
            if (_enterContextOnStart)
            {
                EnterContext(null);
            }
        }

        /// <summary>
        /// Caches the lookup dictionary and Initializes all Views
        /// </summary>
        private void Init()
        {
            // Runs once, and later EnterContext calls reuse the lookup. Every view is initialised,
            // but with a duplicate key only the first view can be opened by key.
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            _viewDict = new Dictionary<string, BaseView>();
            foreach (var view in _views)
            {
                view.Init(this);
                string viewKey = view.Key;
                if (!_viewDict.ContainsKey(viewKey))
                {
                    _viewDict.Add(viewKey, view);
                }
            }
        }

        /// <summary>
        /// Central Function for Back Button Implementation 
        /// </summary>
        private bool OnBackButton()
        {
            if (_activeView != null && _activeView.OnBackButton()){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fundamental functionality for updating active selection/handling input
        /// </summary>
        protected virtual void Update()
        {
            // A closed or paused context ignores all input, and the delay timer does not advance
            // meanwhile.
            if (!_isOpen ||
                GameManager.PAUSE.IsPaused(PAUSE_LOCK))
            {
                return;
            }

            // The timer starts at zero and resets only after a successful interact, then gates
            // input for whole frames. With the default 0.02 and 60 fps frames of about 0.0167, two
            // frames pass, reaching 0.033, before input is read.
            if (_interactDelayTimer < _interactionDelay)
            {
                _interactDelayTimer += Time.deltaTime;
                return;
            }

            if (_activeSelection != null)
            {
                BaseViewSelectable newSelection;
                // A true result means navigation moved: the old selectable is deselected before
                // the new one is selected, and the view is told so it can track it.
                if (_activeSelection.OnSelectedUpdate(out newSelection))
                {
                    PlaySound(ContextSoundPlayer.SoundKey.Move);

                    _activeSelection.OnDeselect();
                    newSelection.OnSelect();
                    _activeSelection = newSelection;
                    _activeView.UpdateSelectable(newSelection);
                }
                if (GameManager.INPUT.GetInteractDown())
                {
                    if (_activeSelection.OnInteract())
                    {
                        PlaySound(ContextSoundPlayer.SoundKey.Select);

                        _interactDelayTimer = 0;
                    }

                    // An interact press ends the frame whether or not it succeeded, so the back
                    // button is not checked that frame.
                    return;
                }
            }

            if (GameManager.INPUT.GetBackButtonDown())
            {
                if (OnBackButton())
                {
                    PlaySound(ContextSoundPlayer.SoundKey.Cancel);
                }
            }
        }

        /// <summary>
        /// Enters the context, setting active the initial view.
        /// </summary>
        public void EnterContext(Action onContextEntered)
        {
            _isOpen = true;

            _contextRoot.SetActive(true);

            // Init must come before GoHome, because OpenView looks keys up in the dictionary built
            // there.
            Init();

            GoHome(onContextEntered);

            // The argument goes to GoHome and fires when the start view has opened, whereas
            // OnContextOpened and the entered action fire right away.
            _onContextEntered?.Invoke();
            if (_onContextEnteredAction != null)
            {
                _onContextEnteredAction.DoAction();
            }
        }

        /// <summary>
        /// Cleanup method for when context has completed.
        /// </summary>
        public void ExitContext(Action onContextExited)
        {
            _isOpen = false;
            if (_activeSelection != null)
            {
                _activeSelection.OnDeselect();
                _activeSelection = null;
            }

            if (_activeView != null)
            {
                // The caller's callback goes to the view's Close and may arrive later, while the
                // root below is hidden at once. _activeView is left set, so the next entry closes
                // it again before opening the start view.
                _activeView.Close(onContextExited);
            }
            else
            {
                if (onContextExited != null) { onContextExited(); }
            }

            GameManager.INPUT.SetInteractDelay(3);

            _contextRoot.SetActive(false);

            _onContextExited?.Invoke();
            if (_onContextExitedAction != null)
            {
                _onContextExitedAction.DoAction();
            }
        }

        /// <summary>
        /// Forcibly closes the Context, no extra process, just 'nuke and pave'.
        /// </summary>
        public void ForceClosed()
        {
            // Unlike ExitContext, this calls the view's ForceClosed instead of Close, sets no
            // input delay and runs no exit action. Only OnContextClosed is invoked.
            if (_activeSelection != null)
            {
                _activeSelection.OnDeselect();
                _activeSelection = null;
            }

            if (_activeView != null)
            {
                _activeView.ForceClosed();
            }
            _isOpen = false;
            _contextRoot.SetActive(false);
            _onContextExited?.Invoke();
        }

        public void PlaySound(ContextSoundPlayer.SoundKey key)
        {
            if (_contextSoundPlayer != null)
            {
                _contextSoundPlayer.PlaySound(key);
            }
        }

        /// <summary>
        /// Opens the Starting View
        /// </summary>
        public void GoHome(Action onViewOpened)
        {
            // Needs _startView assigned and Init already run, or the lookup fails.
            OpenView(_startView.Key, onViewOpened);
        }

        public void OpenView(string viewKey, Action onViewOpened)
        {
            // Requests made while another open is in progress are dropped with a warning, not
            // queued.
            if (_isOpeningView)
            {
                Debug.LogWarningFormat("Trying to open view: {0} - while other view is still opening.", viewKey);
                return;
            }

            if (_viewDict.ContainsKey(viewKey))
            {
                BaseView target = _viewDict[viewKey];
                if (target != null)
                {
                    Internal_OpenView(target, onViewOpened);
                }
                else
                {
                    Debug.LogWarning("Null View, somehow...");
                }
                return;
            }

            #region Fallback
            Debug.LogWarningFormat("No view: {0} - registered on the context: {1}", viewKey, gameObject);
            #endregion
        }

        private void Internal_OpenView(BaseView view, Action onViewOpened)
        {
            // Stays true until the target view invokes its open callback, so a view that never
            // does blocks every later OpenView.
            _isOpeningView = true;

            if (_activeSelection != null)
            {
                // The old selectable is deselected now, but it stays in _activeSelection until the
                // open callback replaces it.
                _activeSelection.OnDeselect();
            }

            if (_activeView != null)
            {
                // The new view opens only inside the old view's close callback, and the active
                // view and selection change only once the new view reports it has opened.
                _activeView.Close(delegate () {
                    view.Open(delegate () {
                        _isOpeningView = false;
                        _activeView = view;
                        _activeSelection = view.StartSelectable;
                        if (_activeSelection != null)
                        {
                            _activeSelection.OnSelect();
                        }

                        if (onViewOpened != null) { onViewOpened(); }
                    });
                });
            }
            else
            {
                view.Open(delegate () {
                    _isOpeningView = false;
                    _activeView = view;

                    _activeSelection = view.StartSelectable;
                    if (_activeSelection != null)
                    {
                        _activeSelection.OnSelect();
                    }

                    if (onViewOpened != null) { onViewOpened(); }
                });
            }
        }
    }
}
