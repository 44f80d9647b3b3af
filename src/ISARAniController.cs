/*
 * Plays clips from the Animation component on the same object, picked by index with negative codes
 * that count back from the clip total, and sets how the clip repeats.
 */
using UnityEngine;

public class ISARAniController : MonoBehaviour {
    private AnimationState aniState = null;
    private bool isPlayLoop = false;

    private void Awake() {

    }
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Index -2 and -1 are resolved from the clip count. With 4 clips, -2 plays ani_2 and -1 plays
    /// ani_3, while 0 to 3 play ani_0 to ani_3. A clip name that does not exist is skipped without
    /// error.
    /// </summary>
    public void PlayAni(int index, int type = 0) {
        Animation ani = this.gameObject.GetComponent<Animation>();
        if (ani == null) {
            return;
        }
        
        // 只有一段动作
        if (ani.GetClipCount() == 1) {
            // 最后一段
            if (index == -2) {
                ani.Stop();
            } else {
                ani.Play();
                ani.wrapMode = (type == 0) ? WrapMode.Once : WrapMode.Loop;
            }
            return;
        }

        // 最后一个动作
        if (index == -2) {
            string aniName2 = "ani_" + (ani.GetClipCount() - 2).ToString();
            if (ani.GetClip(aniName2)) {
                ani.Play(aniName2);
            }
            ani.wrapMode = WrapMode.Once;
            return;
        } 
        // 倒数第二个动作
        else if (index == -1) {
            string aniName = "ani_" + (ani.GetClipCount() - 1).ToString();
            if (ani.GetClip(aniName)) {
                ani.Play(aniName);
            }
        }
        // 其他动作
        else {
            string ani2 = "ani_" + index.ToString();
            AnimationClip clip2 = ani.GetClip(ani2);
            if(clip2) {
                ani.Play(ani2);
            }
        }

        // 设置模型动改播放方式
        if (type == 0) {
            // Only index -1 and non-negative indexes reach this point, since -2 always ends as
            // Once. A type outside 0 to 2 leaves the wrap mode as it was.
            ani.wrapMode = WrapMode.Once;
        } else if (type == 1) {
            ani.wrapMode = WrapMode.Loop;
        } else if (type == 2) {
            ani.wrapMode = WrapMode.PingPong;
        }
    }
}
