/*
 * Cycles this object's Renderer main texture through image URLs, one step every loopTime seconds.
 * Update starts the coroutine once prepearPlay is set. Each run waits, steps imageIndex, loads and
 * swaps the texture, then clears isStart so the next Update starts another step, or leaves it set
 * to stop. A replaced texture is destroyed unless it is widgetTexture.
 */
using UnityEngine;
using System.Collections;

public class PhotoLoopBehaviour : MonoBehaviour
{
    public string[] mPhotoArray;
	// 播放时间
    public float loopTime = 1.0f;
	public ImageLoopType mImageLoopType = ImageLoopType.LOOP;
	public int loopType;
	// 是否准备播放
	public bool prepearPlay = false;
	// widget的原始贴图，用于切换image时的过渡
	public Texture2D widgetTexture;

    private Texture2D mTexture;
    private int imageIndex;
    private bool isStart;
	private bool reverse;

    void Start()
    {
        
    }
          
    // Update is called once per frame
    void Update()
    {
        // isStart keeps only one step of the coroutine running at a time.
        if (prepearPlay && !isStart)
        {           
            isStart = true;
            StartCoroutine(UpdateImageTexture());
        }
    }

    private IEnumerator UpdateImageTexture()
    {
        yield return new WaitForSeconds(loopTime);

		imageIndex = reverse ? imageIndex - 1 : imageIndex + 1;

        int currentImageIndex = imageIndex % mPhotoArray.Length;
        if (currentImageIndex >= 0 && currentImageIndex < mPhotoArray.Length)
        {
			// Slot 0 shows widgetTexture instead of loading mPhotoArray[0].
			if (currentImageIndex == 0) {
				gameObject.GetComponent<Renderer> ().material.mainTexture = widgetTexture;
			} else {
				string imageURL = mPhotoArray [currentImageIndex];
				string resourcePath = MyISARUnity.ResourceURLLocal (imageURL);
				bool isBreak = false;
				// Up to two tries: the local resource URL first, then the MD5 URL set after a
				// failure.
				for (int i = 0; i < 2; i++) {
					WWW www = new WWW (resourcePath);
					yield return www;
					if (www.error == null && www.texture != null) {
						isBreak = true;
						mTexture = gameObject.GetComponent<Renderer>().material.mainTexture as Texture2D;
						if (mTexture != null && !mTexture.Equals(widgetTexture))
						{
							Destroy(mTexture);
							mTexture = null;
						}
						gameObject.GetComponent<Renderer>().material.mainTexture = www.texture as Texture2D;
						Resources.UnloadUnusedAssets ();
					} else {						
						Debuger.Log ("loop image www error = " + www.error);
						resourcePath = MyISARUnity.GetResourceURLWithMD5 (imageURL, false);
					}					
					www.Dispose ();
					www = null;

					if (isBreak) {
						break;
					}
				}
			}
        }

        // 单次
		if (mImageLoopType == ImageLoopType.ONCE)
        {	
			// With 3 photos, indices 1, 2 and 3 run; 3 % 3 = 0 shows widgetTexture, then isStart
			// stays true, so the loop stops.
			if (imageIndex < mPhotoArray.Length) {
				isStart = false;
			} 
        }
        // 循环
        else if (mImageLoopType == ImageLoopType.LOOP)
        {
            isStart = false;
        }
		// 乒乓
		else if(mImageLoopType == ImageLoopType.PINGPONG)
		{
			// With 3 photos the index goes 1, 2 (flip), 1, 0 (flip), 1, and so on.
			if (imageIndex == 0 || imageIndex == mPhotoArray.Length - 1) {
				reverse = !reverse;
			}
			isStart = false;
		}
    }

    private void OnApplicationPause(bool pause)
    {
		if (prepearPlay && pause) {
		}
    }

    void OnDestroy()
    {
        if (prepearPlay)
        {
            StopCoroutine("UpdateImageTexture");
        }

		// Frees the current texture on destroy unless it is widgetTexture.
		mTexture = gameObject.GetComponent<Renderer>().material.mainTexture as Texture2D;
		if (mTexture != null && !mTexture.Equals(widgetTexture))
		{
			Destroy(mTexture);
			mTexture = null;
		}
    }
}
