/*
 * Adds a text caret, keyboard and mouse text selection, and copying to an NGUI UILabel. The
 * label's text is held in two StringBuilders split at the caret, and every caret move rebuilds
 * them through SetCaratTo. Mouse and arrow positions are mapped to a line and column in the
 * label's wrapped text by WorldToTextPos, then to an offset in the unwrapped text by
 * LinePosToStringPos. A selection runs from selectionStart to the caret; UpdateSelection draws it
 * as one pooled UITexture quad per wrapped line, and a hidden sibling label is moved to the caret
 * each frame. Awake must run first, since every other method reads the label, font, transform and
 * buffers it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


[RequireComponent(typeof(UILabel))]
[AddComponentMenu("MELNEDOR/Interaction/Label Extended")]
public class UILabelExtended : MonoBehaviour{

	/// <summary>
	/// Shared by all instances and used only by SetToClipboard, which reaches the system clipboard
	/// through TextEditor.Copy.
	/// </summary>
	static TextEditor mTextEditor = new TextEditor();
	static GUIContent mContent = new GUIContent();

	public bool textSelection = true;
	public Color selectionColor = Color.cyan;
	public static UILabelExtended current;
	public Shader selectionShader;

	/// <summary>
	/// Text offset where the selection is anchored; -1 means no anchor. The selection spans from
	/// here to the caret.
	/// </summary>
	int selectionStart = -1;
	/// <summary>
	/// Seconds between repeats while an arrow key is held. With mHoldKeyTime, a press at t=0 moves
	/// once, and holding past t=0.5 then moves every 0.025 s.
	/// </summary>
	float mKeyRate = 0.025f;
	float mHoldKeyTime = 0.5f;
	string mCaratChar = "|";
	/// <summary>
	/// Hidden selection quads kept for reuse; Delete moves quads here from mList, and
	/// GetSelectionBackground takes them back.
	/// </summary>
	List<UITexture> mUnused = new List<UITexture>();
	List<UITexture> mList = new List<UITexture>();
	string[] mSplit = new string[] { "\n" };
	string[] mSplitSpace = new string[] { " " };
	
	private static Color mSelectionColor;
	private static Color mCaratColor;
	/// <summary>
	/// One 1x1 white texture shared by all instances, built by the first Awake and tinted by the
	/// selection material.
	/// </summary>
	private static Texture2D mSelectionTexture;
	private UITextMenu UITextMenu;
	private bool mForceSelect;
	/// <summary>
	/// beforeCarat plus afterCarat is the full text (GetText), and beforeCarat.Length is the caret
	/// offset.
	/// </summary>
	private StringBuilder beforeCarat;
	private StringBuilder afterCarat;
	private UILabel caratLabel;
	/// <summary>
	/// The selection last drawn; UpdateSelection rebuilds the quads only when this differs.
	/// </summary>
	private Vector2 mOldSelection;
	private Material mSelectionMat;
	private bool mMouseSelect;
	private bool mSelectWord;
	private Bounds minCollider;
	private Vector2 mSelection;
	/// <summary>
	/// mKeyUpdate is the earliest time a held arrow may repeat, and mKeyPress is the end of the
	/// first hold delay after a key down.
	/// </summary>
	private float mKeyUpdate;
	private float mKeyPress;
	private Vector2 mCaratWorldPos;
	private TweenColor mCaratTween;
	private UILabel mLabel;
	private UIFont mFont;
	private Transform mLabelTrans;
	private GameObject mLastHover;
	/// <summary>
	/// Label text when the collider was last refitted; null at first, so the first Update refits
	/// once.
	/// </summary>
	private string _prevText;
	/// <summary>
	/// The texts whose measured boxes are cached in mBounds and mBoundsLocal.
	/// </summary>
	private string mTextBounds;
	private string mTextBoundsLocal;

	public int lineOfCarat{
		get{
			return GetNumberOfLines(GetFormattedText(beforeCarat.ToString(), false)) -1;
		}
	}

	/// <summary>
	/// The caret's world point is the right edge and vertical centre of its line's text before the
	/// caret. Before Awake, when beforeCarat is null, it falls back to the transform's position.
	/// </summary>
	public Vector2 caratWorldPosition{
		get{
			if(beforeCarat == null)
				return AstroInputTransform.position;

			Bounds b = GetLineBounds(GetFormattedText(beforeCarat.ToString(), false), lineOfCarat);
			mCaratWorldPos.x = b.center.x + b.extents.x;
			mCaratWorldPos.y = b.center.y;
			return mCaratWorldPos;
		}
	}

	Transform mAstroInputTrans;
	public Transform AstroInputTransform{
		get{
			if(mAstroInputTrans == null){
				mAstroInputTrans = transform;
			}
			return mAstroInputTrans;
		}
	}
	
	public int caratTextPosition{
		get{
			return beforeCarat != null ? beforeCarat.Length : 0;
		}
	}

	/// <summary>
	/// Text selection for labels and inputfield. First Index is the left end, Second the right end
	/// </summary>
	[SerializeField]
	public Vector2 selection{
		// Ends are ordered so x is never above y. With selectionStart at -1 the result is (-1,
		// caret), as -1 is below any caret offset, and isTextSelected reads that as no selection.
		get{
			if(selectionStart < 0){
				mSelection.x = mSelection.y = -1;
			}
			if(selectionStart < caratTextPosition){
				mSelection.x = selectionStart;
				mSelection.y = caratTextPosition;
			}else{
				mSelection.x = caratTextPosition;
				mSelection.y = selectionStart;
			}
			return mSelection;
		}
	}

	public string selectedText{
		get{
			// Takes y - x characters from offset x; a selection of (2,5) on "abcdefg" gives "cde".
			if((selection.x == 0 && selection.y == 0) || mLabel.text.Length == 0)
				return string.Empty;

			return GetText().Substring((int)selection.x, (int)(selection.y - selection.x));
		}
	}

	public bool isTextSelected{
		get{
			// Both ends must be non-negative and differ; an anchor at the caret is an empty
			// selection.
			return ((selection.x >= 0 && selection.y >= 0) && !(selection.x == selection.y));
		}
	}

	public bool isShiftPressed{
		get{
			return AstroInput.GetKey(KeyCode.RightShift) || AstroInput.GetKey(KeyCode.LeftShift);
		}
	}

	private bool mMultiLine{
		get{
			return mLabel.multiLine;
		}
	}

	/// <summary>
	/// Gets the bounds of the passed text
	/// </summary>
	private Bounds mBounds = new Bounds( Vector3.zero, Vector3.zero );
	/// <summary>
	/// Measures text in the label's font and scales it by lossyScale, placing the top-left corner
	/// at the label's position, which fits the TopLeft pivot. Only the last text is cached. Bounds
	/// is a struct, so callers that move the returned box leave the cache untouched. Empty text
	/// yields a zero-width box the height of the caret character, with its centre a quarter of that
	/// character's width left of it.
	/// </summary>
	public Bounds GetTextBounds(string text){
		if(mTextBounds != text){
			if(string.IsNullOrEmpty(text)){
				Bounds temp = GetTextBounds(mCaratChar);
				temp.center = new Vector3(temp.center.x - temp.extents.x*0.5f, temp.center.y, temp.center.z);
				temp.size = new Vector3(0,temp.size.y,temp.size.z);
				return temp;
			}
			Vector2 textSize = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			Vector3 size = new Vector3(mLabelTrans.lossyScale.x * textSize.x, mLabelTrans.lossyScale.y * textSize.y, 1f);
			Vector3 center = new Vector3(mLabelTrans.position.x + size.x*0.5f,mLabelTrans.position.y - size.y*0.5f,mLabelTrans.position.z);
			mTextBounds = text;
			mBounds.center = center;
			mBounds.size = size;
		}
		return mBounds;
	}
	
	/// <summary>
	/// Gets the bounds of the passed text
	/// </summary>
	private Bounds mBoundsLocal = new Bounds( Vector3.zero, Vector3.zero );
	/// <summary>
	/// Same as GetTextBounds, but uses localScale and localPosition, giving a box in the parent's
	/// space where the selection quads live.
	/// </summary>
	public Bounds GetTextBoundsLocal(string text){
		if(mTextBoundsLocal != text){
			if(string.IsNullOrEmpty(text)){
				Bounds temp = GetTextBoundsLocal(mCaratChar);
				temp.center = new Vector3(temp.center.x - temp.extents.x*0.5f, temp.center.y, temp.center.z);
				temp.size = new Vector3(0,temp.size.y,temp.size.z);
				return temp;
			}
			Vector2 textSize = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			Vector3 size = new Vector3(mLabelTrans.localScale.x * textSize.x, mLabelTrans.localScale.y * textSize.y, 1f);
			Vector3 center = new Vector3(mLabelTrans.localPosition.x + size.x*0.5f,mLabelTrans.localPosition.y - size.y*0.5f,mLabelTrans.localPosition.z);
			mTextBoundsLocal = text;
			mBoundsLocal.center = center;
			mBoundsLocal.size = size;
		}
		return mBoundsLocal;
	}

	private Bounds mLineBounds;
	public Bounds GetLineBounds(string text, int line){
		string[] split = text.Split(mSplit, System.StringSplitOptions.None);
		string t = split[line];
		mLineBounds = GetTextBounds(t);
		mLineBounds.center = new Vector3(mLineBounds.center.x, mLineBounds.center.y - mLineBounds.size.y*line, mLineBounds.center.z);
		return mLineBounds;
	}
	
	public Bounds GetLineBoundsLocal(string text, int line){
		string[] split = text.Split(mSplit, System.StringSplitOptions.None);
		string t = split[line];
		Bounds b = GetTextBoundsLocal(t);
		b.center = new Vector3(b.center.x, b.center.y - b.size.y*line, b.center.z);
		return b;
	}

	private int mNumLines;
	private string mNumLinesText;
	/// <summary>
	/// Gets the number of lines the text has
	/// </summary>
	public int		GetNumberOfLines	(string text){
		if(mNumLinesText != text){
			mNumLinesText = text;
			mNumLines = text.Split(mSplit, System.StringSplitOptions.None).Length;
		}
		return mNumLines;
	}
	
	/// <summary>
	/// Gets the processed text, replaces symbols with coresponding markup, wraps the lines
	/// </summary>
	/// <returns>Processed Text</returns>
	/// <param name="text">Original Text</param>
	/// <param name="fromAstroInput">If set to <c>true</c>, returns the label text instead of the processed text</param>
	private string mFormatted, mFText;
	private bool mFRaw;
	/// <summary>
	/// Briefly assigns the text to the label to read back its processedText, the wrapped form every
	/// line and column here refers to, then restores the old text. With fromAstroInput true it
	/// returns the label's text after assignment instead.
	/// </summary>
	public string	GetFormattedText	(string text, bool fromAstroInput){
		// The result is cached by input text and by fromAstroInput.
		if(mFText != text || mFRaw != fromAstroInput){
			mFRaw = fromAstroInput;
			if(fromAstroInput){
				
				string oldText = mLabel.text;
				if(mLabel.text != text)
					mLabel.text = text;
				mFormatted = mLabel.text;
				if(mLabel.text != oldText)
					mLabel.text = oldText;
				mFText = text;
			}else{
				string oldText = mLabel.text;
				if(mLabel.text != text)
					mLabel.text = text;
				mFormatted = mLabel.processedText;
				if(mLabel.text != oldText)
					mLabel.text = oldText;
				mFText = text;
			}
		}
		return mFormatted;
	}

	/// <summary>
	/// Deletes the current collider before fitting a new one to the text, then widens it by 0.5 in
	/// x.
	/// </summary>
	void UpdateCollider(){
		if(collider != null)
			DestroyImmediate(collider);

		NGUITools.AddWidgetCollider(gameObject);
		(collider as BoxCollider).size = new Vector3((collider as BoxCollider).size.x+0.5f,(collider as BoxCollider).size.y,(collider as BoxCollider).size.z);
	}
	
	/// <summary>
	/// mLabel must be set before UpdateCollider and the font, transform and buffer lines that read
	/// it. beforeCarat starts with the whole text, so the caret begins at the end.
	/// </summary>
	void Awake (){
		mLabel = GetComponent<UILabel>();
		UpdateCollider();
		mFont = mLabel.font;
		mLabelTrans = mLabel.cachedTransform;
		beforeCarat = new StringBuilder(mLabel.text);
		afterCarat = new StringBuilder();
		if (mSelectionTexture == null){
			mSelectionTexture = new Texture2D(1,1);
			mSelectionTexture.SetPixel(0,0,Color.white);
			mSelectionTexture.wrapMode = TextureWrapMode.Repeat; 
			mSelectionTexture.Apply(false, true);
		}
		if(mSelectionMat == null){
			if(selectionShader == null){
				selectionShader = Shader.Find("Particles/Multiply");
			}
			mSelectionMat = new Material(selectionShader);
			mSelectionMat.mainTexture = mSelectionTexture;
			mSelectionMat.color = selectionColor;
		}
		// The bounds helpers grow text right and down from the label's position, which matches a
		// top-left pivot.
		if(mMultiLine)
			mLabel.pivot = UIWidget.Pivot.TopLeft;
		SetCaratChar();
	}

	void Start (){
		// Takes the menu's singleton if one exists; OnClick, OnPress, OnSelect and OnKey skip the
		// menu while this field is null.
		if(UITextMenu.instance != null){
			UITextMenu = UITextMenu.instance;
		}
	}
	
	/// <summary>
	/// Copy the provided string into the system's clipboard.
	/// </summary>
	void SetToClipboard(string text){
		if (mTextEditor.content != mContent) mTextEditor.content = mContent;
		mContent.text = text;
		mTextEditor.SelectAll();
		mTextEditor.Copy();
	}

	/// <summary>
	/// Gets if the provided gameobject has been activated, as well as all its parent(s).
	/// </summary>
	public static bool GetActive (GameObject go){
		return go && go.activeInHierarchy;
	}
	
	/// <summary>
	/// Builds a sibling label showing the caret character, one depth above the text, with the same
	/// font and scale. It is clear, disabled and inactive until Select activates it, and is built
	/// only once.
	/// </summary>
	void SetCaratChar(){
		if(!caratLabel){
			GameObject go = new GameObject(mLabel.name + "_Carat", typeof(UILabel));
			go.transform.parent = mLabelTrans.parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.layer = gameObject.layer;
			caratLabel = go.GetComponent<UILabel>();
			caratLabel.font = mFont;
			caratLabel.text = mCaratChar;
			caratLabel.depth = mLabel.depth +1;
			caratLabel.color = Color.clear;
			go.transform.localScale = mLabel.transform.localScale;
			caratLabel.enabled = false;
			caratLabel.gameObject.SetActive(false);
		}
	}

	Color InvertColor (Color color){
		return new Color ((1.0f - color.r), (1.0f - color.g), (1.0f - color.b));
	}
	
	/// <summary>
	/// Runs every frame: swaps the text cursor only when the hovered object changes, moves only the
	/// caret while the menu is open, handles keys and dragging while hovered, and refits the
	/// collider whenever the text changes, hovered or not.
	/// </summary>
	protected void Update (){

		if(mLastHover != UICamera.hoveredObject){
			mLastHover = UICamera.hoveredObject;
			if(mLastHover == gameObject)
				UITextCursor.Show();
			else
				UITextCursor.Hide();
		}

		if(UITextMenu.isOpen){
			if(caratLabel)
				UpdateCaratChar ();
			return;
		}

		if(UICamera.hoveredObject == gameObject){
			if(textSelection)
				UpdateSelection ();
			if(caratLabel)
				UpdateCaratChar ();
			
			// A held key repeats only after its first frame and once both timers have passed; the
			// key-down branch below moves once and starts the hold delay.
			if(AstroInput.GetKey(KeyCode.LeftArrow) && !AstroInput.GetKeyDown(KeyCode.LeftArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress){
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratLeft();
			}
			
			if(AstroInput.GetKeyDown(KeyCode.LeftArrow)){
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratLeft();
			}
			
			if(AstroInput.GetKey(KeyCode.RightArrow) && !AstroInput.GetKeyDown(KeyCode.RightArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress){
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratRight();
			}
			
			if(AstroInput.GetKeyDown(KeyCode.RightArrow)){
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratRight();
			}
			
			if(AstroInput.GetKey(KeyCode.UpArrow) && !AstroInput.GetKeyDown(KeyCode.UpArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress){
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratUp();
			}
			
			if(AstroInput.GetKeyDown(KeyCode.UpArrow)){
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratUp();
			}
			
			if(AstroInput.GetKey(KeyCode.DownArrow) && !AstroInput.GetKeyDown(KeyCode.DownArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress){
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratDown();
			}
			
			if(AstroInput.GetKeyDown(KeyCode.DownArrow)){
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratDown();
			}
			
			// Home and End go through ShiftSelection, so with Shift held they extend the selection
			// to the text's start or end.
			if(AstroInput.GetKeyDown(KeyCode.Home)){
				ShiftSelection();
				SetCaratTo(0);
			}
			
			if(AstroInput.GetKeyDown(KeyCode.End)){
				ShiftSelection();
				SetCaratTo(GetText().Length);
			}
			
			// OnPress sets mMouseSelect when a press lands on text; while the button is held the
			// caret follows the mouse and the anchor stays, so the selection grows.
			if(mMouseSelect && AstroInput.GetMouseButton(0)){
				Vector3 pos = AstroInput.mousePosition;
				pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
				SetCaratToWorldPos(pos);
			}
			
			if(AstroInput.GetKey(KeyCode.LeftControl) || AstroInput.GetKey(KeyCode.RightControl)){
				if(AstroInput.GetKeyDown(KeyCode.A)){
					SelectAll();
				}
			}
			
			if(AstroInput.GetKey(KeyCode.LeftControl) || AstroInput.GetKey(KeyCode.RightControl)){
				if(AstroInput.GetKeyDown(KeyCode.C)){
					Copy();
				}
			}
			UpdateAstroInput();
		}
		UpdatesOnTextChanged();
	}
	
	Vector3 mCaratPos;
	/// <summary>
	/// Writes the world position only when it has moved, then floors the local x and y to whole
	/// units.
	/// </summary>
	private void UpdateCaratChar(){
		mCaratPos.x = caratWorldPosition.x;
		mCaratPos.y = caratWorldPosition.y;
		mCaratPos.z = mLabelTrans.position.z;
		
		if(caratLabel.cachedTransform.position != mCaratPos){
			caratLabel.cachedTransform.position = mCaratPos;
			Vector3 position = caratLabel.cachedTransform.localPosition;
			position.x = Mathf.FloorToInt(position.x);
			position.y = Mathf.FloorToInt(position.y);
			caratLabel.cachedTransform.localPosition = position;
		}
	}

	private string GetText(){
		if(beforeCarat != null && afterCarat != null)
			return beforeCarat.ToString()+afterCarat.ToString();

		return string.Empty;
	}

	/// <summary>
	/// Called before each caret move. With Shift held it anchors at the current caret unless an
	/// anchor exists; otherwise it removes the quads and the anchor, so a plain move drops the
	/// selection.
	/// </summary>
	void ShiftSelection (){
		if(isShiftPressed && textSelection){
			if(selectionStart < 0)
				selectionStart = caratTextPosition;
		}else{
			ClearSelection();
			selectionStart = -1;
		}
	}
	
	Vector3 mSelectPos;
	
	/// <summary>
	/// On a changed selection it returns every quad to the pool and places one per wrapped line of
	/// the selected text. The first quad starts after the text before the selection on its line, at
	/// that line's height; later quads start at the line's left edge, one line lower each. Each
	/// quad's scale is its line's measured size, and its z is one less than the label's.
	/// </summary>
	void UpdateSelection (){
		if(mLabel.text.Length == 0)
			return;
		
		if(textSelection){
			if(mOldSelection != selection){
				if(isTextSelected){
					ClearSelection();
					
					string textToBeforeSel = GetFormattedText(GetText().Substring(0,(int)selection.x),false);
					int numberOfLinesToBeforeSel = GetNumberOfLines(textToBeforeSel);
					Bounds preBounds = GetLineBoundsLocal(textToBeforeSel, numberOfLinesToBeforeSel-1);
					string formSelText = GetFormattedText(selectedText,false);
					int numberOfLinesInSel = GetNumberOfLines(formSelText);
					
					for(int i = 0, e = numberOfLinesInSel; i < e; i++){
						UITexture selUI = GetSelectionBackground(name+i);
						
						Bounds selBounds = GetLineBoundsLocal(formSelText,i);

						if(i == 0){
							mSelectPos.x = selBounds.center.x + preBounds.size.x;
							mSelectPos.y = preBounds.center.y;
							mSelectPos.z = mLabelTrans.localPosition.z - 1;
							selUI.cachedTransform.localPosition = mSelectPos;
						}else{
							mSelectPos.x = selBounds.center.x;
							mSelectPos.y = preBounds.center.y-selBounds.size.y*i;
							mSelectPos.z = mLabelTrans.localPosition.z - 1;
							selUI.cachedTransform.localPosition = mSelectPos;
						}
						selUI.cachedTransform.localScale = selBounds.size;
					}
				}
				mOldSelection = selection;
			}
		}
	}
	
	/// <summary>
	/// mForceSelect makes the next OnSelect(true) keep the caret where it is instead of moving it
	/// to the end; it also shows the caret label.
	/// </summary>
	public void Select (bool menuSelect){
		mForceSelect = true;
		UICamera.selectedObject = gameObject;
		NGUITools.SetActive(caratLabel.gameObject, true);
	}
	
	void OnClick(){
		if(enabled && GetActive(gameObject)){
			if(this.UITextMenu == null)
				return;
			
			// A right click opens the menu, enabling its options by whether text is selected and
			// whether the label has visible text; any other click while the menu is open tells the
			// menu to deselect.
			if(AstroInput.GetMouseButtonDown(1) || AstroInput.GetMouseButtonUp(1)){
				UITextMenu.Open(isTextSelected, false, !string.IsNullOrEmpty(mLabel.text.Trim()), false);
			}else if(UITextMenu.isOpen){
				if(UITextMenu.isOpen){
					this.UITextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
				}
				return;
			}
		}

	}

	void OnPress (bool isPressed){
		if(enabled && GetActive(gameObject)){
			
			// Any press with Shift held is ignored.
			if(isShiftPressed) return;

			if(AstroInput.GetMouseButtonDown(0) || AstroInput.GetMouseButtonUp(0)){
				if(isPressed){
					if(this.UITextMenu != null){
						if(AstroInput.GetMouseButtonDown(1) || AstroInput.GetMouseButtonUp(1)){
							UITextMenu.Open(isTextSelected, false, !string.IsNullOrEmpty(mLabel.text.Trim()), false);
							return;
						}else if(UITextMenu.isOpen){
							if(UITextMenu.isOpen){
								this.UITextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
							}
							return;
						}
					}
					// A left press moves the caret to the mouse, anchors the selection at that
					// offset and starts drag selection. The anchor is cleared and set again, so a
					// press always starts a new selection.
					if(textSelection){
						OnSelect(true);
						if(!isTextSelected){
							selectionStart = -1;
							ClearSelection();
						}
						
						ShiftSelection();
						
						Vector3 pos = AstroInput.mousePosition;
						pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
						SetCaratToWorldPos(pos);

						mMouseSelect = false;
						int[] sPos = WorldToTextPos(pos);
						if(sPos != null && sPos.Length == 2){
							selectionStart = LinePosToStringPos(sPos[0], sPos[1], false);
							SetCaratTo(selectionStart);
							mMouseSelect = true;
						}
					}
				}else{
					if(this.UITextMenu != null && UITextMenu.isOpen){
						if(UITextMenu.isOpen){
							this.UITextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
						}	
						return;
					}
					UITextCursor.Hide();

					// On release dragging stops; quads are removed only when the selection is
					// empty.
					mMouseSelect = false;
					if(!isTextSelected){
						ClearSelection();
					}
				}
			}
		}
	}
	
	void OnHover (bool isOver){
		if(isOver){
			UITextCursor.Show();
		}else{
			UITextCursor.Hide();
		}
	}
	
	/// <summary>
	/// While the menu is open this only passes on deselection. On selection it rebuilds beforeCarat
	/// from the label text: with mForceSelect it keeps afterCarat, so "hello" with "lo" after the
	/// caret gives "hel"; otherwise the caret goes to the end. On deselection it hides the cursor
	/// and caret and removes the quads, keeping the anchor.
	/// </summary>
	void OnSelect (bool isSelected){
		if(enabled && GetActive(gameObject)){
			if(this.UITextMenu != null && UITextMenu.isOpen){
				if(UITextMenu.isOpen && !isSelected){
					this.UITextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
				}	
				return;
			}
			if(isSelected){
				current = this; 
				if(beforeCarat.Length > 0)
				   beforeCarat.Remove(0,beforeCarat.Length);
				if(mForceSelect){
					mForceSelect = false;
					beforeCarat.Insert(0, mLabel.text.Substring(0,mLabel.text.Length-afterCarat.Length));
				}else{
					beforeCarat.Insert(0, mLabel.text);
					afterCarat.Remove(0,afterCarat.Length);
				}
			}else{
				UITextCursor.Hide();
				if(caratLabel != null) 
					caratLabel.enabled = false;
				UpdateAstroInput();
				ClearSelection();
			}
		}
	}
	
	/// <summary>
	/// Returns unless the touch id is -1. Each double click flips mSelectWord: one selects all, the
	/// next anchors at the offset after the text's last space and puts the caret at the mouse. For
	/// "hello world" the space is at 5, so the anchor is 6; if the text ends with a space, the
	/// anchor steps back one to stay inside the text.
	/// </summary>
	void OnDoubleClick (){
		if(UICamera.currentTouchID != -1)
			return;
		mSelectWord = !mSelectWord;
		if(!mSelectWord){
			string backText = GetFormattedText(GetText(), true);
			int index = backText.LastIndexOf(" ");
			if(index < 0)
				index = 0;
			else
				index++;
			if(index == backText.Length)
				--index;
			
			Vector3 pos = AstroInput.mousePosition;
			pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
			SetCaratToWorldPos(pos);
			mMouseSelect = false;
			int[] sPos = WorldToTextPos(pos);
			if(sPos != null && sPos.Length == 2){
				selectionStart = index;
				SetCaratTo(LinePosToStringPos(sPos[0], sPos[1], false));
				mMouseSelect = true;
			}
		}else{
			SelectAll();
		}
	}
	
	void OnKey (KeyCode key){
		if(enabled && GetActive(gameObject)){
			if(this.UITextMenu != null)
				this.UITextMenu.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void UpdateAstroInput(){}
	
	/// <summary>
	/// At either end of the text the new offset is out of range, and SetCaratTo leaves the caret
	/// where it is.
	/// </summary>
	public void MoveCaratLeft (){
		ShiftSelection();
		SetCaratTo(caratTextPosition-1);
	}
	
	public void MoveCaratRight (){
		ShiftSelection();
		SetCaratTo(caratTextPosition+1);
	}
	
	/// <summary>
	/// Moves the caret's point up by one caret-character height and maps it back to text; when no
	/// line lies there, WorldToTextPos returns null and the caret stays.
	/// </summary>
	public void MoveCaratUp (){
		ShiftSelection();
		Vector3 pos = caratWorldPosition;
		Bounds bounds = GetTextBounds(mCaratChar);
		pos.y += bounds.size.y;
		SetCaratToWorldPos(pos);
	}
	
	public void MoveCaratDown (){
		ShiftSelection();
		Vector3 pos = caratWorldPosition;
		Bounds bounds = GetTextBounds(mCaratChar);
		pos.y -= bounds.size.y;
		SetCaratToWorldPos(pos);
	}
	
	public void SetCaratTo (int line, int pos){
		// The line and position are in the wrapped text; the buffers keep the label's own text.
		SetCaratTo(LinePosToStringPos(line, pos, false));
	}
	
	/// <summary>
	/// Offsets run from 0 to the text length inclusive; any other value is ignored.
	/// </summary>
	public void SetCaratTo (int pos){
		string text = GetText();
		if(pos >= 0 && pos <= text.Length){
			beforeCarat = new StringBuilder(text.Substring (0, pos));
			afterCarat = new StringBuilder(text.Substring (pos));
		}
	}
	
	void SetCaratToWorldPos (Vector3 worldPos){
		int[] pos = WorldToTextPos(worldPos);
		if(pos != null){
			SetCaratTo(pos[0], pos[1]);
		}
	}
	
	/// <summary>
	/// Returns {line, column} in the wrapped text, or null when no line's row contains the point.
	/// Each line tries three tests in turn: growing prefixes, where the first box reaching the
	/// point gives the boundary at or right of it; then a full-width row from a wrapped run of 200
	/// characters, which sends points right of the text to the line's end; then prefix boxes
	/// centred on the point's x, so only the row height counts. Setting the point's z to each box's
	/// z limits the tests to x and y.
	/// </summary>
	int[] WorldToTextPos (Vector3 worldPos){
		string text = GetFormattedText(GetText(),false);
		string[] split = text.Split(mSplit, System.StringSplitOptions.None);
		for(int i = 0, eS = split.Length; i < eS; i++){
			Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
			for(int j = 0, e = split[i].Length; j <= e; j++){
				string s = split[i].Substring(0,j);
				bounds = GetTextBounds(s);
				bounds.center = new Vector3(bounds.center.x, bounds.center.y - bounds.size.y*i, bounds.center.z);
				worldPos.z = bounds.center.z;
				if(bounds.Contains(worldPos)){
					return new int[]{i, j};
				}
			}
			string temp = new string('A',200);
			bounds = GetLineBounds(GetFormattedText(temp, false), 0);
			bounds.center = new Vector3(bounds.center.x, bounds.center.y - bounds.size.y*i, bounds.center.z);
			worldPos.z = bounds.center.z;
			if(bounds.Contains(worldPos)){
				return new int[]{i, split[i].Length};
			}
			for(int j = 0, e = split[i].Length; j <= e; j++){
				string s = split[i].Substring(0,j);
				bounds = GetTextBounds(s);
				bounds.center = new Vector3(worldPos.x, bounds.center.y - bounds.size.y*i, bounds.center.z);
				worldPos.z = bounds.center.z;
				if(bounds.Contains(worldPos)){
					return new int[]{i, j};
				}
			}
		}
		return null;
	}
	
	int LinePosToStringPos (int line, int pos, bool splitBySpace){
		
		string ownText = GetText();
		string text = GetFormattedText(ownText,false);
		string[] split = text.Split(splitBySpace ? mSplitSpace : mSplit, splitBySpace ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None);
		int returnPos = 0;
		// The lines are the wrapped lines that WorldToTextPos counts. Each earlier line adds its
		// length, plus one for the space or line break of the text that its break stands in for; a
		// break that cuts a long word stands for none. With line lengths of 5 and 3 broken at
		// spaces, position 2 on line 2 becomes 5+1+3+1+2 = 12.
		for(int i = 0; i < line; i++){
			returnPos += split[i].Length;
			if(returnPos < ownText.Length && (ownText[returnPos] == ' ' || ownText[returnPos] == '\n'))
				returnPos++;
		}
		return returnPos + pos;
	}
	
	/// <summary>
	/// Refits the collider whenever the label's text differs from the text at the last refit.
	/// </summary>
	void UpdatesOnTextChanged (){
		if(mLabel.text != _prevText){
			UpdateCollider();
			_prevText = mLabel.text;
		}
	}
	
	/// <summary>
	/// Anchors at 0 and moves the caret to the end; the quads appear at the next UpdateSelection.
	/// </summary>
	public void SelectAll(){
		selectionStart = 0;
		SetCaratTo(GetText().Length);
	}
	
	public void Copy (){
		if(isTextSelected)
			SetToClipboard(selectedText);
	}
	
	/// <summary>
	/// Zeroing mOldSelection makes the next UpdateSelection redraw any selection other than (0,0).
	/// </summary>
	public void Reset (){
		ClearSelection();
		mOldSelection = Vector2.zero;
		selectionStart = -1;
	}
	
	void ClearSelection (){
		// Walks backwards because Delete removes each quad from mList.
		for(int i = mList.Count; i > 0; ){
			Delete(mList[--i]);
		}
	}
	
	/// <summary>
	/// A reused quad gets selectionColor again, which replaces the zero alpha Delete set. New quads
	/// are added under the label's parent, hidden in the hierarchy, and share the selection
	/// material.
	/// </summary>
	UITexture GetSelectionBackground (string id){
		if(mUnused.Count > 0){
			UITexture tex = mUnused[mUnused.Count-1];
			tex.color = selectionColor;
			tex.gameObject.name = id;
			mUnused.RemoveAt(mUnused.Count-1);
			mList.Add(tex);
			return tex;
		}
		
		UITexture entry 	= NGUITools.AddWidget<UITexture>(mLabelTrans.parent.gameObject);
		entry.gameObject.name 	= id;
		entry.gameObject.hideFlags = HideFlags.HideInHierarchy;
		entry.material 			= mSelectionMat;
		entry.color 			= selectionColor;
		mList.Add(entry);
		return entry;
	}
	
	/// <summary>
	/// Quads are hidden with zero alpha and kept for reuse rather than destroyed.
	/// </summary>
	void Delete (UITexture ent){
		mList.Remove(ent);
		mUnused.Add(ent);
		ent.alpha = 0f;
	}
}
