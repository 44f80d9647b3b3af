using UnityEngine;

/// <summary>
/// 下载工具
/// </summary>
public class ISARDownloadTool 
{
	//下载超时时长
	private const float TIME_OUT = 15;
	//下载请求服务器
	public WWW downloadRequest;
	//下载开始时间
	public float startTime;
	//加载的数据百分比(0--1之间)
	public float loadedDataPercent;

	/// <summary>
	/// Start download the specified url.
	/// </summary>
	/// <param name="url">远程资源URL</param>
	public void StartDownload(string url) {
	}
}
