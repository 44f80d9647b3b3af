/*
 * Shows a short animated stack of image dialogs beside a widget on an AR page. AddWatchComponent
 * creates three hidden dialog objects and records their slot positions in posList.
 * AddWatchComponentShow receives each texture, and getWatchComponent shows it on the first
 * inactive dialog. Textures that arrive while a tween is running, or while the theme is being
 * dragged, wait in dialogTexture. The two iTween completion callbacks take the next waiting
 * texture once the animations settle. Each new texture first slides the visible dialogs forward by
 * distance, and a dialog that has moved twice is cleared and hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ISARPageDerivedManager : ISARPageManager 
{
	int count;

	/// <summary>
	/// The dialog list.
	/// </summary>
	List<GameObject> dialogList = new List<GameObject>();

	/// <summary>
	/// The position list.
	/// </summary>
	List<Vector3> posList = new List<Vector3>();
	/// <summary>
	/// Spacing along z between dialog slots, and also how far every slide and entry tween travels.
	/// It starts at 45, AddWatchComponent adjusts it for screen height, and clearWatchComponent
	/// sets it back to 45.
	/// </summary>
	int distance = 45;
	/// <summary>
	/// Number of slide-forward tweens still running. AddWatchComponentShow queues textures while
	/// this is non-zero, and WatchCompnentAnimationOnComplete decrements it.
	/// </summary>
	int diaMoveCount = 0;
	
	/// <summary>
	/// The dialog texture.
	/// </summary>
	List<Texture2D> dialogTexture = new List<Texture2D>();

	/// <summary>
	/// True while the entry tween of the newest dialog is running; incoming textures are queued
	/// until WatchCompnentAnimationEndBeginAni clears it.
	/// </summary>
	bool isEndBeginAni = false;

	public override void UpdatePageLoadProgress( float progress )
	{
		ISARDerivedManager.Instance.UpdateLoadingProgress( progress );
	}

	#region IWatchComponent implementation

	/// <summary>
	/// val is Screen.height / 1920 as passed by ISARThemeDerivedManager.ShowWatchComponent, so 1
	/// means a 1920-pixel-high screen.
	/// </summary>
	public void AddWatchComponent (float val, ISARWidget widget)
	{
		// Example: val 0.5625 (1080 pixels) gives floor(-13.125) = -14, so distance drops from 45
		// to 31. With val 1 nothing changes. Repeated calls keep accumulating until
		// clearWatchComponent resets the value.
		distance += Mathf.FloorToInt ((val - 1) * 30);
		
		Renderer render = widget.widgetObject.GetComponent<Renderer> ();
		Vector3 maxPos = render.bounds.max;
		Vector3 minPos = render.bounds.min;
		// Half the widget's z extent plus 35 plus the same screen offset. For example, a z extent
		// of 100 with val 1 gives 85.
		float height = Mathf.Abs (maxPos.z - minPos.z) / 2 + 35 + Mathf.FloorToInt ( ( val - 1 ) * 30 );
		GameObject themPlane = ISARThemeDerivedManager.Instance.themePlane;
		Bounds themeBounds =  themPlane.GetComponent<Renderer>().bounds;
		
		for( int i = 0 ; i < 3 ;i++ ){
			
			GameObject obj = (GameObject)GameObject.Instantiate (widgetRObject);
			obj.transform.parent = this.transform;

			ISARWidgetManager wm = obj.GetComponent<ISARWidgetManager> ();
			
			if (wm != null) {
				Vector2 imageSize = MyISARUnity.themeImageSize;
				Vector2 arThemeSize = MyISARUnity.arThemeSize;
				// Slot i sits i * distance further along z, one unit above the widget root. Only
				// posList[0] is used later to place a shown dialog.
				Vector3 vec3 = new Vector3( widget.widgetRootPosition.x, widget.widgetRootPosition.y + 1, distance * i + widget.widgetRootPosition.z +  height );
				posList.Add( vec3 );
				
				wm.ShowWatchComponentDialog (vec3);
			}

			widgetsArray.Add(obj);
			dialogList.Add( obj );
			// Dialogs start hidden; getWatchComponent activates them one at a time.
			obj.SetActive( false );
		}
	}

	public void AddWatchComponentShow( Texture2D textrue ){
		
		if (textrue == null) {
			return;
		}

		// Any running slide, any running entry tween, or a theme drag defers the texture. A
		// callback later replays it through this method.
		if( diaMoveCount != 0 ){
			dialogTexture.Add( textrue );
			return;
		}

		if( isEndBeginAni ){
			dialogTexture.Add( textrue );
			return;
		}

		if( ISARThemeDerivedManager.Instance.isDraging ){
			dialogTexture.Add( textrue );
			return;
		}

		GameObject obj = null;
		GameObject destroyObj = null;
		for (int i = 0; i < dialogList.Count; i++) {

			obj = dialogList[i];

			if( !obj.activeSelf )
				continue;

			ISARWidgetManager wm = obj.GetComponent<ISARWidgetManager>();

			ISARDialogPrefadComponent p = wm.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();
			if (p == null) {
				return;
			}

			// Only dialogs that already show a texture, have moved fewer than two slots, and are
			// not mid-tween slide forward. Each slide raises moveCount and diaMoveCount.
			if( p.isInitTexture == true && p.moveCount < 2 && p.isMove == false ){

				Hashtable ht = new Hashtable ();
				Vector3 pos = obj.transform.position;
				pos.z += distance;

				ht.Add ("position", pos);
				ht.Add ("time", 0.5f);
				ht.Add ("oncomplete", "WatchCompnentAnimationOnComplete");
				ht.Add ("oncompletetarget", this.gameObject);
				ht.Add ("oncompleteparams", obj );
				ht.Add ("name",obj.name );

				iTween.MoveTo (obj, ht);
				p.isMove = true;
				p.moveCount ++ ;

				diaMoveCount ++;

			}
		}

		// The new texture is shown at the front slot right away, while the older dialogs are still
		// sliding away.
		getWatchComponent (textrue);
	}

	void getWatchComponent( Texture2D textrue ){
		GameObject obj = null;
		
		// Stops at the first inactive dialog. If every dialog is active, obj ends as the last one,
		// which is then reused. obj stays null only when the list is empty.
		for (int i = 0; i < dialogList.Count; i++) {
			
			obj = dialogList[i];

			if( !obj.activeSelf )
				break;
		}

		if (obj == null) {
			dialogTexture.Add(textrue);

			return ;
		}

		ISARWidgetManager wm = obj.GetComponent<ISARWidgetManager>();
		ISARDialogPrefadComponent p = wm.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();

		// A reused dialog that had already moved twice has its pending tween stopped and its
		// texture cleared before it is shown again.
		if (p.moveCount >= 2) {
			
			iTween.StopByName(obj.name);
			
			p.clearTexture();
		}

		obj.SetActive (true);

		obj.transform.localPosition = posList [0];
		wm.initLoc = obj.transform.localPosition;

		Vector3 scaleV = Vector3.one;
		
		Vector2 imageSize = MyISARUnity.themeImageSize;
		Vector2 arThemeSize = MyISARUnity.arThemeSize;
		
		float width = textrue.width / MyISARUnity.screenScale;
		float height = textrue.height / MyISARUnity.screenScale;

		// Example: a 300-pixel texture with screenScale 2 gives 150. With an arThemeSize.x to
		// imageSize.x ratio of 0.5, that becomes a width of 75.
		width = width * arThemeSize.x / imageSize.x;
		height = height * arThemeSize.y / imageSize.y;
		
		scaleV.x = width;
		scaleV.y = height;
		
		Vector3 posV = wm.initLoc;
		// Offsets by half the scaled size times 10. A width of 75 moves x by 375 - 15 = 360, and a
		// height of 40 moves z by -200.
		posV.x += width * 10 / 2 - 15 ;
		posV.z -= height * 10 / 2;

		obj.transform.localPosition =  posV;
		

		p.SetTexture( textrue, scaleV );

		// start ani in
		Hashtable ht = new Hashtable ();

		// The dialog starts distance behind its target at zero scale, then moves and scales into
		// place over 0.5 s.
		Vector3 oldPos = obj.transform.position;
		Vector3 newPos = oldPos;
		oldPos.z -= distance;
		obj.transform.position = oldPos;

		Vector3 orignalScale = obj.transform.localScale;
		obj.transform.localScale = new Vector3 (0, 0, 0);
		
		ht.Add ("position", newPos);
		ht.Add ("scale", orignalScale);
		ht.Add ("time", 0.5f);
		ht.Add ("easetype",iTween.EaseType.easeInOutQuad);
		ht.Add ("oncomplete", "WatchCompnentAnimationEndBeginAni");
		ht.Add ("oncompletetarget", this.gameObject);
		ht.Add ("name",obj.name );
		
		iTween.ScaleTo (obj, iTween.Hash ("scale", orignalScale, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "name", obj.name));
		iTween.MoveTo (obj, ht);
		isEndBeginAni = true;
	}

	void WatchCompnentAnimationEndBeginAni(){

		// Clearing the flag first lets the replayed AddWatchComponentShow call proceed instead of
		// queuing the texture again.
		isEndBeginAni = false;
		
		if ( dialogTexture.Count > 0 ) {

			Texture2D textrue = dialogTexture[0];
			dialogTexture.RemoveAt(0);
			
			AddWatchComponentShow(textrue);
		}
	}

	/// <summary>
	/// Watchs the compnent animation on complete.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	void WatchCompnentAnimationOnComplete( GameObject obj ){
		
		// Runs once per finished slide, so diaMoveCount reaches zero only after every slide has
		// completed.
		diaMoveCount --;
		
		ISARWidgetManager wm = obj.GetComponent<ISARWidgetManager>();
		
		ISARDialogPrefadComponent p = wm.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();
		p.isMove = false;
		
		// A dialog that has moved once stays visible; after its second move it is cleared and
		// hidden so it can be reused.
		if (p.moveCount < 2) {

			return ;
		}
		
		p.clearTexture ();
		
		obj.SetActive (false);
		
		// The next queued texture is shown only when no other slide is still running.
		if (dialogTexture.Count > 0 && diaMoveCount == 0 ) {
			Texture2D textrue = dialogTexture [0];
			dialogTexture.RemoveAt (0);
			
			AddWatchComponentShow (textrue);
		}
	}

	protected override void clearWatchComponent ()
	{
		// Destroys the dialogs, removes them from widgetsArray, and resets spacing, slot positions
		// and the queue. With no dialogs it does nothing, and the queue is kept.
		if ( dialogList.Count > 0 ) {
			
			foreach ( GameObject dialog in dialogList ) {
				widgetsArray.Remove( dialog );
				Destroy( dialog );
			}
			dialogList.Clear();
			count = 0;
			distance = 45;
			posList.Clear();
			
			dialogTexture.Clear();
		}
	}
	#endregion
}
