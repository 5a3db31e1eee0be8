using System;
using UnityEngine;
using Norvonor.AssetManagement;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Special implementation of a View, for using AssetBundles to store the View.
    /// </summary>
    public class AssetBundleView : BaseView
    {
        /// <summary>
        /// Key this wrapper is registered under in its context, independent of the key on the
        /// loaded view.
        /// </summary>
        [SerializeField]
        private string _key;
        
        #region AssetBundle View Logic

        /// <summary>
        /// Key of the Bundle.
        /// </summary>
        [SerializeField]
        private string _assetBundleName;

        /// <summary>
        /// Name of the Asset Bundle view prefab
        /// </summary>
        [SerializeField]
        private string _viewAssetName;

        /// <summary>
        /// The object which will store the loaded view, and be activated when the view is opened.
        /// </summary>
        [SerializeField]
        private GameObject _containerRoot;

        /// <summary>
        /// The parent transform for the loaded view.
        /// </summary>
        [SerializeField]
        private Transform _loadedViewParent;

        #endregion

        /// <summary>
        /// Potential view which will pop up in the event the View fails to load
        /// </summary>
        [KeyedStringDropdown(typeof(BaseView))]
        [SerializeField]
        private string _viewToLoadOnFail;

        [SerializeField]
        private Norvonor.LPEngine.Actions.BaseAction _onBackButton;


        /// <summary>
        /// The context which whom the view belongs to.
        /// </summary>
        private BaseViewContext _context;
        public override BaseViewContext Context
        {
            get{ return _context; }
        }

        /// <summary>
        /// Loaded View from the AssetBundle
        /// </summary>
        private BaseView _loadedView;

        public override BaseViewSelectable StartSelectable
        {
            get{ return _loadedView == null ? null : _loadedView.StartSelectable; }
        }

        /// <summary>
        /// This view's unique identifier.
        /// </summary>
        public override string Key
        {
            get{ return _key; }
        }

        /// <summary>
        /// Used to initialize the view.
        /// </summary>
        public override void Init(BaseViewContext context)
        {
            _context = context;
            _containerRoot.SetActive(false);
        }

        /// <summary>
        /// Opens and Loads the underlying view from AssetBundle
        /// </summary>
        public override void Open(Action onOpen)
        {
            // The container is shown before loading so the loaded view's parent is active when it
            // is placed.
            _containerRoot.SetActive(true);

            GameObject assetBundleView = AssetBundleManager.LoadObjectFromAssetBundle<GameObject>(_assetBundleName, _viewAssetName);
            if (assetBundleView != null)
            {
                assetBundleView = Instantiate(assetBundleView);
                _loadedView = assetBundleView.GetComponent<BaseView>();
                if (_loadedView == null)
                {
                    Destroy(assetBundleView);
                }
            }

            // On failure the context is still told the open finished, which clears its opening
            // flag, and only then is the fallback view requested; the reverse order would have the
            // fallback rejected as a concurrent open.
            if (_loadedView == null)
            {
                if(onOpen != null){ onOpen(); }
                OnAssetBundleLoadFailed();
                return;
            }
            _loadedView.gameObject.SetActive(true);

            // The loaded view is tied to this view's context, so its selections and back input
            // reach the same menu.
            _loadedView.Init(_context);

            _loadedView.transform.SetParent(_loadedViewParent);
            _loadedView.transform.localPosition = Vector3.zero;

            // Stretches the loaded view to fill its parent. This assumes the prefab root has a
            // RectTransform.
            RectTransform t = _loadedView.GetComponent<RectTransform>();
            t.anchorMin = Vector2.zero;
            t.anchorMax = Vector2.one;
            t.sizeDelta = Vector2.zero;

            _loadedView.transform.localScale = Vector3.one;

            _loadedView.Open( onOpen );
        }

        /// <summary>
        /// Closing Method
        /// </summary>
        public override void Close(Action onClose)
        {
            if (_loadedView != null)
            {  
                // The loaded instance is destroyed after the caller's callback, so a fresh copy is
                // instantiated on every open.
                _loadedView.Close(() =>
                {
                    _containerRoot.SetActive(false);
                    onClose?.Invoke();
                    LoadedViewClosed();
                });
            }
            else
            {
                _containerRoot.SetActive(false);
                onClose?.Invoke();
            }
        }

        private void LoadedViewClosed()
        {
            Destroy(_loadedView.gameObject);
        }

        public override bool OnBackButton()
        {
            if (_onBackButton != null)
            {
                _onBackButton.DoAction();
                return true;
            }
            return _loadedView != null && _loadedView.OnBackButton();
        }

        public override void ForceClosed()
        {
            if (_loadedView != null)
            {
                _loadedView.ForceClosed();
                LoadedViewClosed();
            }
        }

        public override void UpdateSelectable(BaseViewSelectable newActiveSelectable)
        {
            if (_loadedView != null)
            {
                _loadedView.UpdateSelectable(newActiveSelectable);
            }
        }

        private void OnAssetBundleLoadFailed()
        {
            if (_context != null)
            {
                _context.OpenView(_viewToLoadOnFail, null);
            }
        }
    }
}
