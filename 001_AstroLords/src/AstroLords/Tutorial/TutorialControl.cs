/*
 * Registers a UI element with the tutorial control registry while it is enabled. It also tells
 * tutorial code where the element sits, how big it is and whether a click there would reach it.
 * OnEnable and OnDisable add the component to TutorialControlsModel and remove it again, and
 * IsVisible records whether the add was accepted; renaming re-runs that pair so the registry sees
 * the new Id-and-name pair. Positions come from UITransformCooToScreen, which maps a transform
 * into the local space of the UICamera under the same root. GetIsClickable turns that position
 * into pixels and raycasts there, and IsClickable caches the answer for an interval of
 * AppGlobalVariables.ServerTick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AstroLords.Tutorial
{
    public class TutorialControl : MonoBehaviour
    {
        /// <summary>
        /// ServerTick units between clickability recomputations; the larger value applies while
        /// QualityResourcesController.LowOnMemory is set.
        /// </summary>
        private const long IsClickableCalcIntervalLowOnMemory = 1000L;
        private const long IsClickableCalcIntervalNormalMemory = 100L;

        public int Id;
        [SerializeField] private string _name;
        [SerializeField] private BoxCollider _collider;
    	[SerializeField] private List<Collider> _colliders;
        public bool IsVisible;
        	
        /// <summary>
        /// Multiplies the collider-derived size in GetSize, and is ignored once either override
        /// size is nonzero.
        /// </summary>
        public Vector2 HighLightScaleFactor = new Vector2(1.1f, 1.2f);
        /// <summary>
        /// When both override sizes are zero, GetSize derives the size from the collider. If either
        /// is nonzero, both values are returned as they stand, so a zero on one axis stays zero.
        /// </summary>
        public float OverridenSizeX = 0;
        public float OverridenSizeY = 0;
        /// <summary>
        /// Added to the collider centre in GetScreenPos, in the same UI camera units.
        /// </summary>
        public float CenterShiftX = 0;
        public float CenterShiftY = 0;
        public bool IsRound = false;
        	
    	public bool CanMove = false;
    	
    	/// <summary>
    	/// Raised only for controls that are currently registered (IsVisible), and before the
    	/// control is re-registered under its new name.
    	/// </summary>
    	public static event Action<TutorialControl> OnVisibleControlNameChanged;
    	
    	public string Name
    	{
            get { return _name; }
            set
            {
                if (_name == value) return;

                _name = value;

                if (IsVisible && OnVisibleControlNameChanged != null)
                {
                    OnVisibleControlNameChanged(this);
                }

				// Removing and re-adding makes the registry run its duplicate check against the
				// new name. The add is skipped while the component is inactive, so it stays
				// unregistered until OnEnable.
				OnDisable();
				if (isActiveAndEnabled)
					OnEnable();
    		}
    	}

        protected virtual void Awake()
        {
            // Falls back to a BoxCollider on the same GameObject when none was assigned.
            if (_collider == null)
                _collider = GetComponent<BoxCollider>();
        }

        protected virtual void OnEnable()
        {
            // AddToModel returns false when an equal control (same Id and name) is already
            // registered, so IsVisible stays false for the duplicate.
            bool added = AddToModel();
            if (added)
                IsVisible = true;
        }

        protected virtual void OnDisable()
        {
            // The guard matters because the registry removes by Equals: a rejected duplicate
            // calling RemoveControl would take out the equal control that is registered.
            if (IsVisible)
                RemoveFromModel();
            IsVisible = false;
        }

		public bool AddToModel()
		{
            return TutorialControlsModel.Instance.AddControl(this);
		}

		public void RemoveFromModel()
		{
            TutorialControlsModel.Instance.RemoveControl(this);
		}

    	public Vector2 GetScreenPos()
    	{
            // Unity's overloaded equality makes this true once the component has been destroyed,
            // so a call on a stale reference yields the origin instead of throwing.
            if (this == null)
            {
                return Vector2.zero;
            }

    	    var screenShift = new Vector3(CenterShiftX, CenterShiftY, 0);
             
             
             if (_collider != null)
             {
             // The collider centre is scaled by the local scale and rotated by the local rotation
             // before being added, matching how the box sits under the parent.
             screenShift += transform.localRotation* new Vector3(_collider.center.x*transform.localScale.x, 
               _collider.center.y*transform.localScale.y, 0);             
             }
             
             return UITransformCooToScreen(transform, screenShift);
    	}
    	
    	public Bounds GetBounds()
        {
            var bounds = new Bounds();
            Vector3 center, size;
            if (_collider != null)
            {
                center = _collider.center;
                size = _collider.size;
            }
            else
            {
                center = Vector3.zero;
                size = Vector3.zero;
            }
            
            // The four corners of the collider box, scaled and rotated like the transform, give an
            // axis-aligned rectangle in UI camera space; with no collider all corners collapse to
            // the pivot and the bounds have zero size.
            var scaledCenter = Vector3.Scale(center, transform.localScale);
            var half = Vector3.Scale(size * 0.5f, transform.localScale);
            // Mirroring the y half-extent gives the other diagonal, so the four Encapsulate calls
            // cover all four corners of the box.
            var flipped = new Vector3(half.x, -half.y, half.z);
            bounds.Encapsulate(UITransformCooToScreen(transform, transform.localRotation * (scaledCenter + half)));
            bounds.Encapsulate(UITransformCooToScreen(transform, transform.localRotation * (scaledCenter - half)));
            bounds.Encapsulate(UITransformCooToScreen(transform, transform.localRotation * (scaledCenter + flipped)));
            bounds.Encapsulate(UITransformCooToScreen(transform, transform.localRotation * (scaledCenter - flipped)));
            return bounds;
        }

    	public Vector2 GetSize()
    	{
    	    if (OverridenSizeX == 0 && OverridenSizeY == 0)
            {
            	Vector3 size;
            	if (_collider != null)
            	{
                	size = _collider.size;
            	}
                else
                {
                    size = Vector3.zero;
                }
                
                // Example: collider size (100, 40), local scale (1, 1) and the default factor
                // (1.1, 1.2) give (110, 48).
                return Vector2.Scale(new Vector2(size.x * transform.localScale.x, size.y * transform.localScale.y), HighLightScaleFactor);
            }
            return new Vector2(OverridenSizeX, OverridenSizeY);
    	}
    	
        private long IsClickableCalcInterval { get { 
            
            return QualityResourcesController.LowOnMemory ? IsClickableCalcIntervalLowOnMemory : IsClickableCalcIntervalNormalMemory;
        
        }}

        private long _prevIsClickableCalcTime = 0;
        private bool _prevIsClickable = false;


        public bool IsClickable
        {
            get
            {
                // Recomputes only after the interval has passed. With a previous calculation at
                // tick 5000 and the normal interval of 100, reads return the cached value until
                // ServerTick exceeds 5100.
                if (_prevIsClickableCalcTime + IsClickableCalcInterval < Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick )
                {
                    _prevIsClickable = GetIsClickable();
                    _prevIsClickableCalcTime = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
                }
                return _prevIsClickable;
            }
        }

        public void ForceUpdateIsClickable()
        {
            // Zeroing the timestamp makes the next IsClickable read recompute, as long as
            // ServerTick already exceeds the interval.
            _prevIsClickableCalcTime = 0;
        }

        private bool GetIsClickable()
        {
            if (UICamera.currentCamera == null || _collider == null)
                return false;
            
            // Converts UI units to pixels using the UIRoot's activeHeight. Example: Screen.height
            // 1080 and activeHeight 720 give 1.5, so a UI position of (100, -50) on a 1920×1080
            // screen becomes (150, -75) plus (960, 540), i.e. pixel (1110, 465).
            var screenFactor = (float)Screen.height / GetComponentInParents<UIRoot>(UICamera.currentCamera.transform).activeHeight;
            Vector3 screenPos = (Vector3)(GetScreenPos() * screenFactor + new Vector2(Screen.width*0.5f, Screen.height*0.5f));
            
            var hitInfo = new RaycastHit();
            
            // The control counts as clickable only if the hit at that pixel is its own collider or
            // one of the extra _colliders; any other collider hit there means something covers it.
            if (UICamera.Raycast(screenPos, out hitInfo))
            {
                if (hitInfo.collider == _collider)
                    return true;
                if (_colliders != null)
                {
                    foreach (var col in _colliders)
                    {
                        if (hitInfo.collider == col)
                            return true;
                    }
                }
                return false;
            }
            
            return false;
        }

        public static Vector3 UITransformCooToScreen(Transform transform)
        {
            return UITransformCooToScreen(transform, Vector3.zero);
        }

    	public  static Vector3 UITransformCooToScreen(Transform transform, Vector3 shift)
    	{
            // Looks for a UICamera anywhere under this transform's root; when there is none, the
            // shift itself is returned as the result.
            UICamera camera = transform.root.GetComponentInChildren<UICamera>();
            if (camera == null)
                return shift;
            // Goes from local to world space through the parent, then from world into UI camera
            // local space, so the transform must have a parent.
            return camera.transform.InverseTransformPoint(transform.parent.TransformPoint(transform.localPosition + shift));
    	}
    	
    	
    	public bool PlacedInHierarchy
    	{
    	    get
             {
                 // True only when this component or an ancestor carries a UIRoot;
                 // TutorialControlIdsView uses it to tell whether an enabled control is attached
                 // to the UI yet.
                 return this != null && transform != null && this.GetComponentInParents<UIRoot>(transform) != null;
             }
    	}
    	
    	/// <summary>
    	/// Walks upward recursively, checking the given transform itself before its parents;
    	/// returns null when nothing up to the root has a T.
    	/// </summary>
    	private T GetComponentInParents<T>(Transform transform) where T : MonoBehaviour
         {
             var component = transform.GetComponent<T>();
             if (component != null)
                 return component;
              
              if (transform.parent == null)
                  return null;
              
              return GetComponentInParents<T>(transform.parent);
        }

    	public virtual void OnClick()
    	{
    	}

        public override bool Equals(object o)
        {
            // Two controls are equal when their Ids match and their names match, with null and
            // empty names treated as the same. TutorialControlsModel.AddControl relies on this to
            // reject duplicates.
            TutorialControl control = o as TutorialControl;
            if (control == null)
                return false;

            if (control.Id != Id)
                return false;

            if (String.IsNullOrEmpty(Name))
                return String.IsNullOrEmpty(control.Name);

            return control.Name == Name;
        }

        //для статического указания имени тутор-контрола. Используется для динамически подгружаемой графики,
        //вроде событийных кораблей. в parentItem - ищутся все объекты с TutorialControl  и задается
        //у них имя
        public static void SetTutorialControlName(string name, Transform UIItemParent)
        {
            // Passing true includes inactive children. Each assignment goes through the Name
            // setter, so active registered controls are re-registered under the new name.
            var controls = UIItemParent.GetComponentsInChildren<TutorialControl>(true);
            foreach(var control in controls)
            {
                control.Name = name;
            }
        }

        public static void SetTutorialShowableName(string name, Transform UIItemParent)
        {
            // Without the includeInactive flag, only active children are found, unlike
            // SetTutorialControlName.
            var controls = UIItemParent.GetComponentsInChildren<TutorialShowableControl>();
            foreach (var control in controls)
            {
                control.SetShowableName(name);
            }
        }

  
        public class TutorialControlKey
        {
            public int Id;
            public string Name;

            public TutorialControlKey(int id, string name)
            {
                Id = id;
                Name = name;
            }
        }

        /// <summary>
        /// Builds the text that TutorialControlIdsView uses as each label's key: Id 12 with name
        /// "OK" gives "12 OK", and with no name just "12".
        /// </summary>
        public string IdString()
        {
            String str = Id.ToString();
            if (!string.IsNullOrEmpty(Name))
                str += " " + Name;

            return str;
        }


    }
}
