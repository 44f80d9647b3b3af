/*
 * Parses one timed group of animations from a LitJson object. It reads the start time, the
 * duration, an optional music type with its custom sound key, and a list of WidgetBaseAnimation
 * steps built from the an_types array. Each load appends to widgetAnimationGroup, and
 * DestoryGroupAnimation empties it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetGroupAnimation {

	public float duration;
	public float delayTime;
	/// <summary>
	/// startTime stays -1 when start_time is neither an int nor a double.
	/// </summary>
	public float startTime = -1f;
	
	public List<WidgetBaseAnimation> widgetAnimationGroup = new List<WidgetBaseAnimation>(); 

	public bool isMadeAnimation;
	public bool isDisappearAnimation;

	public MusicType musicType;
	public string soundEffectURL;
	public AudioClip soundEffectClip;

	public WidgetGroupAnimation(){
	}

	#region

	public void LoadGroupAnimation(LitJson.JsonData groupAnimationData) {

		System.Collections.IDictionary dic = groupAnimationData.EnsureDictionary();

		if (groupAnimationData ["start_time"].IsInt) {	
			int start_time = (int)groupAnimationData ["start_time"];
			startTime = (float)start_time;
		} else if (groupAnimationData ["start_time"].IsDouble) {
			double start_time = (double)groupAnimationData ["start_time"];
			startTime = (float)start_time;
		}

		if (groupAnimationData ["duration"].IsInt) {	
			int duration_time = (int)groupAnimationData ["duration"];
			duration = (float)duration_time;
		} else if (groupAnimationData ["duration"].IsDouble) {
			double duration_time = (double)groupAnimationData ["duration"];
			duration = (float)duration_time;
		}
		if (dic.Contains("music_type")) {
			int music_type = (int)groupAnimationData ["music_type"] ;
			musicType = (MusicType)music_type;
			// Only a custom music type reads "md5", and that value is kept in soundEffectURL as
			// the sound effect key.
			if (musicType == MusicType.MUSICTYPE_CUSTOM) {
				string md5 = (string)groupAnimationData ["md5"];
				soundEffectURL = md5;
			}
		}
		
		LitJson.JsonData an_types = groupAnimationData ["an_types"];
		if (an_types.IsArray) {
			AddBaseAnimation(an_types);
		}
	}
	
	void AddBaseAnimation(LitJson.JsonData baseAnimationsData) {
		// Steps are parsed and appended in array order, so the list keeps the JSON order.
		for (int i = 0; i < baseAnimationsData.Count; i++) {
			LitJson.JsonData baseAnimationData = baseAnimationsData [i];
			WidgetBaseAnimation baseAnimation = new WidgetBaseAnimation ();
			baseAnimation.LoadBaseAnimationData (baseAnimationData);
			widgetAnimationGroup.Add (baseAnimation);
		}
	}

	public void DestoryGroupAnimation() {
		this.widgetAnimationGroup.Clear();	
	}
	#endregion
}
