/*
 * Turns one widget's JSON description into ready-to-use state for an AR page. LoadWidgetData is a
 * coroutine that reads the layout, colours and playback flags, then branches on media type to
 * obtain the widget's object and texture, model bundle or media file. It looks first in the page
 * asset bundle, then at a local or remote path, tries each download at most twice and saves remote
 * downloads to disk. It then parses the appear, disappear and trigger animations, invokes
 * widgetLoadedCompletedHandle, and releases the model bundle. ReloadWidgetObject relies on the
 * fields that load stored (type, resourceURL, widgetAllData, light settings) and so must run after
 * it. DestoryAllWidgetData drops the parsed data.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ISARWidget {
	public GameObject widgetObject;
	public GameObject modelObject;
	/// <summary>
	/// Only read by ReloadWidgetObject: when true, a MUSIC reload keeps the current widgetObject
	/// instead of taking the manager's music object.
	/// </summary>
	public bool isInitMusic;

	public delegate void WidgetLoadedCompleted (ISARWidget widget);

	/// <summary>
	/// Invoked at the very end of LoadWidgetData, after every download and animation parse, just
	/// before the model bundle is unloaded.
	/// </summary>
	public WidgetLoadedCompleted widgetLoadedCompletedHandle;

	public delegate void WidgetReloadCompleted (ISARWidget widget);

	/// <summary>
	/// Invoked at the end of ReloadWidgetObject, after widgetObject has been reselected.
	/// </summary>
	public WidgetReloadCompleted widgetReloadCompleted;
	/// <summary>
	/// Filled only by the MODEL path. Before a new load it is unloaded with true, which also
	/// destroys objects loaded from it earlier. At the end of a load or reload it is unloaded with
	/// false, which keeps widgetObject usable.
	/// </summary>
	public AssetBundle modelAssetBundle;
	public Widget_Type widgetType;
	/// <summary>
	/// After a load this is the saved local file when a remote download succeeded; otherwise it is
	/// the last URL tried. For MODEL it is also the URL that ReloadWidgetObject downloads again
	/// when modelObject is gone.
	/// </summary>
	public string resourceURL;
	/// <summary>
	/// Set by the IMAGE, MUSIC, CUSTOM, CUSTOM_SHAPE, TEXTCONTROL, SEQUENCE and REDPACKET paths,
	/// and later by AsyncLoadTextureFinished or LoadGrayTexture.
	/// </summary>
	public Texture2D widgetTexture;
	public FastTexture2D fastWidgetTexture;
	public bool isContainsBumpedTexture;
	public Texture2D widgetBumpedTexture;
	/// <summary>
	/// Comes from action.type. The CUSTOM branch overrides it with NOWDIGETS_ACTION when
	/// no_animation is 1.
	/// </summary>
	public ActionType widgetActionType = ActionType.NONE;
	public Vector3 widgetPositionStart;
	public Vector3 widgetPositionEnd;
	public Vector3 widgetScaleEnd;
	public Vector3 widgetRotationStart;
	public Vector3 widgetRotationEnd;

	//属性动画控制
	public Vector3 widgetPosition = Vector3.zero;
	/// <summary>
	/// Overwritten by LoadWidgetData from width and height; see the scale calculation there.
	/// </summary>
	public Vector3 widgetScale = Vector3.one;
	public Vector3 widgetRotate = Vector3.zero;
	/// <summary>
	/// Comes from the optional "scale" array, which needs at least three numbers.
	/// </summary>
	public Vector3 widgetScaleStart = Vector3.one;
	/// <summary>
	/// Set from the optional "color" array. It is also the fill colour for the generated music,
	/// custom, shape and text textures.
	/// </summary>
	public Color widgetStartColor = Color.white;
	public Color widgetEndColor = Color.white;

	//显示动画+自动播放
	public List<WidgetGroupAnimation> widgetAnimations = new List<WidgetGroupAnimation> ();

	//消失动画
	public List<WidgetGroupAnimation> widgetDisappearAniamtions = new List<WidgetGroupAnimation> ();

	public string widgetID;
	public bool isInitialized;
	public bool isInitializing;

	//触发widget
	public List<TriggerAction> widgetTriggerArray;
	public int triggerActionIndex = 0;

	//JSon数据保留
	public JsonData widgetAllData;
	public JsonData widgetActionData;

	// 是否自动顺序播放
	public bool autoPlay = false;

	/// <summary>
	/// True only when "repeat" is exactly 1.
	/// </summary>
	public bool playback = false;

	/// <summary>
	/// MUSIC only: true when single_page is 0.
	/// </summary>
	public bool continuePlay = false;

	/// <summary>
	/// Set from "repeat" first and then replaced by an integer "looptype" when one is present.
	/// </summary>
	public int loopType = 0;

	public int lightType = 0;
	/// <summary>
	/// Stays at 0.4 unless a MODEL's light.intensity or a LIGHT's intensity is given.
	/// </summary>
	public float lightIntensity = 0.4f;

	/// <summary>
	/// Set when the JSON has no "appears" key, or when any appear group has startTime -1.
	/// </summary>
	public bool isTriggerWidget = false;
	public bool isLoaded = false;
	public bool isAlphaVideo = false;
	public string alphaVideoURL;
	public bool isNoWidgets = false;


	//Root Position/Rotation/Scale
	public Vector3 widgetRootPosition = Vector3.zero;
	public Vector3 widgetRootRotate = Vector3.zero;
	public Vector3 widgetRootScale = Vector3.one;

	/// <summary>
	/// Set only while a MODEL download in LoadWidgetData is in flight, and disposed and cleared
	/// after each attempt. ReloadWidgetObject uses its own local variable with the same name.
	/// </summary>
	public WWW modelRequest;

	public delegate void DestroyWidgetData ();

	/// <summary>
	/// Called first by DestoryAllWidgetData, before the JSON and the lists are released.
	/// </summary>
	public DestroyWidgetData destroyWidgetData;

	public delegate void IOSTextureLoadFailed (string url);

	/// <summary>
	/// Receives the URL of a FastTexture2D that failed to load (see AsyncLoadTextureFinished).
	/// </summary>
	public IOSTextureLoadFailed iOSTextureLoadFailedHander;

	/// <summary>
	/// The keys id, media_type, offset_x/y/z, width, height and rotate_x/y/z are cast directly, so
	/// they must be present with the matching JSON type. Optional keys are first checked on the
	/// dictionary view. Download failures do not stop the coroutine: the error text is kept and
	/// reported once through checkLoadError.
	/// </summary>
	public IEnumerator LoadWidgetData (JsonData widgetData, AssetBundle pageAssetBundle)
	{
		Debug.LogFormat (nameof (ISARWidget) + "  :" + nameof (LoadWidgetData) + ": {0}", widgetData.ToString ());
		//基本数据
		widgetAllData = widgetData;
		// The dictionary view is used only for Contains checks, so that optional keys are tested
		// before they are indexed.
		IDictionary cdic = widgetData.EnsureDictionary ();
		widgetID = (string)widgetData ["id"];
		int type = (int)widgetData ["media_type"];
		widgetType = (Widget_Type)type;

		if (cdic.Contains ("action")) {
			JsonData action = widgetData ["action"];
			widgetActionData = action;
			int actionType = (int)action ["type"];
			widgetActionType = (ActionType)actionType;
		}

		//获取每个属性
		double o_x = (double)widgetData ["offset_x"];
		double o_y = (double)widgetData ["offset_y"];
		double o_z = (double)widgetData ["offset_z"];

		double o_w = (double)widgetData ["width"];
		double o_h = (double)widgetData ["height"];

		// Offsets and sizes are in theme-image pixels and are mapped to AR units through the ratio
		// of these two sizes.
		Vector2 imageSize = MyISARUnity.themeImageSize;
		Vector2 arSize = MyISARUnity.arThemeSize;

		//所有控件实际位置
		float r_x = (float)(o_x * arSize.x * 10.0f) / imageSize.x;
		float r_z = (float)(o_z * arSize.y * 10.0f) / imageSize.y;
		float r_y = (float)(o_y * arSize.x * 10.0f) / imageSize.x;

		widgetRootPosition = new Vector3 (r_x, r_y, r_z);

		//所有控件实际缩放
		if (widgetType == Widget_Type.MODEL) {
			o_w = (o_w - 21f) * arSize.x / imageSize.x;
			o_h = (o_h - 21f) * arSize.y / imageSize.y;

			widgetScale = new Vector3 ((float)o_w, (float)o_w, (float)o_w);
		} else {
			// Flat widgets scale x by width and z by height, with y fixed at 1. Example: width 500
			// and height 250 on a 1000-pixel image with arSize (1, 1) gives (0.5, 1, 0.25).
			o_w = o_w * arSize.x / imageSize.x;
			o_h = o_h * arSize.y / imageSize.y;

			widgetScale = new Vector3 ((float)o_w, 1.0f, (float)o_h);
		}

		//所有控件属性动画起始缩放
		if (cdic.Contains ("scale")) {
			JsonData scaleArray = widgetData ["scale"];

			// Each of the first three elements may be an integer or a double. Shorter arrays leave
			// the default of one.
			if (scaleArray.IsArray && scaleArray.Count > 2) {
				float wssx = 0.0f;
				float wssy = 0.0f;
				float wssz = 0.0f;

				if (scaleArray [0].IsInt) {
					wssx = (int)scaleArray [0];
				} else {
					wssx = (float)(double)scaleArray [0];
				}

				if (scaleArray [1].IsInt) {
					wssy = (int)scaleArray [1];
				} else {
					wssy = (float)(double)scaleArray [1];
				}

				if (scaleArray [2].IsInt) {
					wssz = (int)scaleArray [2];
				} else {
					wssz = (float)(double)scaleArray [2];
				}

				widgetScaleStart = new Vector3 (wssx, wssy, wssz);
			}
		}

		//所有控件旋转
		int rotate_x = (int)widgetData ["rotate_x"];
		int rotate_y = (int)widgetData ["rotate_y"];
		int rotate_z = (int)widgetData ["rotate_z"];

		//文本颜色
		if (cdic.Contains ("color")) {
			JsonData color = widgetData ["color"];
			// Only four-element arrays are used, with 0–255 channels divided by 255. Only the
			// first element's type is checked: if it is not an integer, the colour stays opaque
			// white. Example: [255, 0, 0, 255] gives (1, 0, 0, 1).
			if (color.IsArray && color.Count == 4) {
				float r = 1.0f;
				float g = 1.0f;
				float b = 1.0f;
				float a = 1.0f;

				if (color [0].IsInt) {
					r = ((int)color [0]) / 255.0f;
					g = ((int)color [1]) / 255.0f;
					b = ((int)color [2]) / 255.0f;
					a = ((int)color [3]) / 255.0f;
				}

				widgetStartColor = new Color (r, g, b, a);
			}
		}

		//颜色
		if (cdic.Contains ("colorEnd")) {
			JsonData color = widgetData ["colorEnd"];
			if (color.IsArray && color.Count == 4) {
				float r = 1.0f;
				float g = 1.0f;
				float b = 1.0f;
				float a = 1.0f;

				if (color [0].IsInt) {
					r = ((int)color [0]) / 255.0f;
					g = ((int)color [1]) / 255.0f;
					b = ((int)color [2]) / 255.0f;
					a = ((int)color [3]) / 255.0f;
				}

				widgetEndColor = new Color (r, g, b, a);
			}
		}

		widgetRootRotate = new Vector3 (rotate_x, rotate_y, rotate_z);

		//自动播放指令
		if (cdic.Contains ("auto_play")) {
			if (widgetData ["auto_play"].IsInt) {
				int auto_play = (int)widgetData ["auto_play"];
				if (auto_play == 0) {
					autoPlay = false;
				} else {
					autoPlay = true;
				}
			} else if (widgetData ["auto_play"].IsBoolean) {
				autoPlay = (bool)widgetData ["auto_play"];
			}
		}

		// Example: repeat 1 with looptype 2 ends as loopType 2 with playback true, because
		// looptype replaces only loopType.
		if (cdic.Contains ("repeat")) {
			loopType = (int)widgetData ["repeat"];
			if (loopType == 1) {
				playback = true;
			} else {
				playback = false;
			}
		}

		if (cdic.Contains ("looptype")) {
			if (widgetData ["looptype"].IsInt) {
				loopType = (int)widgetData ["looptype"];
			}
		}


		// Holds the error of the most recent attempt. A success resets it to empty, so it is
		// reported only when the final attempt failed. It is checked once, after the switch.
		string loadError = string.Empty;
		switch (widgetType) {
		case Widget_Type.IMAGE:
			//加载Image控件
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
			}

			//计算本地地址widgetURL
			string imageMD5 = (string)widgetData ["md5"];
			if (imageMD5 != null && pageAssetBundle != null && pageAssetBundle.Contains (imageMD5)) {
				AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync (imageMD5, typeof(Texture2D));
				yield return asyncAssetRequest;
				widgetTexture = (Texture2D)asyncAssetRequest.asset;
			} else {
				resourceURL = MyISARUnity.ResourceURLLocal (imageMD5);
				bool isBreak = false;
				// At most two attempts. A failure switches resourceURL to the md5-based URL for
				// the second try. On success a remote texture is written to its save path, and
				// resourceURL then points at that file.
				for (int i = 0; i < 2; ++i) {
					WWW imageRequest = new WWW (resourceURL);
					yield return imageRequest;
					if (imageRequest.error == null) {
						isBreak = true;
						widgetTexture = imageRequest.texture;
						if (MyISARUnity.URLIsRemote (resourceURL)) {
							resourceURL = MyISARUnity.GetResourceSavePath (imageMD5, resourceURL);
							MyISARUnity.WriteTextureToFile (imageRequest.texture, resourceURL);
						}
						loadError = string.Empty;
					} else {
						loadError = imageRequest.error;
						resourceURL = MyISARUnity.GetResourceURLWithMD5 (imageMD5);
					}
					imageRequest.Dispose ();
					imageRequest = null;
					if (isBreak) {
						break;
					}
				}
			}
			break;
		case Widget_Type.MODEL:
			//加载模型控件
			string md5 = null;
			// md5_u3d takes precedence over md5 as the bundle identifier.
			if (cdic.Contains ("md5_u3d")) {
				md5 = (string)widgetData ["md5_u3d"];
			} else {
				md5 = (string)widgetData ["md5"];
			}
			//计算本地地址widgetURL
			resourceURL = MyISARUnity.ResourceURLLocal (md5);
			if (cdic.Contains ("light")) {
				JsonData lightData = widgetData ["light"];
				IDictionary lightDic = lightData.EnsureDictionary ();
				if (lightDic.Contains ("intensity")) {
					// Accepts a double or an integer intensity. Any other type keeps the default
					// of 0.4.
					if (lightData ["intensity"].IsDouble) {
						double intensity = (double)lightData ["intensity"];
						lightIntensity = (float)intensity;
					} else if (lightData ["intensity"].IsInt) {
						int intensity = (int)lightData ["intensity"];
						lightIntensity = intensity;

					}
				}
			}
			if (modelAssetBundle != null) {
				modelAssetBundle.Unload (true);
				modelAssetBundle = null;
			}
			{
				bool isBreak = false;
				for (int i = 0; i < 2; ++i) {
					// Unity caches the bundle by URL together with version 1, so both attempts and
					// later reloads can be served from the cache.
					modelRequest = WWW.LoadFromCacheOrDownload (resourceURL, 1);
					yield return modelRequest;
					if (string.IsNullOrEmpty (modelRequest.error) && modelRequest.assetBundle != null) {
						modelAssetBundle = modelRequest.assetBundle;

						if (cdic.Contains ("u3d_fbx_name")) {
							string modelName = (string)widgetData ["u3d_fbx_name"];
							// Drops the last four characters, so "car.fbx" becomes "car" as the
							// asset name. A name shorter than four characters makes Remove throw.
							modelName = modelName.Remove (modelName.Length - 4);
							if (modelAssetBundle.Contains (modelName)) {
								AssetBundleRequest assetRequest = modelAssetBundle.LoadAssetAsync (modelName);
								// Waits one frame at a time until the async asset load completes.
								while (!assetRequest.isDone) {
									yield return null;
								}
								widgetObject = assetRequest.asset as GameObject;
							} else {
								widgetObject = modelAssetBundle.mainAsset as GameObject;
							}
						} else {
							widgetObject = modelAssetBundle.mainAsset as GameObject;
						}

						isBreak = true;
						loadError = string.Empty;
					} else {
						// A bundle returned together with an error is unloaded completely. A
						// request without an error but with no bundle is recorded as "assetBundle
						// error". Either way the next attempt uses the md5-based URL.
						if (!string.IsNullOrEmpty (modelRequest.error)) {
							loadError = modelRequest.error;
							if (modelRequest.assetBundle != null) {
								modelRequest.assetBundle.Unload (true);
							}
						} else if (modelRequest.assetBundle == null) {
							loadError = "assetBundle error";
						}
						resourceURL = MyISARUnity.GetResourceURLWithMD5 (md5);
					}
					modelRequest.Dispose ();
					modelRequest = null;

					if (isBreak) {
						break;
					}
				}
			}

			// modelObject keeps the loaded prefab so that ReloadWidgetObject can reuse it without
			// downloading again. ModelMouseClick is added only if the prefab does not already have
			// one.
			if (widgetObject != null) {
				modelObject = widgetObject;
				if (widgetObject.GetComponent<ModelMouseClick> () == null) {
					ModelMouseClick mc = widgetObject.AddComponent<ModelMouseClick> ();
					mc.IsModel = true;
				}
			}
			break;

		case Widget_Type.MUSIC:
			//音乐控件
			int single_page = (int)widgetData ["single_page"];
			continuePlay = (single_page == 0);

			double t_w = (double)widgetData ["width"];
			double t_h = (double)widgetData ["height"];

			//Music Image
			if (cdic.Contains ("music_image_url")) {
				string music_imageURL = (string)widgetData ["music_image_url"];
				string music_imageURLPath = MyISARUnity.ResourceURLLocal (music_imageURL);
				WWW musicImageRequest = new WWW (music_imageURLPath);
				yield return musicImageRequest;
				if (musicImageRequest.error == null) {
					widgetTexture = musicImageRequest.texture;
					if (MyISARUnity.URLIsRemote (music_imageURLPath)) {
						music_imageURLPath = MyISARUnity.GetResourceSavePath (music_imageURL, music_imageURLPath);
						MyISARUnity.WriteTextureToFile (musicImageRequest.texture, music_imageURLPath);
					}
					loadError = string.Empty;
				} else {
					loadError = musicImageRequest.error;
				}
				musicImageRequest.Dispose ();
				musicImageRequest = null;
			} else {
				float radius = (float)t_w / 2.0f;
				if (cdic.Contains ("radius")) {
					if (widgetData ["radius"].IsInt) {
						radius = (int)widgetData ["radius"];
					} else if (widgetData ["radius"].IsDouble) {
						radius = (float)(double)widgetData ["radius"];
					}
				}
				widgetTexture = UnityToPlatform.ActiveISARCustomMusicImage ((int)t_w, (int)t_h, radius, widgetStartColor);
				// Yielding a texture just waits one frame before the coroutine continues.
				yield return widgetTexture;
			}

			//更新图片
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.MusicWidgetObject;
			}
			yield return widgetObject;

			string musicMD5 = (string)widgetData ["md5"];
			string resourcePath = MyISARUnity.ResourceURLLocal (musicMD5);
			// The audio file is downloaded and saved only when its path is remote. A local path is
			// used as is. Either way it becomes resourceURL.
			if (MyISARUnity.URLIsRemote (resourcePath)) {
				bool isBreak = false;
				for (int i = 0; i < 2; ++i) {
					WWW musicRequest = new WWW (resourcePath);
					yield return musicRequest;
					if (musicRequest.error == null) {
						resourcePath = MyISARUnity.GetResourceSavePath (musicMD5, resourcePath);
						MyISARUnity.WriteDataToFile (resourcePath, musicRequest.bytes);
						loadError = string.Empty;
						isBreak = true;
					} else {
						resourcePath = MyISARUnity.GetResourceURLWithMD5 (musicMD5);
						loadError = musicRequest.error;
					}
					musicRequest.Dispose ();
					musicRequest = null;
					if (isBreak) {
						break;
					}
				}
			}

			resourceURL = resourcePath;
			break;

		case Widget_Type.CUSTOM:

			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
			}

			double ccw = (double)widgetData ["width"];
			double cch = (double)widgetData ["height"];
			//判断当前ImageAR是否模式６（自定义控件）
			isNoWidgets = cdic.Contains ("no_animation") && ((int)widgetData ["no_animation"] == 1);
			if (isNoWidgets) {
				//模式6
				widgetActionType = ActionType.NOWDIGETS_ACTION;

				//颜色
				Color colorStart = new Color (1, 212 / 255.0f, 99 / 255.0f, 1);
				if (cdic.Contains ("colorStart")) {
					JsonData color = widgetData ["colorStart"];
					if (color.IsArray && color.Count == 4) {
						float index_r = 1.0f;
						float index_g = 1.0f;
						float index_b = 1.0f;
						float index_a = 1.0f;

						if (color [0].IsInt) {
							index_r = ((int)color [0]) / 255.0f;
							index_g = ((int)color [1]) / 255.0f;
							index_b = ((int)color [2]) / 255.0f;
							// An alpha value of 1 is read as fully opaque rather than 1/255.
							// Example: [255, 0, 0, 1] gives alpha 1, while [255, 0, 0, 128] gives
							// about 0.5.
							if ((int)color [3] == 1) {
								index_a = 1;
							} else {
								index_a = ((int)color [3]) / 255.0f;
							}
						}

						colorStart = new Color (index_r, index_g, index_b, index_a);
					}
				}

				Color colorEnd = new Color (250 / 255.0f, 97 / 255.0f, 162 / 255.0f, 1.0f);
				if (cdic.Contains ("colorEnd")) {
					JsonData color = widgetData ["colorEnd"];
					if (color.IsArray && color.Count == 4) {
						float index_r = 1.0f;
						float index_g = 1.0f;
						float index_b = 1.0f;
						float index_a = 1.0f;

						if (color [0].IsInt) {
							index_r = ((int)color [0]) / 255.0f;
							index_g = ((int)color [1]) / 255.0f;
							index_b = ((int)color [2]) / 255.0f;
							if ((int)color [3] == 1) {
								index_a = 1;
							} else {
								index_a = ((int)color [3]) / 255.0f;
							}
						}

						colorEnd = new Color (index_r, index_g, index_b, index_a);
					}
				}

				// Draws the gradient no-animation image at the widget's pixel size with the theme
				// title.
				widgetTexture = UnityToPlatform.ActiveISARDrawNoWidgets ((int)ccw, (int)cch, colorStart, colorEnd, MyISARUnity.themeTitle);
				yield return widgetTexture;
			} else {
				string text = null;
				if (cdic.Contains ("tip_text")) {
					text = (string)widgetData ["tip_text"];
				}

				float radius = 0f;
				if (cdic.Contains ("radius")) {
					if (widgetData ["radius"].IsInt) {
						radius = (int)widgetData ["radius"];
					} else if (widgetData ["radius"].IsDouble) {
						radius = (float)(double)widgetData ["radius"];
					}
				}

				// Defaults to true. When icon is an integer, only 1 keeps it true.
				bool hasIcon = true;
				if (cdic.Contains ("icon")) {
					if (widgetData ["icon"].IsInt) {
						hasIcon = (int)widgetData ["icon"] == 1;
					}
				}

				int fontSize = 12;
				if (cdic.Contains ("font_size")) {
					if (widgetData ["font_size"].IsInt) {
						fontSize = (int)widgetData ["font_size"];
					}
				}

				//生成Image
				if (widgetActionType == ActionType.SHARE_ACTION) {
					IDictionary actionDic = widgetActionData.EnsureDictionary ();

					int share_way = 0;
					if (actionDic.Contains ("share_way")) {
						if (widgetActionData ["share_way"].IsInt) {
							share_way = (int)widgetActionData ["share_way"];
						}
					}

					widgetTexture = UnityToPlatform.ActiveISARCustomControlImage ((int)ccw, (int)cch, hasIcon, (int)widgetActionType + share_way, text, radius, widgetStartColor, Color.white, fontSize);
				} else {
					widgetTexture = UnityToPlatform.ActiveISARCustomControlImage ((int)ccw, (int)cch, hasIcon, (int)widgetActionType, text, radius, widgetStartColor, Color.white, fontSize);
				}
				yield return widgetTexture;

			}


			break;

		case Widget_Type.CUSTOM_SHAPE:
			//创建Shape控件
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
			}
			double shapeW = (double)widgetData ["width"];
			double shapeH = (double)widgetData ["height"];
			float sRadius = 0;
			// radius is indexed without a Contains check, so the key must exist. A value that is
			// neither an integer nor a double leaves the radius at 0.
			if (widgetData ["radius"].IsInt) {
				sRadius = (int)widgetData ["radius"];
			} else if (widgetData ["radius"].IsDouble) {
				sRadius = (float)(double)widgetData ["radius"];
			}
			widgetTexture = UnityToPlatform.ActiveISARDrawShapeControl ((int)shapeW, (int)shapeH, sRadius, widgetStartColor);

			yield return widgetTexture;
			break;

		case Widget_Type.TEXTCONTROL:
			//创建文本控件
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
			}
			yield return widgetObject;

			// label and font_size are required here and must be a string and an integer.
			string label = (string)widgetData ["label"];
			int labelFontSize = (int)widgetData ["font_size"];
			double textW = (double)widgetData ["width"];
			double textH = (double)widgetData ["height"];
			widgetTexture = UnityToPlatform.ActiveISARDrawTextControl (label, labelFontSize, (int)textW, (int)textH, widgetStartColor);
			yield return widgetTexture;
			break;

		case Widget_Type.GIFIMAGE:
			//加载GifImage控件
			string md5GIF = (string)widgetData ["md5"];
			widgetObject = ISARThemeDerivedManager.Instance.GifWidgetObject;

			resourceURL = MyISARUnity.ResourceURLLocal (md5GIF);
			// Only a remote GIF is downloaded, with two attempts and the md5 fallback. Its bytes
			// are saved to disk, and resourceURL then names the saved file.
			if (MyISARUnity.URLIsRemote (resourceURL)) {
				bool isBreak = false;
				for (int i = 0; i < 2; ++i) {
					WWW gifRequest = new WWW (resourceURL);

					yield return gifRequest;
					if (gifRequest.error == null) {
						isBreak = true;
						resourceURL = MyISARUnity.GetResourceSavePath (md5GIF, resourceURL);
						byte[] gifData = gifRequest.bytes;
						MyISARUnity.WriteDataToFile (resourceURL, gifData);
						gifData = null;
						loadError = string.Empty;
					} else {
						loadError = gifRequest.error;
						resourceURL = MyISARUnity.GetResourceURLWithMD5 (md5GIF);
					}
					gifRequest.Dispose ();
					gifRequest = null;

					if (isBreak) {
						break;
					}
				}
			}

			break;

		case Widget_Type.VIDEO:
			//加载视频控件
			string md5Video = (string)widgetData ["url"];
			resourceURL = MyISARUnity.ResourceURLLocal (md5Video);
			// Only alpha videos go through downloading: index 0 is the colour video and index 1
			// the alpha video. alpha_md5 keeps the raw value to name the saved file. Without
			// alpha_url, resourceURL stays as resolved by ResourceURLLocal.
			if (cdic.Contains ("alpha_url")) {
				isAlphaVideo = true;
				string alpha_url = (string)widgetData ["alpha_url"];
				string alpha_md5 = alpha_url;
				if (!MyISARUnity.URLIsRemote (alpha_url)) {
					alpha_url = MyISARUnity.ResourceURLLocal (alpha_url);
				}

				string[] urlsArray = new string[]{ resourceURL, alpha_url };
				for (int i = 0; i < urlsArray.Length; ++i) {
					string downloadURL = urlsArray [i];
					bool isBreak = false;

					if (MyISARUnity.URLIsRemote (downloadURL)) {
						for (int j = 0; j < 2; ++j) {
							WWW videoRequest = new WWW (downloadURL);
							yield return videoRequest;
							if (videoRequest.error == null) {
								string resourcePathV = null;
								if (i == 0) {
									resourcePathV = MyISARUnity.GetResourceSavePath (md5Video, downloadURL);
									resourceURL = resourcePathV;
								} else {
									resourcePathV = MyISARUnity.GetResourceSavePath (alpha_md5, downloadURL);
									alphaVideoURL = resourcePathV;
								}
								MyISARUnity.WriteDataToFile (resourcePathV, videoRequest.bytes);
								loadError = string.Empty;
								isBreak = true;
							} else {
								loadError = videoRequest.error;
								if (i == 0) {
									// The fallback replaces only the loop's copy of the URL, so
									// the second attempt uses the md5-based address.
									downloadURL = MyISARUnity.GetResourceURLWithMD5 (md5Video);
								} else {
									downloadURL = MyISARUnity.GetResourceURLWithMD5 (alpha_md5);
								}
							}
							videoRequest.Dispose ();
							videoRequest = null;
							if (isBreak) {
								break;
							}
						}
					} else {
						// A local path needs no download and is stored directly as the colour or
						// alpha source.
						if (i == 0) {
							resourceURL = downloadURL;
						} else {
							alphaVideoURL = downloadURL;
						}
					}
				}
			}


			if (isAlphaVideo) {
				widgetObject = ISARThemeDerivedManager.Instance.TransparentVideoObject;
			} else {
				widgetObject = ISARThemeDerivedManager.Instance.VideoWidgetObject;
			}
			yield return widgetObject;
			break;

		case Widget_Type.SEQUENCE:
			//加载序列桢控件
			widgetObject = Resources.Load ("SequenceWidget") as GameObject;
			yield return widgetObject;

			resourceURL = MyISARUnity.ResourceURLLocal ((string)widgetData ["md5"]);
			// The name inside the page bundle is derived from the URL. When the bundle lacks it,
			// the image is fetched once as a png. A failure leaves widgetTexture unchanged and
			// does not set loadError.
			string resourcePathS = MyISARUnity.ResourceNameInAssetBundleWithURL (resourceURL);
			if (pageAssetBundle != null && pageAssetBundle.Contains (resourcePathS)) {
				AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync (resourcePathS, typeof(Texture2D));
				yield return asyncAssetRequest;
				widgetTexture = (Texture2D)asyncAssetRequest.asset;
			} else {
				resourcePathS = MyISARUnity.ResourceIsRemoteOrLocalWithResourceURL (resourceURL, "png");
				WWW imageRequest = new WWW (resourcePathS);
				yield return imageRequest;
				if (imageRequest.error == null) {
					widgetTexture = imageRequest.texture;
					if (!resourcePathS.Contains ("file://")) {
						resourcePathS = MyISARUnity.ResourceLocalPathWithURL (resourceURL, "png");
					}
				}
				imageRequest.Dispose ();
			}

			break;

		case Widget_Type.LIGHT:
			//灯光控件
			widgetObject = new GameObject ();
			lightType = (int)widgetData ["light_type"];
			{
				double intensity = widgetData ["intensity"].IsInt ? (int)widgetData ["intensity"] : (double)widgetData ["intensity"];
				lightIntensity = (float)intensity;
			}
			Texture2D lightCookieTexture = null;
			widgetObject.AddComponent<Light> ();	
			widgetObject.GetComponent<Light> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			widgetObject.GetComponent<Light> ().type = (LightType)lightType;
			widgetObject.GetComponent<Light> ().cookie = lightCookieTexture;
			widgetObject.GetComponent<Light> ().intensity = lightIntensity;

			break;


		case Widget_Type.PARTICLE:
			//粒子控件
			widgetObject = new GameObject ();	
			widgetObject.AddComponent<ParticleSystem> ();
			break;

		case Widget_Type.REDPACKET:
			//红包控件
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.RedPacketWidgetObject;
			}
			yield return widgetObject;

			// The image is loaded only when the red packet does not auto-play. red_custom 1 loads
			// a custom image from the bundle or a URL. A failed request falls back to the built-in
			// RedPacketImage and does not set loadError.
			if (!autoPlay) {
				if (cdic.Contains ("red_custom")) {
					int customRedPacketImage = (int)widgetData ["red_custom"];
					if (customRedPacketImage == 1) {
						string urlMd5 = (string)widgetData ["md5"];
						resourceURL = MyISARUnity.ResourceURLLocal (urlMd5);
						if (pageAssetBundle != null && pageAssetBundle.Contains (urlMd5)) {
							AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync (urlMd5, typeof(Texture2D));
							yield return asyncAssetRequest;
							widgetTexture = (Texture2D)asyncAssetRequest.asset;
						} else {
							WWW imageRequest = new WWW (resourceURL);
							yield return imageRequest;
							if (imageRequest.error == null) {
								widgetTexture = imageRequest.texture;
								if (MyISARUnity.URLIsRemote (resourceURL)) {
									resourceURL = MyISARUnity.GetResourceSavePath (urlMd5, resourceURL);
									MyISARUnity.WriteTextureToFile (imageRequest.texture, resourceURL);
								}
								loadError = string.Empty;
							} else {
								widgetTexture = (Texture2D)Resources.Load ("RedPacketImage", typeof(Texture2D));
							}
							imageRequest.Dispose ();
							imageRequest = null;
						}
					} else {
						widgetTexture = (Texture2D)Resources.Load ("RedPacketImage", typeof(Texture2D));
					}
				} else {
					widgetTexture = (Texture2D)Resources.Load ("RedPacketImage", typeof(Texture2D));
				}
			}

			break;
		}

		// Runs once for all media types, after the switch.
		checkLoadError (loadError);

		//读取属性动画
		if (cdic.Contains ("appears")) {
			JsonData appearsAnimations = widgetData ["appears"];
			if (appearsAnimations.IsArray) {
				for (int i = 0; i < appearsAnimations.Count; ++i) {
					//每一组动画数据
					JsonData oneGrounpAnimationData = appearsAnimations [i];
					//生成一组动画类
					WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation ();
					widgetGroupAnimation.LoadGroupAnimation (oneGrounpAnimationData);
					if (widgetGroupAnimation.startTime == -1) {
						isTriggerWidget = true;
					}
					if (widgetGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM) {
						string resourceMD5 = widgetGroupAnimation.soundEffectURL;
						//计算本地地址widgetURL
						string resourcePath = MyISARUnity.ResourceURLLocal (resourceMD5);
						widgetGroupAnimation.soundEffectURL = resourcePath;
						bool isBreak = false;
						for (int j = 0; j < 2; ++j) {
							WWW musicRequest = new WWW (resourcePath);
							yield return musicRequest;
							if (musicRequest.error == null) {
								widgetGroupAnimation.soundEffectClip = musicRequest.audioClip;
								// A download that succeeds but yields no clip is not counted as
								// success. resourcePath is unchanged in that case, so the second
								// attempt requests the same address.
								if (widgetGroupAnimation.soundEffectClip != null) {
									if (MyISARUnity.URLIsRemote (resourcePath)) {
										resourcePath = MyISARUnity.GetResourceSavePath (resourceMD5, resourcePath);
										widgetGroupAnimation.soundEffectURL = resourcePath;
										MyISARUnity.WriteDataToFile (resourcePath, musicRequest.bytes);
									}
									isBreak = true;
								}
							} else {
								resourcePath = MyISARUnity.GetResourceURLWithMD5 (resourceMD5);
							}
							musicRequest.Dispose ();
							musicRequest = null;
							if (isBreak) {
								break;
							}
						}
					}
					widgetAnimations.Add (widgetGroupAnimation);
				}
			}
		} else {
			isTriggerWidget = true;
		}

		//读取disappear动画
		if (cdic.Contains ("disappears")) {
			JsonData disappearsAnimations = widgetData ["disappears"];
			if (disappearsAnimations != null && disappearsAnimations.IsArray) {
				for (int i = 0; i < disappearsAnimations.Count; ++i) {
					JsonData oneGrounpAnimationData = disappearsAnimations [i];
					WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation ();
					widgetGroupAnimation.LoadGroupAnimation (oneGrounpAnimationData);
					if (widgetGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM) {
						string resourceMD5 = widgetGroupAnimation.soundEffectURL;
						//计算本地地址widgetURL
						string resourcePath = MyISARUnity.ResourceURLLocal (resourceMD5);
						widgetGroupAnimation.soundEffectURL = resourcePath;
						bool isBreak = false;
						for (int j = 0; j < 2; ++j) {
							WWW musicRequest = new WWW (resourcePath);
							yield return musicRequest;
							if (musicRequest.error == null) {
								widgetGroupAnimation.soundEffectClip = musicRequest.audioClip;
								if (widgetGroupAnimation.soundEffectClip != null) {
									if (MyISARUnity.URLIsRemote (resourcePath)) {
										resourcePath = MyISARUnity.GetResourceSavePath (resourceMD5, resourcePath);
										widgetGroupAnimation.soundEffectURL = resourcePath;
										MyISARUnity.WriteDataToFile (resourcePath, musicRequest.bytes);
									}
									isBreak = true;
								}
							} else {
								resourcePath = MyISARUnity.GetResourceURLWithMD5 (resourceMD5);
							}
							musicRequest.Dispose ();
							musicRequest = null;
							if (isBreak) {
								break;
							}
						}
					}
					widgetDisappearAniamtions.Add (widgetGroupAnimation);
				}
			}
		}

		//处理Trigger事件数据
		ProcessWidgetTriggerActionData ();

		//相册控件预加载图片
		if (widgetActionType == ActionType.ALBUM && autoPlay && widgetActionData != null) {
			IDictionary actionDic = widgetActionData.EnsureDictionary ();
			if (actionDic.Contains ("md5")) {
				JsonData urlArray = widgetActionData ["md5"];
				if (urlArray.IsArray) {
					for (int i = 0; i < urlArray.Count; ++i) {
						string md5 = (string)urlArray [i];
						string resourcePath = MyISARUnity.ResourceURLLocal (md5);
						if (MyISARUnity.URLIsRemote (resourcePath)) {
							bool isBreak = false;
							for (int j = 0; j < 2; ++j) {
								WWW imageRequest = new WWW (resourcePath);
								yield return imageRequest;
								if (imageRequest.error == null) {
									resourcePath = MyISARUnity.GetResourceSavePath (md5, resourcePath);
									MyISARUnity.WriteTextureToFile (imageRequest.texture, resourcePath);
									isBreak = true;
								} else {
									resourcePath = MyISARUnity.GetResourceURLWithMD5 (md5);
								}
								imageRequest.Dispose ();
								imageRequest = null;
								if (isBreak) {
									break;
								}
							}
						}
					}
					Resources.UnloadUnusedAssets ();
				}
			}
		}

		//触发完成事件通知页面
		if (widgetLoadedCompletedHandle != null) {
			widgetLoadedCompletedHandle.Invoke (this);
		}

		// Unloading with false frees the bundle data but keeps widgetObject and modelObject
		// usable.
		if (modelAssetBundle != null) {
			modelAssetBundle.Unload (false);
		}
	}

	//处理Trigger事件数据
	void ProcessWidgetTriggerActionData ()
	{
		if (widgetActionType == ActionType.TRIGGER) { 
			JsonData actionData = widgetAllData ["action"];
			IDictionary actionDatadic = actionData.EnsureDictionary ();
			if (actionDatadic.Contains ("triggers")) {
				JsonData triggeActionArray = actionData ["triggers"];
				if (triggeActionArray.IsArray && triggeActionArray.Count > 0) {
					widgetTriggerArray = new List<TriggerAction> ();
					for (int i = 0; i < triggeActionArray.Count; ++i) {
						JsonData triggerData = triggeActionArray [i];
						if (triggerData != null) {
							TriggerAction tempTriggerAction = new TriggerAction ();
							IDictionary triggerDataDic = triggerData.EnsureDictionary ();
							if (triggerDataDic.Contains ("widget_id")) {
								tempTriggerAction.triggerWidgetID = (string)triggerData ["widget_id"];
							}
											
							//生成一组动画类
							WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation ();
							widgetGroupAnimation.LoadGroupAnimation (triggerData);
							tempTriggerAction.widgetTriggerAnimations.Add (widgetGroupAnimation);
							widgetTriggerArray.Add (tempTriggerAction);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reselects widgetObject from the stored state without parsing the JSON again. Most types take
	/// the shared manager objects. MODEL reuses modelObject or downloads once from resourceURL with
	/// no retry or error report. LIGHT and PARTICLE are rebuilt from the stored fields.
	/// </summary>
	public IEnumerator ReloadWidgetObject ()
	{
		switch (widgetType) {
		case Widget_Type.IMAGE:
		case Widget_Type.CUSTOM:
		case Widget_Type.CUSTOM_SHAPE:
		case Widget_Type.TEXTCONTROL:
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
			}
			yield return widgetObject;
			break;

		case Widget_Type.MODEL:
			// A destroyed or never-loaded model compares equal to null here and leads to a new
			// download from resourceURL.
			if (modelObject == null) {
				WWW modelRequest = WWW.LoadFromCacheOrDownload (resourceURL, 1);
				yield return modelRequest;
				if (modelRequest.error == null && modelRequest.assetBundle != null) {
					modelAssetBundle = modelRequest.assetBundle;

					IDictionary cdic = widgetAllData.EnsureDictionary ();
					if (cdic.Contains ("u3d_fbx_name")) {
						string modelName = (string)widgetAllData ["u3d_fbx_name"];
						modelName = modelName.Remove (modelName.Length - 4);
						if (modelAssetBundle.Contains (modelName)) {
							AssetBundleRequest assetRequest = modelAssetBundle.LoadAssetAsync (modelName);
							while (!assetRequest.isDone) {
								yield return null;
							}
							widgetObject = assetRequest.asset as GameObject;
						} else {
							widgetObject = modelAssetBundle.mainAsset as GameObject;
						}
					} else {
						widgetObject = modelAssetBundle.mainAsset as GameObject;
					}
					cdic = null;
				}
				modelRequest.Dispose ();
				modelRequest = null;
			} else {
				widgetObject = modelObject;
			}
			break;
		
		case Widget_Type.VIDEO:
			if (ISARThemeDerivedManager.Instance) {
				if (isAlphaVideo) {
					widgetObject = ISARThemeDerivedManager.Instance.TransparentVideoObject;
				} else {
					widgetObject = ISARThemeDerivedManager.Instance.VideoWidgetObject;
				}
			}
			yield return widgetObject;
			break;

		case Widget_Type.MUSIC:
			//更新图片
			if (ISARThemeDerivedManager.Instance && !isInitMusic) {
				widgetObject = ISARThemeDerivedManager.Instance.MusicWidgetObject;
			}
			yield return widgetObject;
			break;

		case Widget_Type.GIFIMAGE:
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.GifWidgetObject;
			}
			yield return widgetObject;
			break;


		case Widget_Type.SEQUENCE:
			widgetObject = Resources.Load ("SequenceWidget") as GameObject;
			yield return widgetObject;
			break;

		case Widget_Type.LIGHT:
			//灯光控件
			widgetObject = new GameObject ();
			Texture2D lightCookieTexture = null;
			widgetObject.AddComponent<Light> ();	
			widgetObject.GetComponent<Light> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			widgetObject.GetComponent<Light> ().type = (LightType)lightType;
			widgetObject.GetComponent<Light> ().cookie = lightCookieTexture;
			widgetObject.GetComponent<Light> ().intensity = lightIntensity;

			break;


		case Widget_Type.PARTICLE:
			//粒子控件
			widgetObject = new GameObject ();	
			widgetObject.AddComponent<ParticleSystem> ();
			break;
		
		case Widget_Type.REDPACKET:
			//红包控件
			if (ISARThemeDerivedManager.Instance) {
				widgetObject = ISARThemeDerivedManager.Instance.RedPacketWidgetObject;
			}
			break;
		}

		if (widgetReloadCompleted != null) {
			widgetReloadCompleted.Invoke (this);
		}

		if (modelAssetBundle != null) {
			modelAssetBundle.Unload (false);
		}
	}

	//加载Watch弹出框架
	public void LoadWatchDialog ()
	{
		// Loads synchronously from Resources with no download, and marks the widget initialized at
		// once.
		widgetObject = Resources.Load<GameObject> ("DialogPrefad");
		isInitialized = true;
	}

	void AsyncLoadTextureFinished (FastTexture2D t)
	{
		// Takes the native texture on success. On failure it reports the FastTexture2D's url
		// through iOSTextureLoadFailedHander when a handler is set.
		if (t.isLoaded) {
			widgetTexture = t.NativeTexture;
		} else {
			if (iOSTextureLoadFailedHander != null) {
				iOSTextureLoadFailedHander.Invoke (t.url);
			}
		}
	}

	public IEnumerator LoadGrayTexture (string url)
	{
		string unityURL = "file://" + url;
		WWW www = new WWW (unityURL);
		yield return www;
		if (www.error == null) {
			widgetTexture = www.texture;
		}
		www.Dispose ();
		www = null;
	}

	//删除数据
	public void DestoryAllWidgetData ()
	{
		// destroyWidgetData runs before any field is cleared, so a handler can still read the
		// widget's data.
		if (destroyWidgetData != null) {
			destroyWidgetData ();
		}
		widgetAllData = null;
		widgetActionData = null;

		widgetAnimations.Clear ();
		// Both animation lists are left null rather than empty, so any code reading them
		// afterwards has to check for null.
		widgetAnimations = null;
		widgetDisappearAniamtions.Clear ();
		widgetDisappearAniamtions = null;
		if (widgetTriggerArray != null) {
			widgetTriggerArray.Clear ();
		}
	}

	void checkLoadError (string error)
	{
		// An empty or null error is a no-op. Otherwise the global download-error flag is set even
		// when no loading effect is showing.
		if (string.IsNullOrEmpty (error)) {
			return;
		}
		MyISARUnity.downloadResourcesError = true;
		if (!ISARLoadEffectShow.Instance || !ISARLoadEffectShow.Instance.isRun) {
			return;
		}

		// Connection, unknown-host, bad-file-length and file-not-found errors report code 1. Any
		// other text reports 0; for example an error containing "ConnectException" gives 1.
		if (error.IndexOf ("ConnectException") >= 0 || error.IndexOf ("UnknownHostException") >= 0) {
			UnityToPlatform.ISARLoadTimeOutHandler (1);
		} else if (error.IndexOf ("Bad file length") >= 0 || error.IndexOf ("FileNotFoundException") >= 0) {
			UnityToPlatform.ISARLoadTimeOutHandler (1);
		} else {
			UnityToPlatform.ISARLoadTimeOutHandler (0);
		}
	}
}
