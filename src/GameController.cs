/*
 * The red-packet game on a red-packet widget. LoadRedPacketData asks the app for authorization
 * with the widget data and starts a countdown of gameTime seconds; every dropInterval seconds a
 * Gold drops from dropHeight above the circle, over an area half again as wide as the circle.
 * A caught bomb costs one of lastCount tries; the game ends when the time or the tries run out.
 */
using UnityEngine;
using LitJson;

public class GameController : MonoBehaviour {

	public int gameTime = 30;
	public float dropInterval = 1;
	public int lastCount = 3;
	public float dropHeight = 400;
	public bool isLoadOk;
	JsonData redPacketData;
	CircleController circle;
	bool isPlaying;
	bool isPause;
	int curTime;
	float timeCount;
	float dropCount;
	System.Random random = new System.Random ();

	public void LoadRedPacketData (JsonData data) {
		redPacketData = data;
		RedPacketPlugin.RedPacketAuthorizationRequest (redPacketData.ToJson ());
		circle = GetComponentInChildren<CircleController> ();
		EventManager.Single.addEvent (EventType.CollisonCircle, CollisonCircle);
		EventManager.Single.addEvent (EventType.CicleState, CicleState);
		curTime = gameTime;
		isPlaying = true;
		EventManager.Single.dispatcherEvent (EventType.BeginGame);
		RedPacketPlugin.RedPacketStarted ();
		isLoadOk = true;
	}

	public void PauseGame (bool pause) {
		isPause = pause;
		foreach (Gold g in GetComponentsInChildren<Gold> ()) {
			g.enabled = !pause;
		}
		EventManager.Single.dispatcherEvent (EventType.PauseGame, pause);
	}

	void Update () {
		if (!isPlaying || isPause)
			return;
		timeCount += Time.deltaTime;
		if (timeCount >= 1) {
			timeCount -= 1;
			curTime--;
			EventManager.Single.dispatcherEvent (EventType.UpdateTime, curTime);
			RedPacketPlugin.RedPacketTimeUpdate (curTime);
			if (curTime <= 0) {
				EndGame ();
				return;
			}
		}
		dropCount += Time.deltaTime;
		if (dropCount >= dropInterval) {
			dropCount -= dropInterval;
			DropGold ();
		}
	}

	// 在圆圈上方掉落: 红包/金币 6成, 爆炸符 2成, 炸弹 2成
	void DropGold () {
		Bounds b = circle.colliderCicle.GetComponent<Collider> ().bounds;
		GameObject obj = new GameObject ("Gold");
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.position = new Vector3 (b.center.x + Spread (b.extents.x), b.max.y + dropHeight, b.center.z + Spread (b.extents.z));
		obj.AddComponent<BoxCollider> ();
		Gold g = obj.AddComponent<Gold> ();
		int n = random.Next (10);
		g.type = n < 6 ? 1 : (n < 8 ? 0 : 2);
		if (g.type == 1)
			g.money = random.Next (1, 101) / 100f;
		g.bottom = b.min.y;
	}

	float Spread (float extent) {
		return ((float)random.NextDouble () * 2 - 1) * extent * 1.5f;
	}

	void CollisonCircle (object val) {
		if (!isPlaying)
			return;
		Gold g = (Gold)val;
		RedPacketPlugin.RedPacketCatchedSomething (g.type, g.money);
		if (g.type == 2) {
			lastCount--;
			EventManager.Single.dispatcherEvent (EventType.BreakLastCount, lastCount);
			RedPacketPlugin.RedPacketLastThreeTimes (lastCount);
			if (lastCount <= 0)
				EndGame ();
		}
	}

	void CicleState (object val) {
		RedPacketPlugin.RedPacketCatchStatus ((int)val);
	}

	void EndGame () {
		isPlaying = false;
		foreach (Gold g in GetComponentsInChildren<Gold> ()) {
			Destroy (g.gameObject);
		}
		EventManager.Single.dispatcherEvent (EventType.EndGame);
		RedPacketPlugin.RedPacketEnded ();
	}

	void OnDestroy () {
		if (isLoadOk) {
			EventManager.Single.removeEvent (EventType.CollisonCircle);
			EventManager.Single.removeEvent (EventType.CicleState);
		}
	}
}
