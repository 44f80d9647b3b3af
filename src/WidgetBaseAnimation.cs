/*
 * Holds the settings for one animation step and fills them from a LitJson object in
 * LoadBaseAnimationData. The settings are the iTween ease and loop types, a repeat count, start
 * and end vectors, an anchor point, and for PATH animations a list of points. Only "type" is read
 * unconditionally; every other key is read only when present, so an absent key keeps the field's
 * current value, which starts as the default below. WidgetGroupAnimation creates one instance for
 * each entry of its an_types array.
 */
using UnityEngine;
using System.Collections;

public class WidgetBaseAnimation {

	public AnimationType animationType;
	public iTween.LoopType loopType;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;

	public Vector4 startValue = Vector4.zero;
	public Vector4 endValue = Vector4.zero;

	public int repeatCount = 1;
	public AnimationDirection animationDirection;

	public Vector3 anchorPoint = new Vector3(0, 0, 0);

	public Vector3[] paths;
	public Vector3[] oPaths;
	public bool orienttopath = true;

	public WidgetBaseAnimation(){
	}

	#region
	public void LoadBaseAnimationData(LitJson.JsonData baseAnimation) {
		System.Collections.IDictionary dic = baseAnimation.EnsureDictionary();
		int anim_type = (int)baseAnimation["type"];
		animationType = (AnimationType)anim_type;
		if (dic.Contains("direction")) {
			int direction = (int)baseAnimation["direction"];
			animationDirection = (AnimationDirection)direction;
		}
		if (dic.Contains("tween")) {
			int tween = (int)baseAnimation ["tween"];
			easeType = (iTween.EaseType)tween;
		}

		if (dic.Contains("looptype")) {
			int looptype = (int)baseAnimation ["looptype"];
			loopType = (iTween.LoopType)looptype;
			// repeatCount is read only when looptype is also present; a double is truncated, so
			// 2.9 becomes 2.
			if (dic.Contains("repeatCount")) {
				if (baseAnimation["repeatCount"].IsInt) {
					repeatCount = (int)baseAnimation["repeatCount"];				
				} else if (baseAnimation["repeatCount"].IsDouble) {
					double highDouble = (double)baseAnimation["repeatCount"];
					repeatCount = (int)highDouble;
				}
			}
		}

		if (dic.Contains("start")) {
			LitJson.JsonData start = baseAnimation["start"];
			
			// An array of 2 to 4 numbers fills the Vector4 components in order, so [1, 2.5] gives
			// (1, 2.5, 0, 0) on a fresh object. An array of any other length is ignored, and a
			// non-numeric element leaves its component unchanged.
			if (start.IsArray && start.Count >= 2 && start.Count < 5) {
				for (int i = 0; i < start.Count; i++) {
					if (start[i].IsInt) {
						int valueInt = (int)start[i];
						startValue[i] = (float)valueInt;
					} else if (start[i].IsDouble) {
						double valueDouble = (double)start[i];
						startValue[i] = (float)valueDouble;
					}
				}
			}
		}

		if (dic.Contains("end")) {
			LitJson.JsonData end = baseAnimation["end"];
			
			// end follows the same rules as start.
			if (end.IsArray && end.Count >= 2 && end.Count < 5) {
				for (int i = 0; i < end.Count; i++) {
					if (end[i].IsInt) {
						int valueInt = (int)end[i];
						endValue[i] = (float)valueInt;
					} else if (end[i].IsDouble) {
						double valueDouble = (double)end[i];
						endValue[i] = (float)valueDouble;
					}
				}
			}
		}

		if (dic.Contains("anchor_point")) {
			LitJson.JsonData anchorPointsData = baseAnimation["anchor_point"];

			// The array needs at least three elements; only the first three become x, y and z.
			if (anchorPointsData.IsArray && anchorPointsData.Count > 2) {

				double axis_0 = anchorPointsData [0].IsInt ? (int)anchorPointsData [0] : (double)anchorPointsData [0];
				double axis_1 = anchorPointsData [1].IsInt ? (int)anchorPointsData [1] : (double)anchorPointsData [1];
				double axis_2 = anchorPointsData [2].IsInt ? (int)anchorPointsData [2] : (double)anchorPointsData [2];
				anchorPoint = new Vector3((float)axis_0, (float)axis_1, (float)axis_2);
			}
		}

		//parse paths data
		if (animationType == AnimationType.PATH) {
			if (dic.Contains("points")) {
				LitJson.JsonData pointsData = baseAnimation["points"];
				
				if (pointsData.IsArray && pointsData.Count >= 2) {
					
					Vector2 themeOriginalSize = MyISARUnity.themeImageSize;
					
					Vector2 scaleSize = MyISARUnity.arThemeSize;
					
					// paths and oPaths get identical copies of each point and always have one slot
					// per entry of points; an entry with fewer than three values leaves
					// Vector3.zero at its index.
					paths = new Vector3[pointsData.Count];
					oPaths = new Vector3[pointsData.Count];
					for (int i=0; i<pointsData.Count; i++) {
						LitJson.JsonData pointData = pointsData[i];
						
						if (pointData.IsArray && pointData.Count >= 3) {
							
							float axis_x;
							if (pointData [0].IsInt) {
								axis_x = (int)pointData [0];								
							} else {
								axis_x = (float)(double)pointData [0];
							}
							float axis_y;
							if (pointData [1].IsInt) {
								axis_y = (int)pointData [1];								
							} else {
								axis_y = (float)(double)pointData [1];
							}
							float axis_z;
							if (pointData [2].IsInt) {
								axis_z = (int)pointData [2];								
							} else {
								axis_z = (float)(double)pointData [2];
							}
							oPaths[i] = new Vector3(axis_x, axis_y, axis_z);
							paths[i] = new Vector3(axis_x, axis_y, axis_z);
						}
					}
				}
			}
			if (dic.Contains("auto_rotate")) {
				// Any value other than 1 turns path orientation off.
				orienttopath = (int)baseAnimation["auto_rotate"] == 1 ? true : false;
			}
		}
	}
	#endregion
}
