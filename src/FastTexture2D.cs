using UnityEngine;

/// <summary>
/// A texture loaded from a URL outside Unity's loader; holds the texture once loaded.
/// </summary>
public class FastTexture2D : Object
{
	public bool isLoaded;
	public Texture2D NativeTexture;
	public string url;
}
