/// <summary>
/// Abstract camera renderer reached through a lazily created singleton that is always an
/// ISARRendererImpl; callers use it to learn the camera image and texture sizes as integer pairs,
/// hand over a background texture and pause rendering.
/// </summary>
public abstract class ISARRenderer
{
    public struct Vec2I
    {
        public Vec2I(int v1, int v2) { x = v1; y = v2; }
        public int x, y;
    }

    public struct CameraTextureInfo
    {
        public Vec2I textureSize;
        public Vec2I imageSize;
    }

    private static ISARRenderer sInstance;

    public static ISARRenderer Instance {  get
        {
            if(sInstance == null)
            {
                sInstance = new ISARRendererImpl();
            }
            return sInstance;
        } }



    public abstract bool SetCameraBackgroundTexture(UnityEngine.Texture2D Texture, int nativeTextureID);
    public abstract void Pause(bool pause);

    public abstract CameraTextureInfo GetVideoTextureInfo();
}
