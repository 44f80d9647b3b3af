/*
 * Forwards red-envelope campaign events to the Android host by calling named Java methods on the
 * current Unity activity. The activity must define each method with matching parameter types, and
 * these calls need the Android player.
 */
using UnityEngine;

public class RedPacketPlugin {

	static AndroidJavaObject javaObj = null;

	/// <summary>
	/// The activity is fetched from UnityPlayer on the first call and cached for every later call.
	/// </summary>
	static AndroidJavaObject GetJavaObject(){ // android jar 
		if(javaObj == null){
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			javaObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
		return javaObj;
	}

	public static void RedPacketAuthorizationRequest(string redPacketData){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketAuthorizationRequest",redPacketData); // 授权请求标志
		}
	}

	public static void RedPacketStarted(){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketStarted"); // 红包活动开始
		}
	}

	public static void RedPacketEnded(){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketEnded");// 红包活动结束
		}
	}

	/// <summary>
	/// Values are passed as Java int or float arguments in the order given.
	/// </summary>
	public static void RedPacketTimeUpdate(int time){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketTimeUpdate",time); // 红包活动倒计时
		}
	}

	public static void RedPacketCatchedSomething(int type,float amount){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketCatchedSomething",type,amount);  // 抢到红包
		}
	}

	public static void RedPacketLastThreeTimes(int times){
		AndroidJavaObject jo = GetJavaObject();
		if(jo != null){
			jo.Call("ISARRedPacketLastThreeTimes",times);// 红包活动中可使用次数
		}
	}
	
	public static void RedPacketCatchStatus(int status) {
		AndroidJavaObject jo = GetJavaObject();
		if (jo != null) {
			jo.Call("ISARRedPacketCatchStatus",status);// 抢到红包状态
		}
	}
}
