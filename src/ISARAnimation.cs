/*
 * Turns each entry of a WidgetGroupAnimation into an iTween tween on one GameObject. MakeAnimation
 * stores the target in the static targetObject, which the private builders read, so each call
 * replaces the target for later builders. Position, rotate, scale and path entries produce tweens.
 * NONE, COLOR and the UV types produce nothing. Every tween takes its time and delay from the
 * group, its easing, loop type and repeat count from the entry, and sends AnimationOnComplete to
 * the target when it ends. Afterwards the group is flagged with isMadeAnimation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// surpport scale rotate translate pivot diffuse alpha texcoord spritecoord modelcoord and all combination
/// </summary>
public class ISARAnimation 
{
	/// <summary>
	/// Shared by all builders during MakeAnimation.
	/// </summary>
	public static GameObject targetObject;

	public static bool pageDirectionUp = true;

	/// <summary>
	/// 动画生成,widget动画组支持
	/// </summary>
	/// <param name="target"></param>
	/// <param name="groupAnimation"></param>
	public static void MakeAnimation(GameObject target, WidgetGroupAnimation groupAnimation) {
		targetObject = target;
		// Entries are processed in list order; several tweens of different kinds can run on the
		// target at once.
		for (int i = 0; i < groupAnimation.widgetAnimationGroup.Count; i++) {
			WidgetBaseAnimation baseAnimation = groupAnimation.widgetAnimationGroup[i];
			switch (baseAnimation.animationType) {
				case AnimationType.NONE: {
						break;
					}
				case AnimationType.COLOR: {
						break;
					}
				case AnimationType.POSITION: {
						PositionTo(groupAnimation, baseAnimation);
						break;
					}
				case AnimationType.ROTATE: {
						RotateTo(groupAnimation, baseAnimation);
						break;
					}
				case AnimationType.SCALE: {
						ScaleTo(groupAnimation, baseAnimation);
						break;
					}
				case AnimationType.UV_ANIMATION_ERASE: {
						break;
					}
				case AnimationType.UV_ANIMATION_CUT: {
						break;
					}
				case AnimationType.UV_OFFSET: {
						break;
					}
				case AnimationType.UV_SCALE: {
						break;
					}
				case AnimationType.PATH: {
						PathTo(groupAnimation, baseAnimation);
						break;
					}
				default: {
						break;
					}
			}
		}

		// 动画添加完成
		groupAnimation.isMadeAnimation = true;
	}

	private static void RotateTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation) {
		// The rotation jumps to the start angles before the tween is set up.
		targetObject.transform.localEulerAngles = (Vector3)baseAnimation.startValue;
		// iTween RotateBy takes its amount in whole turns, so degrees are divided by 360. For
		// example, an endValue of (0, 90, 0) becomes (0, 0.25, 0), a quarter turn about local Y
		// added to the start angles.
		Vector3 amount = new Vector3(baseAnimation.endValue.x / 360, baseAnimation.endValue.y / 360, baseAnimation.endValue.z / 360);

		Hashtable hash = new Hashtable();
		hash.Add("amount", amount);
		hash.Add("time", groupAnimation.duration);
		hash.Add("delay", groupAnimation.delayTime);
		hash.Add("islocal", true);
		hash.Add("easetype", baseAnimation.easeType);
		hash.Add("looptype", baseAnimation.loopType);
		hash.Add("repeatcount", baseAnimation.repeatCount);
		// iTween calls a method with this name on oncompletetarget when the tween finishes.
		hash.Add("oncomplete", "AnimationOnComplete");
		hash.Add("oncompletetarget", targetObject);

		iTween.RotateBy(targetObject, hash);
	}

	private static void PositionTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation) {
		Vector3 startTransform = (Vector3)baseAnimation.startValue;
		Vector3 endTransform = (Vector3)baseAnimation.endValue;

		// The object snaps to the start position first, so the move always begins from startValue
		// rather than from wherever it was.
		targetObject.transform.localPosition = startTransform;

		Hashtable hash = new Hashtable();
		hash.Add("position", endTransform);
		hash.Add("time", groupAnimation.duration);
		hash.Add("delay", groupAnimation.delayTime);
		hash.Add("islocal", true);
		hash.Add("easetype", baseAnimation.easeType);
		hash.Add("looptype", baseAnimation.loopType);
		hash.Add("repeatcount", baseAnimation.repeatCount);
		hash.Add("oncomplete", "AnimationOnComplete");
		hash.Add("oncompletetarget", targetObject);

		iTween.MoveTo(targetObject, hash);
	}

	private static void ScaleTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation) {
		// The end scale is relative to the current scale, and the start scale is not reset. For
		// example, endValue (2, 2, 2) on localScale (0.5, 1, 1) tweens to (1, 2, 2).
		Vector3 endscale = Vector3.Scale((Vector3)baseAnimation.endValue, targetObject.transform.localScale);

		Hashtable hash = new Hashtable();
		hash.Add("scale", endscale);
		hash.Add("time", groupAnimation.duration);
		hash.Add("delay", groupAnimation.delayTime);
		hash.Add("easetype", baseAnimation.easeType);
		hash.Add("looptype", baseAnimation.loopType);
		hash.Add("repeatcount", baseAnimation.repeatCount);
		hash.Add("oncomplete", "AnimationOnComplete");
		hash.Add("oncompletetarget", targetObject);

		iTween.ScaleTo(targetObject, hash);
	}

	private static void PathTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation) {
		Vector3[] oPaths = baseAnimation.oPaths;

		// A null path adds no tween. There is no islocal key here, so iTween treats the points as
		// world positions.
		if (oPaths != null) {
			Hashtable hash = new Hashtable();
			hash.Add("path", oPaths);
			hash.Add("time", groupAnimation.duration);
			hash.Add("delay", groupAnimation.delayTime);
			hash.Add("easetype", baseAnimation.easeType);
			hash.Add("looptype", baseAnimation.loopType);
			hash.Add("repeatcount", baseAnimation.repeatCount);
			hash.Add("oncomplete", "AnimationOnComplete");
			hash.Add("oncompletetarget", targetObject);

			iTween.MoveTo(targetObject, hash);
		}
	}
}
