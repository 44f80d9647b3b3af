// The player's blank stand-in art for the red-packet prefab: the red-packet plane (tag RedPacket) with Sound and the catching circle.
using UnityEngine;

public static class RedPacketPrototype
{
	// The circle floats 500 units above the widget, inside CircleController's catching range (world y 250..1200);
	// its trigger box covers the widget's plane (10x10 in the widget's scale) and is 20 units high.
	public static GameObject Create()
	{
		bool creating = Host.CreatingAssets;
		Host.CreatingAssets = true;

		GameObject root = SceneBuilder.Plane("RedPacketWidget");
		root.tag = "RedPacket";
		root.AddComponent<MeshCollider>();
		root.AddComponent<MouseClick>();
		root.AddComponent<AudioSource>();
		Sound sound = root.AddComponent<Sound>();
		foreach (string name in new[] { "RedPacketCatch", "CharmCatch", "BombCatch" })
			sound.soundList.Add(AudioClip.Create(name, 4410, 1, 44100, false));

		GameObject circle = new GameObject("Circle");
		circle.transform.parent = root.transform;
		BoxCollider box = circle.AddComponent<BoxCollider>();
		box.size = new Vector3(10, 20, 10);
		box.isTrigger = true;
		CircleController controller = circle.AddComponent<CircleController>();
		controller.colliderCicle = circle;
		controller.circleR = SceneBuilder.Plane("CircleR", circle.transform);
		controller.circleBig = SceneBuilder.Plane("CircleBig", circle.transform);
		for (int i = 0; i < 6; i++)
			controller.circlImgList.Add(new Texture2D(64, 64, TextureFormat.RGBA32, false) { name = "Circle" + i });
		foreach (string name in new[] { "HitRedPacket", "HitCharm", "HitBomb" })
		{
			GameObject effect = new GameObject(name);
			effect.SetActive(false);
			controller.hitEffect.Add(effect);
		}
		// Placed last: the children above kept their world position when parented, as in Unity.
		circle.transform.localPosition = new Vector3(0, 500, 0);

		Host.CreatingAssets = creating;
		return root;
	}
}
