/*
 * Fixed renderer that always reports a 640x480 image in a 1024x512 texture, reports success for
 * any background texture, and ignores pause requests.
 */
using UnityEngine;

internal class ISARRendererImpl : ISARRenderer {
    public override CameraTextureInfo GetVideoTextureInfo()
    {
        return new CameraTextureInfo() {
            imageSize = new Vec2I(640, 480),
            textureSize = new Vec2I(1024, 512)
        };
    }

    public override bool SetCameraBackgroundTexture(Texture2D Texture, int nativeTextureID)
    {
        return true;
    }

    public override void Pause(bool pause)
    {
    }
}
