/*
 * Reads a text config and textures out of an asset bundle, pairs material names with image
 * textures, and later serves those textures by name. LoadBundleHandler must run first. It parses
 * the ImgData text into DataContent entries, loads each entry's images from the bundle, then reads
 * a model animation name from AniData. The parsed list lives until DestoryAllData destroys the
 * textures and drops the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据处理
/// </summary>
public class ISARImgDataHandler {
    private List<DataContent> dataContentList = new List<DataContent>();
    private string modelAniName = string.Empty;
    private string modelImgName = string.Empty;


	/// <summary>
	/// The bundle itself is not kept; only the parsed entries and the loaded textures outlive this
	/// call.
	/// </summary>
	public void LoadBundleHandler(AssetBundle bundle) {
        if(bundle.Contains("ImgData")) {
            TextAsset txt = bundle.LoadAsset("ImgData", typeof(TextAsset)) as TextAsset;

            dataHandler(txt);

            // 图片设置
            for (int i = 0; i < dataContentList.Count; i++) {
                DataContent cont = dataContentList[i];
                cont.pngs = new Texture[cont.imgNames.Length];
                for (int j = 0; j < cont.imgNames.Length; j++) {
                    // Each image name is tried with .png, .jpg, .tga and .bmp in that order, and
                    // the first one the bundle contains is loaded. When none match, the bare name
                    // is used, and a failed load leaves a null slot that findPng skips.
                    string str = cont.imgNames[j];

                    if(bundle.Contains(str + ".png")) {
                        str += ".png";
                    } else if(bundle.Contains(str + ".jpg")) {
                        str += ".jpg";
                    } else if(bundle.Contains(str+ ".tga")) {
                        str += ".tga";
                    } else if(bundle.Contains(str + ".bmp")) {
                        str += ".bmp";
                    }
                    cont.pngs[j] = bundle.LoadAsset<Texture>(str);
                    if(cont.pngs[j] == null) {
                        continue;
                    }
                }
            }
        }
        // 动画数据处理
        if(bundle.Contains("AniData.txt")) {
            TextAsset txt = bundle.LoadAsset("AniData", typeof(TextAsset)) as TextAsset;
            aniDataHandler(txt);
        }
	}
    
    /// <summary>
    /// Only the first entry counts. If it contains hsModel and exactly one colon, its right side
    /// becomes the animation model name and parsing stops. Entries shorter than five characters are
    /// skipped.
    /// </summary>
    private void aniDataHandler(TextAsset txt) {
        string data = txt.text;
        data = strHandler(data);
        
        data = data.Replace("\r", string.Empty);
        data = data.Replace("；", ";");
        data = data.Replace(";", "\n");
        data = data.Replace("，", ",");
        string[] strs = data.Split('\n');

        for (int i = 0; i < strs.Length; i++) {
            if(strs[i].Length < 5) {
                continue;
            }
            strs[i] = strs[i].Replace("，", ",");
            strs[i] = strs[i].Replace("：", ":");
            string[] cs = strs[i].Split(':');
            // 总类型
            if (i == 0 && cs[0].IndexOf("hsModel") >= 0 && cs.Length == 2) {
                modelAniName = cs[1];
                break;
            }
        } 
    }

    /// <summary>
    /// Entries are split on semicolons or line breaks after full-width semicolons, commas and
    /// colons are turned into ASCII. For example, hsModel:robot;Body:skin_a,skin_b sets the image
    /// model name to robot and adds one entry for material Body with images skin_a and skin_b.
    /// Entries shorter than three characters or without exactly one colon are dropped, and spaces
    /// are kept.
    /// </summary>
    private void dataHandler(TextAsset txt) {
        string data = txt.text;
        data = strHandler(data);

        data = data.Replace("；", ";");
        data = data.Replace(";", "\n");
        data = data.Replace("\r", string.Empty);
        data = data.Replace("，", ",");
        string[] strs = data.Split('\n');
        
        for (int i = 0; i < strs.Length; i++) {
            if(strs[i].Length < 3) {
                continue;
            }
            DataContent dataC = new DataContent();
            strs[i] = strs[i].Replace("，", ",");
            strs[i] = strs[i].Replace("：", ":");
            string[] cs = strs[i].Split(':');
            // 总类型
            if(i == 0 && cs[0].IndexOf("hsModel") >= 0 && cs.Length == 2) {
                modelImgName = cs[1];
            } else if (cs.Length == 2) {
                dataC.materiaName = cs[0];
                string[] imgs = cs[1].Split(',');
                dataC.imgNames = imgs;
                dataContentList.Add(dataC);
            }
        }
    }

    public List<DataContent> DataContentList {
        get { return dataContentList; }
    }

    public string ModelAniName {
        get { return modelAniName; }
    }

    public string ModelImgName {
        get { return modelImgName; }
    }

    /// <summary>
    /// Scans every entry's textures in order and returns the first one whose name equals imgName,
    /// or null if none does.
    /// </summary>
    public Texture findPng(string imgName) {
        for (int i = 0; i < dataContentList.Count; i++) {
            Texture[] textures = dataContentList[i].pngs;
            for (int j = 0; j < textures.Length; j++) {
                if(textures[j] == null) {
                    continue;
                }

                if (textures[j].name == imgName) {
                    return textures[j];
                }
                
            }
        }
        return null;
    }

    private string strHandler(string data) {
        string str = string.Empty;
        int start = data.IndexOf("/*");
        int end = data.IndexOf("*/");
        while(data.IndexOf("/*") >= 0 || data.IndexOf("*/") >= 0) {
            start = data.IndexOf("/*");
            end = data.IndexOf("*/", start + 2);
            if(start < 0 || end < 0) {
                break;
            }
            data = data.Remove(start, end - start + 2);
        }
        str = data;
        return str;
    }


    /// <summary>
    /// Afterwards the list field is null, so this handler cannot be searched or filled again.
    /// </summary>
    public void DestoryAllData() {
        for (int i = 0; i < dataContentList.Count; i++) {
            Texture[] textures = dataContentList[i].pngs;
            for (int j = 0; j < textures.Length; j++) {
                GameObject.Destroy(textures[j]);
                textures[j] = null;
            }
        }
        dataContentList.Clear();
        dataContentList = null;
    }


    public class DataContent {
        /// <summary>
        /// 材质名
        /// </summary>
        public string materiaName;

        /// <summary>
        /// 图片名
        /// </summary>
        public string[] imgNames;

        /// <summary>
        /// 图片
        /// </summary>
        public Texture[] pngs;
    } 
}
